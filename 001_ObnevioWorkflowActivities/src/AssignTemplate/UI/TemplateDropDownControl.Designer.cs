namespace Obnevio.Workflow.Activities.AssignTemplate.UI
{
    partial class TemplateDropDownControl
    {
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TemplateDropDownControl));
            this.uxTemplate = new TemplateComboBox();
            this.SuspendLayout();
            // 
            // uxTemplate
            // 
            resources.ApplyResources(this.uxTemplate, "uxTemplate");
            this.uxTemplate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxTemplate.DropDownMaxExtraWidth = 39;
            this.uxTemplate.FormattingEnabled = true;
            this.uxTemplate.InstructionTextColor = System.Drawing.SystemColors.GrayText;
            this.uxTemplate.IsDataLoaded = false;
            this.uxTemplate.Name = "uxTemplate";
            this.uxTemplate.UserDelayLoadData = null;
            this.uxTemplate.DelayLoadData += new System.EventHandler<Obnevio.UI.ComboBoxEx.DelayLoadEventArgs>(this.uxTemplate_DelayLoadData);
            this.uxTemplate.ValueChanged += new System.EventHandler<Obnevio.UI.ComboBoxEx.ValueChangedEventArgs>(this.uxTemplate_ValueChanged);
            // 
            // TemplateDropDownControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoSizeHeight = true;
            this.Controls.Add(this.uxTemplate);
            this.InputControl = this.uxTemplate;
            this.Name = "TemplateDropDownControl";
            this.ShowTokenDialogItem = true;
            this.Controls.SetChildIndex(this.uxTemplate, 0);
            this.ResumeLayout(false);

        }
    }
}
