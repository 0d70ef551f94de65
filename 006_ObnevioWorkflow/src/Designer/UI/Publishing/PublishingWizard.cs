using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Obnevio.Collections;
using Obnevio.ComponentModel;
using Obnevio.UI;
using Obnevio.UI.Wizard;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.Conditions.Rules;
using Obnevio.Workflow.Objects;
using Obnevio.Workflow.UI;
using Obnevio.Workflow.UI.Conditions;
using System.Drawing;
using Obnevio.Project;
using System.ComponentModel;
using Obnevio.Connection;
namespace Obnevio.Workflow.Designer.UI.Publishing
{
    /// <summary>
    /// This form provides methods for starting a new publishing wizard as well as a rule editing/creation wizard.
    /// PublishingWizard begins with the new publishing wizard stance.  However, settings such as the publishing wizardtype property can cause the PublishingWizard object to begin in the edit rule wizard mode.
    /// The actual pages for each of these wizards reside on the same PublishingWizard - in the actual wizard control within PublishingWizard.
    /// Internally the Wizard components is managing two wizards, one for the NEW publishing wizard, and one for entering and editing a rule.  The wizard framework is managing exiting one wizard and entering the other for you. 
    /// This class is designed to allow that so you, the one using the wizard shouldn't have to worry about the complexities of working with our wizard component.
    /// </summary>
    public partial class PublishingWizard : Form, IServiceProvider
    {

        private PublishingWizardOptions optionFlags;
        private PublishingWizardType wizardType;
        private string ruleNameError = string.Empty;

        /// <summary>
        /// Constructor
        /// </summary>
        public PublishingWizard()
        {
            InitializeComponent();

            //Restict name lengths
            uxWorkflowName.MaxLength = 100;
            uxRuleName.MaxLength = 100;

            uxRuleError.Image = Resources.ValidationErrorMini;

            ConditionEditor.CopyContext = CommonWorkflowStrings.StartingRule;

            // Unknown is left out of the list, so the EventType getter returns Unknown only when
            // nothing is selected.
            foreach (ConditionStartingRuleTrigger type in Enum.GetValues(typeof(ConditionStartingRuleTrigger)))
            {
                if (type != ConditionStartingRuleTrigger.Unknown)
                {
                    string typeName = AttributeHelper.GetEnumDisplayName(type);
                    uxStartingEventType.Items.Add(new Display<ConditionStartingRuleTrigger>(type, typeName));
                }
            }
            // Selecting an item fires SelectedIndexChanged, which runs
            // HandleStartingEventTypeChanged. The designer sets Factory to null, so the factory
            // flags are skipped on this first pass.
            this.EventType = ConditionStartingRuleTrigger.Creation;

            // Wired on every page, so PageEvent is raised for all six pages in both directions.
            foreach (WizardPage page in uxPublishingWizard.Pages)
            {
                page.CloseFromBack += this.HandlePageEventCloseFromBack;
                page.CloseFromNext += this.HandlePageEventCloseFromNext;
                page.ShowFromBack += this.HandlePageEventShowFromBack;
                page.ShowFromNext += this.HandlePageEventShowFromNext;
            }

        }

        /// <summary>
        /// Dispose all images. Since our wizard is a singleton, if we do not call this explicitly 
        /// then all images are disposed only when the app exists.
        /// </summary>
        public void DisposeImages()
        {
            // Frees the error icon and then the whole form, instead of waiting for application
            // exit as the summary describes.
            if ((uxRuleError != null) && (uxRuleError.Image != null))
            {
                uxRuleError.Image.Dispose();
                uxRuleError.Image = null;
            }
            Dispose();
        }


        /// <summary>
        /// Event fired when page event have occurred
        /// </summary>
        public event EventHandler<PublishingWizardPageEventArgs> PageEvent;

        /// <summary>
        /// Event fired when the rule name needs to be validated
        /// </summary>
        public event EventHandler<StringArgs> ValidateRuleName;

        #region Wizard Properties

        /// <summary>
        /// Gets or sets the text of the workflow name.
        /// </summary>
        public string WorkflowName
        {
            get
            {
                return uxWorkflowName.Text;
            }
            set
            {
                uxWorkflowName.Text = value;
            }
        }

        /// <summary>
        /// Gets or sets error message (validation) concerning the rule name.
        /// When set to an empty string, tooltip is cleared and error picture is hidden
        /// </summary>
        public string RuleNameError
        {
            get
            {
                return ruleNameError;
            }
            set
            {
                // Raised only on an actual change, so equal values do not re-toggle the tooltip or
                // the Next button.
                if (ruleNameError != value)
                {
                    ruleNameError = value;
                    OnRuleNameErrorChanged();
                }
            }
        }

        /// <summary>
        /// Initialize the profile filter combo box.
        /// </summary>
        /// <param name="systemProfiles">the collection containing all the system profiles</param>
        /// <param name="userProfiles">the collection containing all the user profiles</param>
        public void InitializeProfiles(List<ConnectionProfile> systemProfiles, List<ConnectionProfile> userProfiles)
        {
            uxFilterByProfile.Items.Clear();
            uxFilterByProfile.Items.AddRange(systemProfiles.ToArray());
            uxFilterByProfile.Items.AddRange(userProfiles.ToArray());
            if (uxFilterByProfile.Items.Count > 0)
            {
                // Selecting the first profile fires SelectedIndexChanged, which pushes it into the
                // editor's filter.
                uxFilterByProfile.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Gets or sets current connection profile filter used by this wizard.
        /// </summary>
        public ConnectionProfile CurrentProfileFilter
        {
            get
            {
                return (ConnectionProfile)uxFilterByProfile.SelectedItem;
            }

            set
            {
                uxFilterByProfile.SelectedItem = value;
            }
        }
        
        /// <summary>
        /// Gets or sets the text of the workflow description.
        /// </summary>
        public string WorkflowDescription
        {
            get
            {
                return uxWorkflowDescription.Text;
            }

            set
            {
                uxWorkflowDescription.Text = value;
            }
        }


        /// <summary>
        /// Gets or sets the starting rule condition
        /// </summary>
        public CompositeConditionEx StartCondition
        {
            get
            {
                return uxConditionEditorEx.Condition;
            }
            set
            {
                uxConditionEditorEx.Condition = value;
            }
        }

        /// <summary>
        /// Gets or sets the rule name
        /// </summary>
        public string RuleName
        {
            get
            {
                return uxRuleName.Text;
            }
            set
            {
                uxRuleName.Text = value;
            }
        }

        /// <summary>
        /// Gets or sets the rule description
        /// </summary>
        public string RuleDescription
        {
            get
            {
                return uxRuleDescription.Text;
            }
            set
            {
                uxRuleDescription.Text = value;
            }
        }

        /// <summary>
        /// Gets or sets the wizard type to show
        /// </summary>
        public PublishingWizardType WizardType
        {
            get
            {
                return wizardType;
            }
            set
            {
                wizardType = value;
            }
        }

        /// <summary>
        /// Gets or sets the starting rule type
        /// </summary>
        public StartingRuleType RuleType
        {
            get
            {
                if (uxConditionRule.Checked)
                    return StartingRuleType.Condition;
                else if (uxScheduleRule.Checked)
                    return StartingRuleType.Schedule;
                else
                    return StartingRuleType.Unknown;
            }
            set
            {
                switch (value)
                {
                    case StartingRuleType.Condition:
                        uxConditionRule.Checked = true;
                        uxScheduleRule.Checked = false;
                        break;
                    case StartingRuleType.Schedule:
                        uxConditionRule.Checked = false;
                        uxScheduleRule.Checked = true;
                        break;
                    default:
                        uxConditionRule.Checked = false;
                        uxScheduleRule.Checked = false;
                        break;
                }
            }
        }

        /// <summary>
        /// Gets or sets the entry the starting rule is invoked on
        /// </summary>
        public ConditionStartingRuleTarget InvokedEntry
        {
            get
            {
                switch (this.EventType)
                {
                    case ConditionStartingRuleTrigger.Creation:
                    case ConditionStartingRuleTrigger.Deletion:
                    case ConditionStartingRuleTrigger.Change:
                    case ConditionStartingRuleTrigger.Annotation:
                    case ConditionStartingRuleTrigger.Signature:
                        if (uxUseOtherEntry.Checked)
                        {
                            return ConditionStartingRuleTarget.CurrentEntry;
                        }
                        else
                        {
                            return ConditionStartingRuleTarget.Default;
                        }

                    case ConditionStartingRuleTrigger.Move:
                        if (uxUseOtherEntry.Checked)
                        {
                            // Index order must match the items added for Move in
                            // HandleStartingEventTypeChanged: 0 is destination folder
                            // (CurrentEntry), 1 is source folder (CurrentFolder).
                            if (uxOtherEntry.SelectedIndex == 0)
                            {
                                return ConditionStartingRuleTarget.CurrentEntry;
                            }
                            else
                            {
                                return ConditionStartingRuleTarget.CurrentFolder;
                            }
                        }
                        else
                        {
                            return ConditionStartingRuleTarget.Default;
                        }

                    case ConditionStartingRuleTrigger.Copy:
                        if (uxUseOtherEntry.Checked)
                        {
                            // Index order must match the items added for Copy in
                            // HandleStartingEventTypeChanged: 0 is CurrentEntry, 1 is
                            // OriginalEntry, 2 is CurrentFolder.
                            if (uxOtherEntry.SelectedIndex == 0)
                            {
                                return ConditionStartingRuleTarget.CurrentEntry;
                            }
                            else if (uxOtherEntry.SelectedIndex == 1)
                            {
                                return ConditionStartingRuleTarget.OriginalEntry;
                            }
                            else if (uxOtherEntry.SelectedIndex == 2)
                            {
                                return ConditionStartingRuleTarget.CurrentFolder;
                            }

                        }

                        // Reached when the box is unchecked or no item is selected (index -1).
                        return ConditionStartingRuleTarget.Default;

                    // Unknown, meaning no event selected, yields the enum's default value.
                    default:
                        return default(ConditionStartingRuleTarget);
                }
            }
            set
            {
                switch (this.EventType)
                {
                    case ConditionStartingRuleTrigger.Creation:
                    case ConditionStartingRuleTrigger.Deletion:
                    case ConditionStartingRuleTrigger.Change:
                    case ConditionStartingRuleTrigger.Annotation:
                    case ConditionStartingRuleTrigger.Signature:
                        // These triggers have no drop-down choice, so only CurrentEntry checks the
                        // box. Every other target clears it.
                        uxUseOtherEntry.Checked = (value == ConditionStartingRuleTarget.CurrentEntry);
                        break;
                    case ConditionStartingRuleTrigger.Move:
                        if (value == ConditionStartingRuleTarget.CurrentEntry)
                        {
                            uxUseOtherEntry.Checked = true;
                            uxOtherEntry.SelectedIndex = 0;
                        }
                        else if (value == ConditionStartingRuleTarget.CurrentFolder)
                        {
                            uxUseOtherEntry.Checked = true;
                            uxOtherEntry.SelectedIndex = 1;
                        }
                        else
                        {
                            // Index 0 is kept even when unchecked, so the drop-down never shows an
                            // empty selection if the box is later checked.
                            uxUseOtherEntry.Checked = false;
                            uxOtherEntry.SelectedIndex = 0;
                        }
                        break;
                    case ConditionStartingRuleTrigger.Copy:
                        if (value == ConditionStartingRuleTarget.CurrentEntry)
                        {
                            uxUseOtherEntry.Checked = true;
                            uxOtherEntry.SelectedIndex = 0;
                        }
                        else if (value == ConditionStartingRuleTarget.OriginalEntry)
                        {
                            uxUseOtherEntry.Checked = true;
                            uxOtherEntry.SelectedIndex = 1;
                        }
                        else if (value == ConditionStartingRuleTarget.CurrentFolder)
                        {
                            uxUseOtherEntry.Checked = true;
                            uxOtherEntry.SelectedIndex = 2;
                        }
                        else
                        {
                            uxUseOtherEntry.Checked = false;
                            uxOtherEntry.SelectedIndex = 0;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Gets or sets the starting event type
        /// </summary>
        public ConditionStartingRuleTrigger EventType
        {
            get
            {
                Display<ConditionStartingRuleTrigger> display = uxStartingEventType.SelectedItem as Display<ConditionStartingRuleTrigger>;
                if (display != null)
                {
                    return display.Value;
                }

                return ConditionStartingRuleTrigger.Unknown;
            }
            set
            {
                foreach (IValued item in uxStartingEventType.Items)
                {
                    if ((ConditionStartingRuleTrigger)item.Value == value)
                    {
                        uxStartingEventType.SelectedItem = item;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets this rule's enabled setting
        /// </summary>
        public bool RuleEnabled
        {
            get
            {
                return uxRuleEnabled.Checked;
            }
            set
            {
                uxRuleEnabled.Checked = value;
            }
        }

        /// <summary>
        /// Gets or sets the wizard options
        /// </summary>
        public PublishingWizardOptions OptionFlags
        {
            get
            {
                return optionFlags;
            }
            set
            {
                optionFlags = value;
            }
        }

        #endregion

        #region Public Properties
        /// <summary>
        /// Gets the current page
        /// </summary>
        public WizardPage CurrentPage
        {
            get
            {
                return uxPublishingWizard.Page;
            }
        }

        /// <summary>
        /// Gets the type of the current wizard page
        /// </summary>
        internal PublishingWizardPageType CurrentPageType
        {
            get
            {
                return GetPageType(this.CurrentPage);
            }
        }

        /// <summary>
        /// Gets the wizard control
        /// </summary>
        public Wizard WizardControl
        {
            get
            {
                return uxPublishingWizard;
            }
        }

        /// <summary>
        /// Gets the workflow name edit control
        /// </summary>
        public LfTextBox WorkflowNameControl
        {
            get
            {
                return uxWorkflowName;
            }
        }

        /// <summary>
        /// Gets the rule name edit control
        /// </summary>
        public LfTextBox RuleNameControl
        {
            get
            {
                return uxRuleName;
            }
        }

        /// <summary>
        /// Gets the condition editor
        /// </summary>
        public ConditionExEditor ConditionEditor
        {
            get
            {
                return uxConditionEditorEx;
            }
        }

        /// <summary>
        /// Gets the schedule editor
        /// </summary>
        public SetScheduleControl ScheduleEditor
        {
            get
            {
                return uxSetScheduleControl;
            }
        }

        /// <summary>
        /// Gets or sets value signifying whether to create a starting rule after publishing workflow
        /// </summary>
        public bool CreateStartingRuleAfterPublishing
        {
            get
            {
                return uxCreateStartingRule.Checked;
            }
            set
            {
                uxCreateStartingRule.Checked = value;
            }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Provides service type 
        /// </summary>
        /// <param name="serviceType">serice being requested</param>
        /// <returns>the service requested</returns>
        object IServiceProvider.GetService(Type serviceType)
        {
            return this.GetService(serviceType);
        }

        /// <summary>
        /// Provides service type 
        /// </summary>
        /// <param name="serviceType">serice being requested</param>
        /// <returns>the service requested</returns>
        protected override object GetService(Type serviceType)
        {
            // A ConnectionProfile request resolves to the profile currently selected in the filter
            // box, and may be null when the box is empty.
            if (typeof(ConnectionProfile) == serviceType)
            {
                return CurrentProfileFilter;
            }
            return base.GetService(serviceType);
        }
        
        /// <summary>
        /// Override
        /// </summary>
        /// <param name="e">event arg</param>
        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
        }

        /// <summary>
        /// Tell me what wizard page for a given wizard page type
        /// </summary>
        /// <param name="wizardPage">wizard page type</param>
        /// <returns>the wizard page</returns>
        internal WizardPage GetWizardPage(PublishingWizardPageType wizardPage)
        {
            switch (wizardPage)
            {
                case PublishingWizardPageType.WorkflowProperties:
                    return this.uxWizardStartPage;
                case PublishingWizardPageType.WorkflowPublish:
                    return this.uxPublishingPage;
                case PublishingWizardPageType.RuleProperties:
                    return this.uxRuleWizardStartPage;
                case PublishingWizardPageType.ConditionProperties:
                    return this.uxRuleCriteriaPage;
                case PublishingWizardPageType.ScheduleProperties:
                    return this.uxSetScheduleWizardPage;
                case PublishingWizardPageType.RulePublish:
                    return this.uxPublishingRulePage;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Set the next button text for the Rule Criteria page.
        /// </summary>
        /// <param name="buttonText">text for the next button</param>
        public void SetNextButtonText(string buttonText)
        {
            uxPublishingWizard.NextButtonText = buttonText;
        }

        /// <summary>
        /// Notify that the workflow publish is finished
        /// </summary>
        /// <param name="success">Was workflow published successfully?</param>
        /// <param name="error">null if no error, otherwise, an exception which is the reason for failure</param>
        public void NotifyWorkflowPublishFinished(bool success, Exception error = null)
        {

            try
            {
                // Publishing may finish off the UI thread, so the call is re-posted to the form's
                // thread before any control is touched.
                if (InvokeRequired)
                {
                    Invoke(new Action<bool, Exception>(NotifyWorkflowPublishFinished), success, error);
                    return;
                }


                // The success visuals apply only if the user is still on the publishing page. The
                // error and failure handling below runs regardless.
                if (CurrentPage == uxPublishingPage)
                {
                    this.uxPublishingWizard.NextEnabled = true;
                    if (success)
                    {
                        uxPublishingLabel.Text = Resources.SuccessPhrase;
                        // Centers the label horizontally. For example, Width 500 and label width
                        // 200 give Left = 250 - 100 = 150.
                        uxPublishingLabel.Left = Width / 2 - uxPublishingLabel.Width / 2;
                        uxPublishingPicture.Size = Resources.success.Size;

                        // The previous image is disposed before it is replaced, so the handle is
                        // not held until the form is disposed.
                        if (uxPublishingPicture.Image != null)
                        {
                            uxPublishingPicture.Image.Dispose();
                            uxPublishingPicture.Image = null;
                        }

                        uxPublishingPicture.Image = Resources.success;
                        uxPublishingPicture.Left = Width / 2 - uxPublishingPicture.Width / 2;
                    }
                }

                // An error with success still true leaves Back enabled and makes this the finish
                // page.
                if (error != null)
                {
                    this.uxPublishingWizard.BackEnabled = true;
                    this.uxPublishingWizard.Page.IsFinishPage = true;

                    if (uxPublishingPicture.Image != null)
                    {
                        uxPublishingPicture.Image.Dispose();
                        uxPublishingPicture.Image = null;
                    }

                    uxPublishingPicture.Image = Resources.failed;
                    ShortErrorDialog.ShowDialog(error, this);
                }

                // Runs after the error block, so on failure Back ends up disabled even when an
                // error was passed.
                if (!success)
                {
                    this.uxPublishingWizard.BackEnabled = false;
                    this.uxPublishingWizard.NextEnabled = false;
                    uxPublishingLabel.Text = Resources.FailPhrase;
                    uxPublishingLabel.Left = Width / 2 - uxPublishingLabel.Width / 2;
                    uxPublishingPicture.Size = Resources.failed.Size;

                    if (uxPublishingPicture.Image != null)
                    {
                        uxPublishingPicture.Image.Dispose();
                        uxPublishingPicture.Image = null;
                    }
                    // With a failed publish there is nothing to attach a rule to, so the option is
                    // hidden.
                    this.uxCreateStartingRule.Visible = false;

                    uxPublishingPicture.Image = Resources.failed;
                    uxPublishingPicture.Left = Width / 2 - uxPublishingPicture.Width / 2;
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.DiagnosticException(e);
            }
        }

        /// <summary>
        /// Notify that the push or pop rule schedule is finished
        /// </summary>
        /// <param name="success">The result of the push or pop of a rule</param>
        /// <param name="error">The exception thrown (if any) when the push or pop failed.  In success scenarios this is ignored</param>
        internal void NotifyConditionPublishFinished(bool success, Exception error = null)
        {
            try
            {
                if (InvokeRequired)
                {
                    Invoke(new Action<bool, Exception>(NotifyConditionPublishFinished), success, error);
                    return;
                }

                if (uxCreatingRuleProgress.Image != null)
                {
                    uxCreatingRuleProgress.Image.Dispose();
                    uxCreatingRuleProgress.Image = null;
                }

                // Any existing progress image is disposed first, so exactly one image remains
                // whichever branch runs.
                if (success)
                {
                    uxCreatingRuleProgress.Image = Resources.success;
                    // The update text is shown for edit types. Because a failed new rule is
                    // switched to an edit type below, a later success reports an update.
                    if (wizardType == PublishingWizardType.EditCondition || wizardType == PublishingWizardType.EditSchedule)
                    {
                        uxCreatingRuleLabel.Text = Resources.RuleUpdateSuccess;
                    }
                    else
                    {
                        uxCreatingRuleLabel.Text = Resources.RuleCreatedSuccess;
                    }

                    this.uxPublishingWizard.NextEnabled = true;
                    this.uxPublishingWizard.CancelEnabled = false;
                }
                else
                {
                    uxCreatingRuleProgress.Image = Resources.failed;

                    if (error != null)
                    {
                        ShortErrorDialog.ShowDialog(error, this);
                    }

                    // After a failed create, the wizard turns into the matching edit mode and
                    // hides the rule-type choice, so the retry keeps the chosen kind.
                    if (this.WizardType == PublishingWizardType.NewCondition || this.WizardType == PublishingWizardType.NewSchedule)
                    {
                        uxScheduleRule.Visible = false;
                        uxConditionRule.Visible = false;
                        uxRuleTypeLabel.Visible = false;
                        uxRuleWizardInfoPageCtl.PageText = Resources.RuleWizardEditRule;
                        if (WizardType == PublishingWizardType.NewCondition)
                        {
                            this.WizardType = PublishingWizardType.EditCondition;
                        }
                        else if (WizardType == PublishingWizardType.NewSchedule)
                        {
                            this.WizardType = PublishingWizardType.EditSchedule;
                        }
                    }

                    // Failure sends the user back to rule properties with Cancel re-enabled.
                    // Success leaves Cancel disabled and only Next active.
                    uxPublishingWizard.NextTo(this.uxRuleWizardStartPage);
                    uxPublishingWizard.CancelEnabled = true;
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.DiagnosticException(e);
            }

        }

        /// <summary>
        /// Sets the publish workflow page image
        /// Args cannot be null
        /// </summary>
        /// <param name="image">image to use</param>
        internal void SetPublishWorkflowPageImage(Image image)
        {
            if (uxPublishingPicture.Image != null)
            {
                uxPublishingPicture.Image.Dispose();
                uxPublishingPicture.Image = null;
            }

            uxPublishingPicture.Image = image;
        }

        /// <summary>
        /// Sets the publish rule page image
        /// Args cannot be null
        /// </summary>
        /// <param name="image">image to use</param>
        internal void SetRulePublishingPageImage(Image image)
        {
            if (uxCreatingRuleProgress.Image != null)
            {
                uxCreatingRuleProgress.Image.Dispose();
                uxCreatingRuleProgress.Image = null;
            }

            uxCreatingRuleProgress.Image = image;
        }

        #endregion


        /// <summary>
        ///  Perform final initialization before being displayed
        /// </summary>
        /// <param name="e">event arg</param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // wire up the provider.
            uxConditionEditorEx.Provider = this;

            //Default this PublishWizard to create starting rule
            uxCreateStartingRule.Checked = true;
            // The box stays checked but is hidden when a starting rule is mandatory, so the user
            // cannot opt out.
            uxCreateStartingRule.Visible = !OptionFlags.HasFlag(PublishingWizardOptions.AlwaysCreateAStartingRule);

            // Schedule rules are allowed for a new workflow, for every schedule type, and for both
            // New rule types.
            if ((WizardType == PublishingWizardType.CreatingNew) || (WizardType == PublishingWizardType.EditSchedule) || (WizardType == PublishingWizardType.PasteSchedule) || (WizardType == PublishingWizardType.NewSchedule) || (WizardType == PublishingWizardType.NewCondition))
            {
                uxScheduleRule.Enabled = true;
            }
            else
            {
                uxScheduleRule.Enabled = false;
            }

            // Condition rules are allowed for a new workflow, for every condition type, and for
            // both New rule types.
            if ((WizardType == PublishingWizardType.CreatingNew) || (WizardType == PublishingWizardType.EditCondition) || (WizardType == PublishingWizardType.PasteCondition) || (WizardType == PublishingWizardType.NewCondition) || (WizardType == PublishingWizardType.NewSchedule))
            {
                uxConditionRule.Enabled = true;
            }
            else
            {
                uxConditionRule.Enabled = false;
            }

            // NewSchedule preselects schedule even though condition is enabled. When condition is
            // disabled, schedule is the only choice.
            if (uxConditionRule.Enabled && (WizardType != PublishingWizardType.NewSchedule))
            {
                uxConditionRule.Checked = true;
            }
            else
            {
                uxScheduleRule.Checked = true;
            }

            // if one is disabled and not the other then we should hide the schedule/condition rules.
            if (uxConditionRule.Enabled ^ uxScheduleRule.Enabled)
            {
                uxScheduleRule.Visible = false;
                uxConditionRule.Visible = false;
                uxRuleTypeLabel.Visible = false;
            }
            else
            {
                uxScheduleRule.Visible = true;
                uxConditionRule.Visible = true;
                uxRuleTypeLabel.Visible = true;
            }
            
            // Defaults apply to the rule-only types. Only CreatingNew edits the workflow name and
            // starts on the workflow properties page.
            bool readOnlyWorkflowName = true;
            bool readOnlyRuleName = false;
            string ruleWizardInfoPageText = Resources.RuleWizardCreateNewRule;
            WizardPage startPage = this.uxRuleWizardStartPage;
            switch (WizardType)
            {
                case PublishingWizardType.CreatingNew:
                    readOnlyWorkflowName = false;
                    startPage = uxWizardStartPage;
                    break;
                case PublishingWizardType.EditCondition:
                case PublishingWizardType.EditSchedule:
                    // An existing rule keeps its name while being edited.
                    readOnlyRuleName = true;
                    ruleWizardInfoPageText = Resources.RuleWizardEditRule;
                    Text = Resources.RuleWizardTitle;
                    break;
                case PublishingWizardType.PasteCondition:
                case PublishingWizardType.PasteSchedule:
                    ruleWizardInfoPageText = Resources.RuleWizardPasteRule;
                    Text = Resources.RuleWizardTitle;
                    break;
                case PublishingWizardType.NewCondition:
                case PublishingWizardType.NewSchedule:
                    Text = Resources.RuleWizardTitle;
                    break;
            }

            this.WizardControl.HelpButtonClicked += HandleHelpButtonClicked;

            uxWorkflowName.ReadOnly = readOnlyWorkflowName;   //Don't allow editting of name when publishing wizard is launched from the toolbar
            uxRuleName.ReadOnly = readOnlyRuleName;
            uxRuleWizardInfoPageCtl.PageText = ruleWizardInfoPageText;  //handled differently when creating new rule publishing wizard is launched from the toolbar
            // Overrides the designer's starting PageIndex, so the first page depends only on
            // WizardType.
            uxPublishingWizard.NextTo(startPage);
        }

        private void HandleHelpButtonClicked(object sender, EventArgs e)
        {
            this.ShowHelp(true);
        }

        /// <summary>
        /// Shows Help for the designer menus and toolbar
        /// <param name="fromButton">Specifies whether help was shown from a button.</param>
        /// </summary>
        public void ShowHelp(bool fromButton)
        {
            // The rule properties page opens the starting rules topic. Every other page uses the
            // default help.
            if (CurrentPageType == PublishingWizardPageType.RuleProperties)
            {
                LfHelpProvider.ShowHelp(this, HelpNavigator.Topic, "Starting Rules", true, fromButton ? HelpEventSource.HyperlinkClick : HelpEventSource.HelpButtonClick, null);
            }
            else
            {
                LfHelpProvider.ShowHelp(this, true, fromButton ? HelpEventSource.HyperlinkClick : HelpEventSource.HelpButtonClick, null);
            }
        }

        #region Events

        /// <summary>
        /// Called when page events have occurred.  This function fires the event for others to listen to
        /// </summary>
        /// <param name="wizardPage">wizard page instance in which events have occurred</param>
        /// <param name="eventType">wizard page event type</param>
        /// <returns>wizard page event args containing true if the page event was actually handled</returns>
        protected virtual PublishingWizardPageEventArgs OnPageEvent(WizardPage wizardPage, WizardNavigationEvent eventType)
        {
            PublishingWizardPageType type = GetPageType(wizardPage);

            PublishingWizardPageEventArgs args = new PublishingWizardPageEventArgs(wizardPage, eventType, type);

            if (PageEvent != null)
            {
                PageEvent(this, args);
            }

            return args;
        }

        private void HandlePageEventShowFromNext(object sender, EventArgs e)
        {
            OnPageEvent(CurrentPage, WizardNavigationEvent.ShowFromNext);

        }

        private void HandlePageEventShowFromBack(object sender, EventArgs e)
        {
            OnPageEvent(CurrentPage, WizardNavigationEvent.ShowFromBack);
        }

        private void HandlePageEventCloseFromNext(object sender, PageEventArgs e)
        {
            PublishingWizardPageEventArgs publishingWizardEventArgs = OnPageEvent(CurrentPage, WizardNavigationEvent.CloseFromNext);
            // Subscribers may change PageType to redirect navigation. If it is left unchanged, the
            // target is the current page's own type, and Unknown maps to a null page.
            e.Page = GetWizardPage(publishingWizardEventArgs.PageType);
            // A subscriber can veto leaving the page by setting Cancel.
            e.Cancel = publishingWizardEventArgs.Cancel;
        }

        private void HandlePageEventCloseFromBack(object sender, PageEventArgs e)
        {
            PublishingWizardPageEventArgs publishingWizardEventArgs = OnPageEvent(CurrentPage, WizardNavigationEvent.CloseFromBack);
            e.Page = GetWizardPage(publishingWizardEventArgs.PageType);
            e.Cancel = publishingWizardEventArgs.Cancel;
        }


        /// <summary>
        /// Tell me what type page this is
        /// </summary>
        /// <param name="wizardPage">the page</param>
        /// <returns>the page type</returns>
        private PublishingWizardPageType GetPageType(WizardPage wizardPage)
        {
            if (wizardPage == this.uxWizardStartPage)
            {
                return PublishingWizardPageType.WorkflowProperties;
            }
            else if (wizardPage == this.uxRuleWizardStartPage)
            {
                return PublishingWizardPageType.RuleProperties;
            }
            else if (wizardPage == this.uxRuleCriteriaPage)
            {
                return PublishingWizardPageType.ConditionProperties;
            }
            else if (wizardPage == this.uxSetScheduleWizardPage)
            {
                return PublishingWizardPageType.ScheduleProperties;
            }
            else if (wizardPage == this.uxPublishingRulePage)
            {
                return PublishingWizardPageType.RulePublish;
            }
            else if (wizardPage == this.uxPublishingPage)
            {
                return PublishingWizardPageType.WorkflowPublish;
            }
            else
            {
                return PublishingWizardPageType.Unknown;
            }
        }

        #endregion

        private void HandleStartingEventTypeChanged(object sender, EventArgs e)
        {
            // Captured before the combo items are cleared below, because clearing them resets
            // SelectedIndex and the getter would then lose a Move or Copy choice.
            ConditionStartingRuleTarget defaultEntry = this.InvokedEntry;
            // The hard cast means the editor's Factory must be a RuleFactory or null.
            RuleFactory creationRuleFactory = (RuleFactory)uxConditionEditorEx.Factory;
            if (creationRuleFactory != null)
            {
                // Exactly one of these flags is true for Change, Deletion, Creation or Signature.
                // None is true for Move, Copy or Annotation.
                creationRuleFactory.IsChangeEvent = this.EventType == ConditionStartingRuleTrigger.Change;
                creationRuleFactory.IsDeletionEvent = this.EventType == ConditionStartingRuleTrigger.Deletion;
                creationRuleFactory.IsCreationEvent = this.EventType == ConditionStartingRuleTrigger.Creation;
                creationRuleFactory.IsSignatureEvent = this.EventType == ConditionStartingRuleTrigger.Signature;
            }
            switch (this.EventType)
            {
                case ConditionStartingRuleTrigger.Creation:
                case ConditionStartingRuleTrigger.Deletion:
                case ConditionStartingRuleTrigger.Change:
                case ConditionStartingRuleTrigger.Annotation:
                case ConditionStartingRuleTrigger.Signature:
                    this.uxUseOtherEntry.Text = string.Format("{0} {1}", Obnevio.Workflow.UI.StartingRuleUtil.UseOtherEntry, Obnevio.Workflow.UI.StartingRuleUtil.EntryFolder);
                    this.uxOtherEntry.Visible = false;
                    if ((defaultEntry != ConditionStartingRuleTarget.Default) && (defaultEntry != ConditionStartingRuleTarget.CurrentEntry))
                    {
                        defaultEntry = ConditionStartingRuleTarget.Default;
                    }
                    break;
                case ConditionStartingRuleTrigger.Move:
                    this.uxUseOtherEntry.Text = Obnevio.Workflow.UI.StartingRuleUtil.UseOtherEntry;
                    this.uxOtherEntry.Items.Clear();
                    this.uxOtherEntry.Items.Add(Obnevio.Workflow.UI.StartingRuleUtil.EntryDestinationFolder);
                    this.uxOtherEntry.Items.Add(Obnevio.Workflow.UI.StartingRuleUtil.EntrySourceFolder);
                    this.uxOtherEntry.Visible = true;
                    // The Move list has no original-entry choice, so that target falls back to
                    // Default.
                    if (defaultEntry == ConditionStartingRuleTarget.OriginalEntry)
                    {
                        defaultEntry = ConditionStartingRuleTarget.Default;
                    }
                    break;
                case ConditionStartingRuleTrigger.Copy:
                    this.uxUseOtherEntry.Text = Obnevio.Workflow.UI.StartingRuleUtil.UseOtherEntry;
                    this.uxOtherEntry.Items.Clear();
                    this.uxOtherEntry.Items.Add(Obnevio.Workflow.UI.StartingRuleUtil.CopiedEntryFolder);
                    this.uxOtherEntry.Items.Add(Obnevio.Workflow.UI.StartingRuleUtil.SourceEntry);
                    this.uxOtherEntry.Items.Add(Obnevio.Workflow.UI.StartingRuleUtil.SourceEntryFolder);
                    this.uxOtherEntry.Visible = true;
                    break;
            }
            // Re-applies the captured target after the item list has been rebuilt. The setter
            // picks the index that matches the new trigger's item order.
            this.InvokedEntry = defaultEntry;
            // Menus are rebuilt so that condition choices follow the new factory flags.
            uxConditionEditorEx.RefreshMenus("StartingEventChanged");
        }

        private void HandleCreateStartingRuleCheckChanged(object sender, EventArgs e)
        {
            if (this.CurrentPageType == PublishingWizardPageType.WorkflowPublish)
            {
                // The publishing page finishes the wizard only when no starting rule is to follow.
                this.CurrentPage.IsFinishPage = !uxCreateStartingRule.Checked;
            }
        }

        #region Editing starting rule name support

        private void OnRuleNameErrorChanged()
        {
            uxToolTip.SetToolTip(uxRuleError, ruleNameError);
            // Null and empty both count as "no error", which hides the icon and re-enables Next.
            uxRuleError.Visible = !String.IsNullOrEmpty(ruleNameError);
            uxPublishingWizard.NextEnabled = String.IsNullOrEmpty(ruleNameError);
        }

        private void HandleRuleErrorClicked(object sender, EventArgs e)
        {
            uxToolTip.Show(ruleNameError, uxRuleError);
        }

        private void HandleRuleNameTextChanged(object sender, EventArgs e)
        {
            if (ValidateRuleName != null)
            {
                ValidateRuleName(this, new StringArgs(uxRuleName.Text));
            }
        }

        #endregion

        private void uxUseOtherEntry_CheckedChanged(object sender, EventArgs e)
        {
            this.uxOtherEntry.Enabled = this.uxUseOtherEntry.Checked;
        }

        private void uxFilterByProfile_SelectedIndexChanged(object sender, EventArgs e)
        {
            ConnectionProfile newProfileFilter = uxFilterByProfile.SelectedItem as ConnectionProfile;

            string profileKey = "ConnectionProfiles";
            ConnectionProfile previousProfileFilter = uxConditionEditorEx.FilterService.HasFilter(profileKey) ?
                   uxConditionEditorEx.FilterService.GetFilterValue(profileKey) as ConnectionProfile : null;
            // Profiles are compared by ProfileName. The filter is reset only when exactly one side
            // is null or the names differ, so re-selecting the same profile leaves the editor
            // alone.
            if (((newProfileFilter == null) ^ (previousProfileFilter == null))
                || ((newProfileFilter != null) && (previousProfileFilter != null) && previousProfileFilter.ProfileName != newProfileFilter.ProfileName))
                uxConditionEditorEx.FilterService.SetFilterValue(profileKey, newProfileFilter);
        }

        /// <summary>
        /// Initialize the condition properties page to diplay the condition editor
        /// with focus in the new row.
        /// </summary>
        public void InitializeConditionPropertiesFocus()
        {
            //Make the condition editor the section showing
            uxConditionEditorEx.SetInitialFocus();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">
        /// True if the this should dispose all managed and unmanaged resources 
        /// contained within it. False to only dispose unamanaged resources.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            // Each picture's image is disposed before the control itself, because the images are
            // assigned at runtime and are not owned by the components container.
            if (uxCreatingScheduleProgress != null)
            {
                if (uxCreatingScheduleProgress.Image != null)
                {
                    uxCreatingScheduleProgress.Image.Dispose();
                    uxCreatingScheduleProgress.Image = null;
                }

                uxCreatingScheduleProgress.Dispose();
            }


            if (uxPublishingPicture != null)
            {
                if (uxPublishingPicture.Image != null)
                {
                    uxPublishingPicture.Image.Dispose();
                    uxPublishingPicture.Image = null;
                }
                uxPublishingPicture.Dispose();
            }

            if (uxCreatingRuleProgress != null)
            {
                if (uxCreatingRuleProgress.Image != null)
                {
                    uxCreatingRuleProgress.Image.Dispose();
                    uxCreatingRuleProgress.Image = null;
                }
                uxCreatingRuleProgress.Dispose();
            }

            if (uxRuleError != null)
            {
                if (uxRuleError.Image != null)
                {
                    uxRuleError.Image.Dispose();
                    uxRuleError.Image = null;
                }
                uxRuleError.Dispose();
            }

            // Removes this form from the help provider's registrations before the base disposal.
            LfHelpProvider.UnregisterControl(this);

            base.Dispose(disposing);
        }
    }
}
