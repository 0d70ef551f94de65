using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.Activities.AssignTemplate;
using Obnevio.Project;
using Obnevio.Workflow;

namespace Obnevio.Workflow.UI
{
    /// <summary>
    /// Dialog for constructing the list of field value objects that make up the template definition.
    /// </summary>
    public class EditFieldValuesDialog : Form
    {
        /// <summary>
        /// Use this to remember the size we used to use.
        /// </summary>
        int heightOfPanel2WhenExpandedForMV;

        /// <summary>
        /// Initializes a new instance of <see cref="EditFieldValuesDialog"/>.
        /// </summary>
        public EditFieldValuesDialog()
        {
            // InitializeComponent must run first, because it creates uxFieldValues, which the
            // handler subscriptions below attach to.
            InitializeComponent();
            uxFieldValues.CustomizeTokens +=
                new EventHandler<RequestEventArgs<TokenCollection>>(FieldValue_CustomizeTokens);
            uxFieldValues.IsMultivaluedChanged +=
                new EventHandler(FieldValues_IsMultivaluedChanged);
        }

        /// <summary>
        /// The activity proxy associated with this dialog.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public Obnevio.Workflow.ComponentModel.IActivityProxyEx Activity
        {
            // The dialog keeps no state of its own here; the embedded control holds the activity
            // proxy.
            get { return uxFieldValues.Activity; }
            set { uxFieldValues.Activity = value; }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the dialog is read-only.  
        /// When the value is <see langword="true"/> the dialog is read-only.
        /// </summary>
        [Browsable(false)]
        public bool ReadOnly
        {
            get { return uxFieldValues.ReadOnly; }
            set { uxFieldValues.ReadOnly = value; }
        }

        /// <summary>
        /// Raised when the embedded field-value control asks for its token list, so the host can
        /// add or remove tokens before they are shown.
        /// </summary>
        public event EventHandler<RequestEventArgs<TokenCollection>> CustomizeTokens;

        /// <summary>
        /// The help topic to show when user requests help in the ChooseFields dialog.
        /// </summary>
        /// <remarks>
        /// <para>
        /// The help topic needs to be set before the dialog is shown. You can set the value at the 
        /// time you create the dialog.
        /// </para>
        /// </remarks>    
        public string ChooseFieldsDialogHelpTopic
        {
            // This value is copied to the embedded control only in OnShown, so a change made after
            // the dialog appears has no effect.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether to show only the fields that belong to the specified template.
        /// </summary>
        [Browsable(false)]
        public bool FilterByTemplate
        {
            get { return uxFieldValues.FilterByTemplate; }
            set { uxFieldValues.FilterByTemplate = value; }
        }

        /// <summary>
        /// The template name or path to show selected fields for.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public string TemplateToFilterBy
        {
            get { return uxFieldValues.TemplateToFilterBy; }
            set { uxFieldValues.TemplateToFilterBy = value; }
        }

        /// <summary>
        /// The list of field values to configure.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]        
        public List<FieldValue> FieldValues
        {
            // The list is handed to the embedded control as given, so a caller comparing old and
            // new values should read this property again after the dialog closes.
            get { return uxFieldValues.FieldValues; }
            set { uxFieldValues.FieldValues = value; }
        }

        /// <summary>
        /// Gets or sets a Boolean that determines whether the fields token is displayed in the tree view 
        /// for token selection.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public bool ShowFieldsToken
        {
            get { return uxFieldValues.ShowFieldsToken; }
            set { uxFieldValues.ShowFieldsToken = value; }
        }

        protected virtual void OnCustomizeTokens(object sender, RequestEventArgs<TokenCollection> e)
        {
            if (this.CustomizeTokens != null)
                this.CustomizeTokens(sender, e);
        }

        /// <summary>
        /// Handled is set before ShowHelp so that F1 shows only this dialog's help. The base call
        /// still runs afterward, so HelpRequested subscribers are raised too.
        /// </summary>
        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            // We want the display to stay on our dialog, so tell HelpProvider that we handled it 
            // (even though we really did not).
            hevent.Handled = true;

            // We're overriding OnHelpRequested but just go ahead and allow Windows to use the prettier
            // topics list to present us with multiple topics.
            ShowHelp(false);

            // The base method really doesn't do anything; it just calls the HelpRequested event.
            // We'll still call it before we leave, just in case.
            base.OnHelpRequested(hevent);
        }

        private void Help_Click(object sender, EventArgs e)
        {
            ShowHelp(true);
        }

        /// <summary>
        /// This uses the fixed helpTopic field, not ChooseFieldsDialogHelpTopic, which goes only to
        /// the field chooser.
        /// </summary>
        private void ShowHelp(bool fromButton)
        {
            LfHelpProvider.ShowHelp(
                this,
                HelpNavigator.Topic,
                helpTopic,
                true,
                fromButton ? HelpEventSource.HelpButton : HelpEventSource.F1,
                null);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            // A null or empty topic leaves whatever help topic the embedded control already has.
            if (!string.IsNullOrEmpty(this.ChooseFieldsDialogHelpTopic))
                uxFieldValues.ChooseFieldsDialogHelpTopic =
                    this.ChooseFieldsDialogHelpTopic;
        }

        private void FieldValue_CustomizeTokens(object sender, RequestEventArgs<TokenCollection> e)
        {
            this.OnCustomizeTokens(sender, e);
        }

        /// <summary>
        /// Resizes the dialog when the selected field switches between single and multiple values.
        /// The height of the lower panel is remembered on collapse and restored on expand. Worked
        /// example: with a remembered panel height of 200, collapsing shrinks the form by 200 - 46
        /// = 154, and expanding grows it by 154 again.
        /// </summary>
        private void FieldValues_IsMultivaluedChanged(object sender, EventArgs e)
        {
            int panel1MinSize = uxFieldValues.SplitContainer.Panel1MinSize;
            int panel2MinSize = 0;
            int splitterWidth = uxFieldValues.SplitContainer.SplitterWidth;

            // paddingY is the height outside the split container, and minValue is the collapsed
            // lower-panel height; both are in pixels.
            int paddingY = 97;
            int minValue = 46;

            // Panel1 is fixed while the sizes change, so the form resize goes to the lower panel
            // and not the upper one.
            uxFieldValues.SplitContainer.FixedPanel = FixedPanel.Panel1;
            if (uxFieldValues.IsMultivalued == true)
            {
                int newSize = 117;
                // heightOfPanel2WhenExpandedForMV is zero until the first collapse, so an expand
                // before any collapse shrinks the form by 46 rather than growing it.
                this.Height += heightOfPanel2WhenExpandedForMV - minValue;
                // The minimum height is panel1MinSize + splitterWidth + 117 + 97. With a 100-pixel
                // Panel1 minimum and a 4-pixel splitter, this is 318.
                this.MinimumSize = new System.Drawing.Size(this.MinimumSize.Width, panel1MinSize + splitterWidth + newSize + paddingY);
                uxFieldValues.SplitContainer.Panel2MinSize = newSize;
                uxFieldValues.SplitContainer.FixedPanel = FixedPanel.None;
                uxFieldValues.SplitContainer.IsSplitterFixed = false;
            }
            else
            {
                // The expanded height must be captured before Panel2MinSize and the form height
                // shrink it, or the next expand would restore the collapsed size.
                heightOfPanel2WhenExpandedForMV = uxFieldValues.SplitContainer.Panel2.Height;
                panel2MinSize = minValue;
                uxFieldValues.SplitContainer.Panel2MinSize = panel2MinSize;
                // MinimumSize is lowered before Height is reduced, so the smaller height is not
                // clamped by the old minimum.
                this.MinimumSize = new System.Drawing.Size(this.MinimumSize.Width, panel1MinSize + splitterWidth + panel2MinSize + paddingY);
                this.Height -= heightOfPanel2WhenExpandedForMV - minValue;
                uxFieldValues.SplitContainer.FixedPanel = FixedPanel.Panel2;
                uxFieldValues.SplitContainer.IsSplitterFixed = true;
            }

        }

        /// <summary>
        /// Dispose of resources used by the control.
        /// </summary>
        /// <param name="disposing">
        /// Pass <see langword="true"/> to specify that all resources used by the control should be
        /// disposed.  Pass <see langword="false"/> to dispose only unmanaged resources.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // The help provider registration is removed even when disposing is false, so it runs
            // on finalization as well.
            base.Dispose(disposing);

            if (disposing && components != null)
                components.Dispose();

            LfHelpProvider.UnregisterControl(this);
        }


        #region Designer crap

        private System.ComponentModel.IContainer components;
        private EditFieldValuesControl uxFieldValues;
        private Button uxCancel;
        private Button uxOK;
        private Button uxHelp;
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(EditFieldValuesDialog));
            this.uxCancel = new System.Windows.Forms.Button();
            this.uxOK = new System.Windows.Forms.Button();
            this.uxHelp = new System.Windows.Forms.Button();
            this.uxFieldValues = new Obnevio.Workflow.UI.EditFieldValuesControl();
            this.SuspendLayout();
            // 
            // uxCancel
            // 
            resources.ApplyResources(this.uxCancel, "uxCancel");
            this.uxCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.uxCancel.Name = "uxCancel";
            this.uxCancel.UseVisualStyleBackColor = true;
            // 
            // uxOK
            // 
            resources.ApplyResources(this.uxOK, "uxOK");
            this.uxOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.uxOK.Name = "uxOK";
            this.uxOK.UseVisualStyleBackColor = true;
            // 
            // uxHelp
            // 
            resources.ApplyResources(this.uxHelp, "uxHelp");
            this.uxHelp.Name = "uxHelp";
            this.uxHelp.UseVisualStyleBackColor = true;
            this.uxHelp.Click += new System.EventHandler(this.Help_Click);
            // 
            // uxFieldValues
            // 
            resources.ApplyResources(this.uxFieldValues, "uxFieldValues");
            this.uxFieldValues.FilterByTemplate = false;
            this.uxFieldValues.Name = "uxFieldValues";
            this.uxFieldValues.ReadOnly = false;
            this.uxFieldValues.RightToLeftLayout = false;
            // 
            // EditFieldValuesDialog
            // 
            this.AcceptButton = this.uxOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.uxCancel;
            this.Controls.Add(this.uxFieldValues);
            this.Controls.Add(this.uxHelp);
            this.Controls.Add(this.uxOK);
            this.Controls.Add(this.uxCancel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EditFieldValuesDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);

        }
        #endregion Designer crap

        private string helpTopic = "Field Data (Assign Field Values)";
    }


}
