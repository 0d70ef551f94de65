/*
 * A rich-text edit control that shows a geolocation activity's geography text in a monospace font
 * and opens SetGeographyDialog to change it. InitializeWriter registers a font and a colour under
 * string keys, and WriteValueText then adds the value using those same keys. ShowEditor, and its
 * public ShowDialog wrapper, hand the context's proxy and its GeoOptions to the dialog. GeoData is
 * copied back into Value only when the dialog returns OK.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Obnevio.Workflow.ComponentModel;
using Obnevio.UI;
using Obnevio.UI.EditPanel;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Activities.Geolocation.UI
{
    public class PreviewEditControl : RichTextBoxEditControl
    {
        /// <summary>
        /// These keys name the font and colour entries that InitializeWriter registers on the
        /// writer. WriteValueText looks the entries up by the same strings, so the two places must
        /// keep them identical.
        /// </summary>
        private const string MonospaceFontKey = "MonospaceFont";
        private const string MonospaceFontColorKey = "MonospaceFontColorKey";
        private const float MonospaceFontSize = 9f;
        public PreviewEditControl() : base()
        {
            InitializeComponent();
            this.BlankValueMessage = Resources.PreviewEditControl_BlankValueMessage;
        }

        #region Rich Text Overrides
        protected override void InitializeWriter(RtfWriter writer)
        {
            base.InitializeWriter(writer);
            writer.SetFont(PreviewEditControl.MonospaceFontKey, new Font(FontFamily.GenericMonospace, PreviewEditControl.MonospaceFontSize));
            writer.SetColor(MonospaceFontColorKey, Color.Black);
        }

        protected override void ShowEditor()
        {
            using (SetGeographyDialog dlg = new SetGeographyDialog())
            {
                // The cast uses as, so proxy is null whenever the context instance is not a
                // GeolocationActivityProxy.
                GeolocationActivityProxy proxy = Context.Instance as GeolocationActivityProxy;
                dlg.Proxy = proxy;
                dlg.GeoOptions = proxy.GeoOptions;
                if (dlg.ShowDialog(this)==System.Windows.Forms.DialogResult.OK)
                {
                    // The dialog's OK handling has already stored the edited text in
                    // GeoOptions.GeoData, so this line reads it back from there. Cancel or closing
                    // the dialog leaves Value unchanged.
                    Value = dlg.GeoOptions.GeoData;
                }
            }
        }

        public void ShowDialog()
        {
            ShowEditor();
        }

        protected override void WriteValueText(RtfWriter writer, out bool showBlankValueMessage)
        {
            string valueText = Value as string;
            // Null, a non-string Value or an empty string all set the flag that makes the base
            // class show BlankValueMessage. The value is still passed to writer.Add in every case.
            if (string.IsNullOrEmpty(valueText))
            {
                showBlankValueMessage = true;
            }
            else
            {
                showBlankValueMessage = false;
            }

            writer.Add(Value as string, MonospaceFontColorKey, MonospaceFontKey);
        }
        #endregion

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
