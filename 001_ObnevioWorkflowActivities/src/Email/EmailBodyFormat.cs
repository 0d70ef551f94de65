/*
 * Email body formats; Unknown, 0, is what an unset field holds.
 */
using System;

namespace Obnevio.Workflow.Activities.Email
{
    #region EmailBodyFormat Enum
    public enum EmailBodyFormat
    {
        Unknown = 0,
        Text = 1,
        Rtf = 2,
        Html = 3
    }
    #endregion
}
