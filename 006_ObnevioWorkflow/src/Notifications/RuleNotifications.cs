using System.Collections.Generic;
using Obnevio.Workflow.Objects;

namespace Obnevio.Workflow.Notifications
{
    /// <summary>A starting rule was created on the server (none when the wizard was closed without creating one).</summary>
    public class RulesCreatedNotification : DesignerNotification
    {
        public RulesCreatedNotification(StartingRule rule)
        {
            this.StartingRules = rule == null ? new StartingRule[0] : new[] { rule };
        }

        public override DesignerNotificationType Type
        {
            get { return DesignerNotificationType.RulesCreated; }
        }

        public IEnumerable<StartingRule> StartingRules { get; private set; }
    }

    /// <summary>Starting rules were deleted from the server.</summary>
    public class RulesDeletedNotification : DesignerNotification
    {
        public RulesDeletedNotification(IEnumerable<StartingRule> rules)
        {
            this.StartingRules = rules;
        }

        public override DesignerNotificationType Type
        {
            get { return DesignerNotificationType.RulesDeleted; }
        }

        public IEnumerable<StartingRule> StartingRules { get; private set; }
    }
}
