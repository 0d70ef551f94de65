using System;
using Obnevio.Workflow;

namespace Obnevio.Workflow.Activities.Condition
{
    #region Enum LoopCheckType
    /// <summary>
    /// Condition for running loop again.
    /// </summary>
    [Serializable]
    public enum LoopCheckType 
    {
        /// <summary>
        /// Checks condition statement before running the activity.
        /// </summary>
        [SRDisplayName("LoopCheckType_Before")]
        CheckBefore,

        /// <summary>
        /// Checks condition statement after running the activity.
        /// </summary>
        [SRDisplayName("LoopCheckType_After")]
        CheckAfter,

        Before = CheckBefore,
        Prior = CheckBefore,
        Subsequent = CheckAfter
    }
    #endregion
}
