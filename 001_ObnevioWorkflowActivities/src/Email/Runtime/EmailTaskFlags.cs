/*
 * Bit flags for an email task; DontSend | BodyIsHtml, for example, is 0xC.
 */
using System;

namespace Obnevio.Workflow.Activities.Email.Runtime
{
    #region EmailTaskFlags Enum
    [Flags]
    public enum EmailTaskFlags
    {
        None = 0x0,
        Reference = 0x1,
        DebugMode = 0x2,
        DontSend = 0x4,
        BodyIsHtml = 0x8
    }
    #endregion
}
