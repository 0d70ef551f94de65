/*
 * Opens the publishing wizard for a published workflow to create a starting rule, either a
 * schedule or a condition, and returns a RulesCreatedNotification carrying the wizard's
 * StartingRule; any exception is turned into an error notification instead.
 */
using System;
using System.Windows.Forms;

using Obnevio.Workflow;
using Obnevio.Workflow.Objects;
using Obnevio.Workflow.Designer.UI;
using Obnevio.Workflow.Designer.UI.Publishing;

namespace Obnevio.Workflow.Designer
{
    public class AddStartingRuleAction : DesignerAction
    {
        private PublishedWorkflow workflow;
        private bool createSchedule;

        public AddStartingRuleAction(PublishedWorkflow workflow)
            : this(workflow, false)
        {
        }

        public AddStartingRuleAction(PublishedWorkflow workflow, bool createSchedule)
        {
            this.workflow = workflow;
            this.createSchedule = createSchedule;
        }

        protected override DesignerNotification Execute()
        {
            try
            {
                // The one-argument constructor passes false, so it opens the NewCondition wizard.
                var type = createSchedule ? PublishingWizardType.NewSchedule : PublishingWizardType.NewCondition;
                using (var driver = new PublishingWizardDriver(workflow, type))
                {
                    driver.ShowWizard(DUIManager.Instance.Form);
                    // The notification is built after ShowWizard returns, whatever the user did in
                    // the wizard, and before the driver is disposed.
                    return new Notifications.RulesCreatedNotification(driver.StartingRule);
                }
            }
            catch (Exception e)
            {
                return DesignerNotification.ReportError(e);
            }
        }
    }
}
