/*
 * Keeps the open steps as a tree. AddStep nests a new step under the step whose id matches the
 * given parent id, or puts it at the top level when nothing matches, and RemoveStep takes a step
 * out wherever it sits. Both operations are depth-first recursive walks over the Children lists,
 * starting from this collection's Items.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts.BusinessProcesses;

namespace Obnevio.Workflow.ComponentModel.BusinessProcess
{
    /// <summary>
    /// The business process steps still open in a workflow, kept on its root activity: a step
    /// opened inside another step stands among that step's children.
    /// </summary>
    [Serializable]
    public class ActiveStepCollection : Collection<ActiveStepInformation>
    {
        /// <summary>
        /// The attached property under which the collection is stored on an activity; this class is
        /// both the value type and the owner.
        /// </summary>
        public static readonly DependencyProperty ActiveStepsProperty = DependencyProperty.RegisterAttached("ActiveSteps", typeof(ActiveStepCollection), typeof(ActiveStepCollection));

        public void AddStep(long stepId, long parentStepId, DateTime startTime, string reportingId)
        {
            ActiveStepInformation step = new ActiveStepInformation() { StepId = stepId, StartTime = startTime, ReportingId = reportingId };
            // A parent id that is found nowhere in the tree makes the new step a top-level item.
            ActiveStepInformation parent = Find(Items, parentStepId);
            if (parent != null)
                parent.Children.Add(step);
            else
                Add(step);
        }

        public bool RemoveStep(long stepId)
        {
            return Remove(Items, stepId);
        }

        private static ActiveStepInformation Find(IList<ActiveStepInformation> steps, long stepId)
        {
            foreach (ActiveStepInformation step in steps)
            {
                // A step is checked before its children, so when ids repeat, the first match in
                // depth-first order wins.
                ActiveStepInformation found = step.StepId == stepId ? step : Find(step.Children, stepId);
                if (found != null)
                    return found;
            }
            return null;
        }

        private static bool Remove(IList<ActiveStepInformation> steps, long stepId)
        {
            for (int i = 0; i < steps.Count; i++)
            {
                if (steps[i].StepId == stepId)
                {
                    // Removing a step drops its whole subtree with it, and only the first match is
                    // removed.
                    steps.RemoveAt(i);
                    return true;
                }
                if (Remove(steps[i].Children, stepId))
                    return true;
            }
            return false;
        }
    }
}
