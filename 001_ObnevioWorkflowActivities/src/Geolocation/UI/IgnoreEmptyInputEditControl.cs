/*
 * A checkbox edit control that passes the geolocation ignore-empty-input tooltip resource to its
 * base constructor. It adds no behaviour of its own: it only creates a designer component
 * container, and Dispose releases that container before the base control.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Activities;
using Obnevio.UI.EditPanel;

namespace Obnevio.Workflow.Activities.Geolocation.UI
{
    public class IgnoreEmptyInputEditControl : EditCheckboxControl
    {
        public IgnoreEmptyInputEditControl() : base(Resources.GeolocationIgnoreEmptyInputToolTip)
        {
            InitializeComponent();
        }

        #region Control Event Handlers

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }

        private System.ComponentModel.IContainer components;
        #endregion

        #endregion
    }
}
