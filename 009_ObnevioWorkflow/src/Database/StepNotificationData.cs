using System;

namespace Obnevio.Workflow.Database
{
    /// <summary>
    /// Contains Step Notification Customer Data
    /// </summary>
    public class StepNotificationData
    {
        /// <summary>
        /// InternalId
        /// </summary>
        public long InternalId { get; set; }
        /// <summary>
        /// WorkflowId
        /// </summary>
        public int WorkflowId { get; set; }
        /// <summary>
        /// ProcessName
        /// </summary>
        public string ProcessName { get; set; }
        /// <summary>
        /// Status
        /// </summary>
        public string Status { get; set; }
        /// <summary>
        /// StepId
        /// </summary>
        public long StepId { get; set; }
        /// <summary>
        /// Step Name
        /// </summary>
        public string StepName { get; set; }
        /// <summary>
        /// StartDate
        /// </summary>
        public DateTime StartDate { get; set; }
        /// <summary>
        /// DueDate
        /// </summary>
        public DateTime? DueDate { get; set; }
        /// <summary>
        /// Instructions
        /// </summary>
        public string Instructions { get; set; }
        /// <summary>
        /// StepReportingId
        /// </summary>
        public string StepReportingId { get; set; }
        /// <summary>
        /// RoleId
        /// </summary>
        public int RoleId { get; set; }
        /// <summary>
        /// RoleName
        /// </summary>
        public string RoleName { get; set; }
        /// <summary>
        /// RoleFlags
        /// </summary>
        public int RoleFlags { get; set; }
        /// <summary>
        /// TrusteeId
        /// </summary>
        public int TrusteeId { get; set; }
        /// <summary>
        /// Account Name
        /// </summary>
        public string AccountName { get; set; }
        /// <summary>
        /// Display Name
        /// </summary>
        public string DisplayName { get; set; }
        /// <summary>
        /// EmailAddress
        /// </summary>
        public string EmailAddress { get; set; }
        /// <summary>
        /// Participant Flags
        /// </summary>
        public int ParticipantFlags { get; set; }
        /// <summary>
        /// Participant Id
        /// </summary>
        public long ParticipantId { get; set; }

        /// <summary>
        /// is At Risk
        /// </summary>
        public bool IsAtRisk { get; set; }

        /// <summary>
        /// Is over due
        /// </summary>
        public bool IsOverDue
        {
            // Compares the current UTC time against DueDate, so DueDate is expected to hold a UTC
            // value; a local DueDate would shift the result by the local offset.
            get
            {
                var due = DueDate;
                // A step with no due date is never overdue.
                if (due.HasValue)
                {
                    DateTime now = DateTime.UtcNow;
                    // Strictly later than the due date; at the exact due instant the step is not
                    // yet overdue.
                    return now > due;
                }
                return false;
            }
        }
    }
}
