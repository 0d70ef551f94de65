/*
 * Provides a Windows Forms token text box editor that is enabled only while the edited object's
 * exchange item is set. Assigning Context moves a property-changed subscription from the old proxy
 * instance to the new one. Each change notification then re-checks the exchange item to update
 * Enabled.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using Obnevio.Workflow.ComponentModel;
using System.Drawing.Design;

namespace Obnevio.Workflow.Activities.Exchange.UI
{
	public class AssignToEditControl : Obnevio.Workflow.UI.TokenTextboxEditControlEx
	{
		private System.ComponentModel.IContainer components;

		#region Constructor
		public AssignToEditControl()
		{
			InitializeComponent();
		}
		#endregion Constructor

		#region Methods
		public override System.ComponentModel.ITypeDescriptorContext Context
		{
			get
			{
				return base.Context;
			}
			set
			{
				// Unhooks from the previous proxy first, so a replaced context no longer toggles
				// this control.
				if ((base.Context != null) && (base.Context.Instance is IActivityProxyEx))
				{
					((IActivityProxyEx)base.Context.Instance).PropertyChanged -= new EventHandler<Obnevio.Workflow.ComponentModel.PropertyChangedEventArgs>(ProxyPropertyChanged);
				}
				base.Context = value;
				if ((base.Context != null) && (base.Context.Instance is IActivityProxyEx))
				{
					((IActivityProxyEx)base.Context.Instance).PropertyChanged += new EventHandler<Obnevio.Workflow.ComponentModel.PropertyChangedEventArgs>(ProxyPropertyChanged);
					if (base.Context.Instance is IHasExchangeItem)
					{
						// Sets the initial state at assignment, because no change event has fired
						// yet for the new instance.
						this.Enabled = ((base.Context.Instance as IHasExchangeItem).ExchangeItem != null);
					}
				}
			}
		}

		private void ProxyPropertyChanged(object sender, Obnevio.Workflow.ComponentModel.PropertyChangedEventArgs e)
		{
			if (base.Context.Instance is IHasExchangeItem)
			{
				this.Enabled = ((base.Context.Instance as IHasExchangeItem).ExchangeItem != null);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			// Base disposal runs after the container's own components are released.
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AssignToEditControl));
            this.SuspendLayout();
            // 
            // AssignToEditControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "AssignToEditControl";
            this.ResumeLayout(false);

        }
		#endregion
		#endregion Methods
	}
}
