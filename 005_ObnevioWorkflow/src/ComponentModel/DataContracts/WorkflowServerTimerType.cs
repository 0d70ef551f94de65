/*
 * Data contract enum of server timer kinds; Unknown is zero, so an unset field reads as Unknown.
 */
using System.Runtime.Serialization;

namespace Obnevio.Workflow.ComponentModel.DataContracts
{
    [DataContract(IsReference = false)]
    public enum WorkflowServerTimerType
    {
        [EnumMember]
        Unknown = 0x0,
        /// <summary>
        /// The values count up instead of being bits, so 1 | 2 gives 3, which is TerminationEmails.
        /// </summary>
        [EnumMember]
        DefaultProcessNotification = 0x1,
        [EnumMember]
        PrimaryDatabaseCleanup = 0x2,
        [EnumMember]
        TerminationEmails = 0x3,
    }
}
