/*
 * Lets a JSON task report whether it reads or writes.
 */
using Newtonsoft.Json;

namespace Obnevio.Workflow.Activities.Json.Runtime
{
    #region Interface IJsonTaskOptions
    public interface IJsonTaskOptions
    {
        JsonActionType JsonAction { get; }
    }
    #endregion
}
