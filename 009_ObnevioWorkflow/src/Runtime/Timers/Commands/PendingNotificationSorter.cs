/*
 * Orders pending step notifications: overdue before not overdue, then at-risk before not at-risk,
 * then by due date with undated items last. Remaining ties are broken by step name plus reporting
 * id, then process name, then role name. Each comparison step falls through to the next only when
 * its own key ties.
 */
using System;
using System.Collections.Generic;
using Obnevio.Workflow.Database;

namespace Obnevio.Workflow.Runtime.Timers.Commands
{
    internal class PendingNotificationSorter : IComparer<StepNotificationData>
    {
        #region IComparer<StepNotificationData> Members

        public int Compare(StepNotificationData x, StepNotificationData y)
        {
            if (x.IsOverDue == y.IsOverDue)
            {
                return CompareByAtRisk(x, y);
            }
            else if (x.IsOverDue && !y.IsOverDue)
            {
                return -1;
            }
            else
            {
                return 1;
            }
        }

       
        private int CompareByAtRisk(StepNotificationData x, StepNotificationData y)
        {
            if (x.IsAtRisk == y.IsAtRisk)
            {
                return CompareByDueDate(x, y);
            }
            else if (x.IsAtRisk && !y.IsAtRisk)
            {
                return -1;
            }
            else
            {
                return 1;
            }
        }

        private int CompareByDueDate(StepNotificationData x, StepNotificationData y)
        {
            // Two null due dates compare equal and fall through to the name comparison. A dated
            // item precedes an undated one, so with x dated and y undated the result is -1.
            if (x.DueDate == y.DueDate)
            {
                return CompareByStepProcessAndRole(x, y);
            }
            else if (x.DueDate != null && y.DueDate != null)
            {
                return x.DueDate.Value.CompareTo(y.DueDate.Value);
            }
            else if (x.DueDate.HasValue)
            {
                return -1;
            }
            else
            {
                return 1;
            }
        }

        private int CompareByStepProcessAndRole(StepNotificationData x, StepNotificationData y)
        {
            // Name and reporting id are concatenated before comparing, so they are not compared
            // separately. string.Compare here is culture-sensitive and orders null before any
            // string.
            string xStep = x.StepName + x.StepReportingId;
            string yStep = y.StepName + y.StepReportingId;

            int compare = string.Compare(xStep, yStep);
            if (compare == 0)
            {
                compare = string.Compare(x.ProcessName, y.ProcessName);
                if (compare == 0)
                {
                    compare = string.Compare(x.RoleName, y.RoleName);
                }
            }
            return compare;    
        }

        #endregion
    }
}
