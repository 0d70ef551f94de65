/*
 * Flags choosing kinds of workflow tracking data; each member below All is a single bit, so
 * options combine with bitwise OR.
 */
using System;
using System.Runtime.Serialization;

namespace Obnevio.Workflow.ComponentModel
{
    [DataContract(IsReference = false)]
    [Flags()]
    public enum WorkflowTrackingOptionTypes
    {
        [EnumMember()]
        None = 0,
        [EnumMember()]
        StartingEntries = 1,
        [EnumMember()]
        AllOtherEntries = 2,
        [EnumMember()]
        Tokens = 4,
        [EnumMember()]
        Conditions = 8,
        [EnumMember()]
        ActivityTasks = 16,
        [EnumMember()]
        ActivityMessages = 32,
        [EnumMember()]
        ActivityWarnings = 64,
        [EnumMember()]
        ActivityErrors = 128,
        /// <summary>
        /// CustomData is bit 12 (4096), so 256 through 2048 are unused.
        /// </summary>
        [EnumMember()]
        CustomData = 4096,
        /// <summary>
        /// All is int.MaxValue, with every bit set except the sign bit, so it includes every member
        /// above.
        /// </summary>
        [EnumMember()]
        All = 2147483647
    }
}
