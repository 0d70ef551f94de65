/*
 * Combinable bit options for a server timer, exposed as a data contract enum; for example, Enabled
 * | SkipHolidays equals 3.
 */
using System;
using System.Runtime.Serialization;

namespace Obnevio.Workflow.ComponentModel.DataContracts
{
    [DataContract(IsReference = false)]
    [Flags]
    public enum WorkflowServerTimerFlags
    {
        [EnumMember]
        None = 0x0000,
        [EnumMember]
        Enabled = 0x0001,
        [EnumMember]
        SkipHolidays = 0x0002,
        [EnumMember]
        LegacyMixedModeOn = 0x0004,
    }
}
