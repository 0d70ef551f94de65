using System.Collections.Generic;

namespace Obnevio.Workflow.Actions
{
    /// <summary>Jobs run one after the other as one job; each one's notification goes out as it ends.</summary>
    public class DesignerActionList : DesignerAction
    {
        private readonly List<DesignerAction> actions;

        public DesignerActionList(IEnumerable<DesignerAction> actions)
        {
            this.actions = new List<DesignerAction>(actions);
        }

        protected override DesignerNotification Execute()
        {
            foreach (DesignerAction action in this.actions)
                action.Invoke();
            return DesignerNotification.Empty;
        }
    }
}
