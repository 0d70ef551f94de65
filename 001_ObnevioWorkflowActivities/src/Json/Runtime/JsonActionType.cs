/*
 * JSON task kinds; ReadJson, 0, is the default.
 */
using System;

namespace Obnevio.Workflow.Activities.Json.Runtime
{
    #region Enum for Type of JSON Tasks
    public enum JsonActionType
    {
        ReadJson = 0,
        WriteJson = 1
    }
    #endregion
}
