using System;

namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// Represents state of an LFBusinessProcess.
    /// </summary>
    [Flags]
    public enum LFBusinessProcessFlags
    {
        /// <summary>
        /// The associated business process is enabled.
        /// </summary>
        None = 0,
        /// <summary>
        /// associated business process is disabled.
        /// </summary>
        IsDisabled = 1,
        /// <summary>
        /// The associated business process is removed.
        /// </summary>
        IsRemoved = 2
    }
}
