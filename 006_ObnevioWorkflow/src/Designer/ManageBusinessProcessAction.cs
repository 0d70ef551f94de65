/*
 * Lets the user edit a business process's starting rule in a configuration dialog and writes any
 * changes back to the process. MakeChanges marshals onto the designer's UI form thread and runs
 * OpenBPConfigForm there. That method fills the dialog's two condition editors, instructions and
 * security tabs from the process's stored start instructions and security policy, then shows it
 * modally. On OK it rebuilds the instructions document and compares each serialized part with the
 * process, calling Update only if something differed. On cancel it marks the action cancelled and
 * returns null.
 */
namespace Obnevio.Workflow.Designer
{
    using Obnevio.Workflow.BusinessProcess;
    using Obnevio.Workflow.BusinessProcess.Filters;
    using Obnevio.Workflow.BusinessProcess.Security;
    using Obnevio.Workflow.Conditions.Proxies;
    using Obnevio.Workflow.Conditions.Proxies.BusinessProcess;
    using Obnevio.Workflow.ComponentModel;
    using Obnevio.Connection.Lfso;
    using Obnevio.Workflow.Designer.UI;
    using Obnevio.Workflow.Designer.Wfi;
    using Obnevio.Workflow.Objects;
    using System;
    using System.ComponentModel.Design;
    using System.Linq;
    using System.Workflow.ComponentModel;
    using System.Windows.Forms;

    public class ManageBusinessProcessAction : Obnevio.Workflow.Actions.ModifyBusinessProcessAction, IServiceProvider
    {
        /// <summary>
        /// Optional tab identifier; when it is not blank, the dialog opens on that tab.
        /// </summary>
        private string additionalData;
        /// <summary>
        /// Once set through SetRuleToEnabled, the dialog's enabled checkbox starts checked whatever
        /// the process's current IsActive value is.
        /// </summary>
        private bool setRuleToEnabled;
        public ManageBusinessProcessAction(PublishedWorkflow workflow, StartingRule clientStartingRule, string additionalData = null) :
            base(workflow, clientStartingRule)
        {
            this.additionalData = additionalData;
        }

        internal void SetRuleToEnabled()
        {
            this.setRuleToEnabled = true;
        }
        override protected Obnevio.Workflow.ComponentModel.Objects.ClientStartingRuleDocument
            MakeChanges(LFBusinessProcess process, StartingRule editedRule)
        {
            // Form.Invoke runs OpenBPConfigForm on the thread that owns the designer form and
            // blocks until it returns, so the dialog is created on the UI thread even when this
            // action runs elsewhere.
            return (Obnevio.Workflow.ComponentModel.Objects.ClientStartingRuleDocument)
                DUIManager.Instance.Form.Invoke(new Func<
                LFBusinessProcess, StartingRule,
                Obnevio.Workflow.ComponentModel.Objects.ClientStartingRuleDocument>(OpenBPConfigForm),
                process, editedRule);
        }

        private Obnevio.Workflow.ComponentModel.Objects.ClientStartingRuleDocument OpenBPConfigForm(LFBusinessProcess process, StartingRule editedRule)
        {
            using (BusinessProcessConfigurationForm form = new BusinessProcessConfigurationForm(process))
            {
                StartingInstructionsDocument doc = this.GetStartingInstructions(process);

                // An empty policy document is used when the process has no stored policy, so the
                // security tab always receives a non-null document.
                SecurityPolicyDocument policy = new SecurityPolicyDocument();
                if (!string.IsNullOrWhiteSpace(process.SecurityPolicy))
                {
                    policy.LoadXml(process.SecurityPolicy);
                }

                EntryFilters filters = doc.EntryFilters;

                form.ConditionEditor.EnableDoNotSetRootCondition();

                form.ConditionEditor.Factory = new BusinessProcessConditionFactory(); //filters out unsupported conditions.
                form.ConditionEditor.FilterService.SetFilterValue("ConnectionProfiles", this.Profile);
                form.ConditionEditor.Provider = this;

                form.MetadataEditor.EnableDoNotSetRootCondition();

                form.MetadataEditor.Factory = new BusinessProcessMetadataConditionFactory();
                form.MetadataEditor.FilterService.SetFilterValue("ConnectionProfiles", this.Profile);
                form.MetadataEditor.Provider = this;


                // Set when the stored entry filters can't be converted; the editor is then
                // disabled and the filters are kept as stored rather than rebuilt from a null
                // condition on save.
                bool disabledConditionMode = false;
                try
                {
                    form.ConditionEditor.Condition = BusinessProcessConditionConverter.EntryFiltersToConditionEx(filters);
                    form.ConditionEditor.CopyContext = "Business Process Starting Rule";
                }
                catch (BusinessProcessConditionConverter.UnknownConditionException exc)
                {
                    ShortErrorDialog.ShowDialog(exc);
                    form.ConditionEditor.Condition = null;
                    form.ConditionEditor.SetDisabledMode(Resources.DisabledConditionEditor_UnknownCondition);
                    disabledConditionMode = true;
                }


                bool disabledMetadataConditionMode = false;
                string defaultSummary = null;
                // True when the stored fail reason equals, ignoring case, the summary generated
                // from the loaded condition. For example, if the summary and stored text both read
                // "Field is empty", the text counts as generated, so it is regenerated on save
                // from the edited condition if the user left it unchanged.
                bool defaultSummaryMatch = false;
                try
                {
                    form.MetadataEditor.Condition = BusinessProcessConditionConverter.MetadataFiltersToConditionEx(doc.MetadataFilters, process.Connection);
                    form.MetadataEditor.CopyContext = "Business Process Starting Rule";
                    form.MetadataInstructions = doc.MetadataFilters.FailReason;
                    defaultSummary = form.MetadataInstructions;
                    try
                    {
                        defaultSummaryMatch = string.Equals(
                            ActivityConditionUtil.GetSummary(null, form.MetadataEditor.Condition, null),
                        form.MetadataInstructions, StringComparison.OrdinalIgnoreCase);
                    }
                    catch (Exception e)
                    {
                        // A summary failure is only logged; defaultSummaryMatch stays false, so
                        // the stored text is treated as user-written.
                        Obnevio.ExceptionHandler.DiagnosticException(e);
                    }
                }
                catch (BusinessProcessConditionConverter.UnknownConditionException exc)
                {
                    ShortErrorDialog.ShowDialog(exc);
                    form.MetadataEditor.Condition = null;
                    form.MetadataEditor.SetDisabledMode(Resources.DisabledConditionEditor_UnknownCondition);
                    disabledMetadataConditionMode = true;
                }

                form.InstructionsControl.Instructions = doc.Instructions;
                form.InstructionsControl.Icon = doc.IconIndex;

                // Only the initial checkbox state is chosen here; the process itself is changed
                // only after OK.
                if (this.setRuleToEnabled)
                {
                    form.InstructionsControl.BusinessProcessEnabled = true;
                }
                else
                {
                    form.InstructionsControl.BusinessProcessEnabled = process.IsActive;
                }

                form.SecurityControl.PolicyDocument = policy;
                form.SecurityControl.Connection = process.Connection;

                if (!string.IsNullOrWhiteSpace(this.additionalData))
                {
                    form.OpenTab(this.additionalData);
                }

                //This is necessary because the cursors for the progress dialogs are very different from the cursors of the dialogs and it will
                //keep the progress dialog cursor when the dialog is closed
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                var result = DUIManager.Instance.ShowDialog(form);
                // Restores the wait cursor for the save work that follows the dialog.
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                if (result == DialogResult.OK)
                {
                    // Tracks whether any serialized value differs from the process, so
                    // process.Update is called only when needed.
                    bool change = false;
                    if (!disabledConditionMode)
                    {
                        doc.EntryFilters =
                                    BusinessProcessConditionConverter.EntryFiltersFromConditionEx(form.ConditionEditor.Condition);
                    }
                    
                    // A disabled metadata editor leaves MetadataFilters and their fail reason as
                    // loaded.
                    if (!disabledMetadataConditionMode)
                    {
                        doc.MetadataFilters = BusinessProcessConditionConverter.MetadataFiltersToConditionEx(form.MetadataEditor.Condition);
                        doc.MetadataFilters.FailReason = form.MetadataInstructions;
                        // A blank fail reason, or one still equal (case-sensitively here) to the
                        // generated default, is replaced by a summary of the current condition.
                        if (string.IsNullOrEmpty(doc.MetadataFilters.FailReason)
                            || (string.Equals(doc.MetadataFilters.FailReason, defaultSummary) && defaultSummaryMatch))
                        {
                            doc.MetadataFilters.FailReason
                                = ActivityConditionUtil.GetSummary(null, form.MetadataEditor.Condition, null);
                        }
                    }

                    doc.IsActive = form.InstructionsControl.BusinessProcessEnabled;
                    doc.Instructions = form.InstructionsControl.Instructions;
                    doc.IconIndex = form.InstructionsControl.Icon;

                    // The policy is serialized and compared as XML text, so an unchanged policy
                    // causes no update.
                    string xml = form.SecurityControl.PolicyDocument.SaveXml();
                    if (process.IsActive != form.InstructionsControl.BusinessProcessEnabled)
                    {
                        process.IsActive = form.InstructionsControl.BusinessProcessEnabled;
                        change = true;
                    }

                    if (xml != process.SecurityPolicy)
                    {
                        process.SecurityPolicy = xml;
                        change = true;
                    }

                    // The instructions document is serialized again when at least one editor was
                    // usable; changes to instructions, icon or enabled state are written only on
                    // this path.
                    if (!disabledConditionMode || !disabledMetadataConditionMode)
                    {
                        xml = doc.SaveXml();
                        if (xml != process.StartInstructions)
                        {
                            process.StartInstructions = xml;
                            change = true;
                        }
                    }

                    if (change)
                    {
                        process.Update();
                    }

                    //the edited rule is set here so that the workflow objects are not updated before
                    // the offline version of the object has all its details
                    editedRule.Description = doc.Instructions;
                    editedRule.IsActive = process.IsActive;

                    return process.ToStartingRuleDocument();
                }

                // Cancelling leaves the process and the edited rule untouched and makes the method
                // return null.
                this.MarkCancelled();
            }

            return null;
        }
    }
}
