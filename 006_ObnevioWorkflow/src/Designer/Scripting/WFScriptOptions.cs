using System;
using Obnevio.Project.Script.UI.Options;
using Obnevio.Workflow.Designer;

namespace Obnevio.Workflow.Designer.Scripting
{
    public class WFScriptOptions : ScriptOptions
    {
        /////////////////////////////////////////////////////////////////
        /// \brief CheckBox to control if user will be prompted with a 
        /// confirmation window before the Script Editor is closed.
        private System.Windows.Forms.CheckBox uxShowConfirmClosePrompt;
        /// \brief CheckBox to control if the Script Editor will check for
        /// tokens used in Designer before the window is closed.
        private System.Windows.Forms.CheckBox uxAutoDetectOnClose;

        /////////////////////////////////////////////////////////////////
        /// \brief Constructor
        public WFScriptOptions()
        {
            // Insert positions 4 and 5 place the two new checkboxes among the controls the base
            // options page already holds; those indexes must still exist in the base list, or
            // Insert will fail.
            this.HelpTopic = "Scripting Options";
            // Add prompt on close settings
            uxShowConfirmClosePrompt = new System.Windows.Forms.CheckBox();
            uxShowConfirmClosePrompt.Text = Resources.ScriptEditor_ShowConfirmClosePrompt;
            uxShowConfirmClosePrompt.CheckedChanged += new EventHandler(uxShowConfirmClosePrompt_CheckedChanged);
            this.Insert(4, uxShowConfirmClosePrompt);
            // Add Auto detect tokens on close
            uxAutoDetectOnClose = new System.Windows.Forms.CheckBox();
            uxAutoDetectOnClose.Text = Resources.ScriptEditor_AutoDetectOnClose;
            uxAutoDetectOnClose.CheckedChanged += new EventHandler(uxAutoDetectOnClose_CheckedChanged);
            this.Insert(5, uxAutoDetectOnClose);
        }

        /////////////////////////////////////////////////////////////////
        /// \brief Update display of options
        protected override void SetValuesToUI()
        {
            // The base values are loaded first, and these two checkboxes are set afterwards from
            // the designer-wide settings.
            base.SetValuesToUI();

            this.uxShowConfirmClosePrompt.Checked = Obnevio.Workflow.UI.WFSettings.Current.ScriptEditorConfirmClose;
            this.uxAutoDetectOnClose.Checked = Obnevio.Workflow.UI.WFSettings.Current.ScriptEditorDetectTokensOnClose;
        }

        /////////////////////////////////////////////////////////////////
        /// \brief Update Designer settings with options
        protected override void GetValuesFromUI()
        {
            // Both checkboxes are written straight into the shared designer settings, so the
            // change applies to every script editor once this runs.
            base.GetValuesFromUI();

            Obnevio.Workflow.UI.WFSettings.Current.ScriptEditorConfirmClose = this.uxShowConfirmClosePrompt.Checked;
            Obnevio.Workflow.UI.WFSettings.Current.ScriptEditorDetectTokensOnClose = this.uxAutoDetectOnClose.Checked;
        }

        /////////////////////////////////////////////////////////////////
        /// \brief Activates the OK button if the control changes.
        private void uxShowConfirmClosePrompt_CheckedChanged(object sender, EventArgs e)
        {
            // Any toggle, including the one made while loading values, marks the page dirty so the
            // OK button is enabled.
            this.SetDirty();
        }

        /////////////////////////////////////////////////////////////////
        /// \brief Activates the OK button if the control changes.
        private void uxAutoDetectOnClose_CheckedChanged(object sender, EventArgs e)
        {
            this.SetDirty();
        }
    }
}
