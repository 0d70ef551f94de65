/*
 * Holds a due date and evaluates true once the current UTC time has passed it.
 */
using Obnevio.Workflow.ComponentModel;
using System;

namespace Obnevio.Workflow.Activities.BusinessProcess
{
    [Serializable]
    internal class ConditionalDueDateToken : ConditionalToken
    {
        private DateTime dueDateUtc;

        /// <summary>
        /// Stores the date as given, without converting it to UTC.
        /// </summary>
        public ConditionalDueDateToken(DateTime dueDate)
        {
            dueDateUtc = dueDate;
        }

        public override bool Evaluate()
        {
            // A due date equal to the current instant still evaluates false.
            return dueDateUtc < DateTime.UtcNow;
        }
    }
}
