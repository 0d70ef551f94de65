using System.Collections.Generic;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.UI
{
    /// <summary>The state the user gave an activity's shape (expanded or collapsed), kept apart from the shape.</summary>
    public class ActivityUIStateInfo
    {
        public bool IsExpanded { get; set; }
    }

    /// <summary>Why shapes are given saved states.</summary>
    public enum SetStateInfoReason
    {
        /// <summary>Another view of the same activities takes over their states.</summary>
        ActivitiesReplaced,
    }

    public static class WorkflowUIUtil
    {
        /// <summary>The state of each shape under root (root included), by activity.</summary>
        public static IDictionary<IActivityProxyEx, ActivityUIStateInfo> GetStateInfo(IActivityUI root)
        {
            Dictionary<IActivityProxyEx, ActivityUIStateInfo> states = new Dictionary<IActivityProxyEx, ActivityUIStateInfo>();
            foreach (ActivityUI ui in GetShapes(root))
                states[ui.Activity] = new ActivityUIStateInfo { IsExpanded = ui.IsExpanded };
            return states;
        }

        /// <summary>Gives each shape under root (root included) the state saved for its activity.</summary>
        public static void SetStateInfo(IActivityUI root, IDictionary<IActivityProxyEx, ActivityUIStateInfo> states, SetStateInfoReason reason)
        {
            ActivityUIStateInfo state;
            foreach (ActivityUI ui in GetShapes(root))
                if (states.TryGetValue(ui.Activity, out state))
                    ui.IsExpanded = state.IsExpanded;
        }

        private static IEnumerable<ActivityUI> GetShapes(IActivityUI ui)
        {
            yield return (ActivityUI)ui;
            ICompositeActivityUI composite = ui as ICompositeActivityUI;
            if (composite != null)
                foreach (IActivityUI child in composite.Children)
                    foreach (ActivityUI shape in GetShapes(child))
                        yield return shape;
        }
    }
}
