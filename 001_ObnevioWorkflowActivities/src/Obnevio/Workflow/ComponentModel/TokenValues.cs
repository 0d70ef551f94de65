using System.Collections.ObjectModel;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>A token whose value an activity sets (rather than creates).</summary>
    public interface ISetTokenValueInfo
    {
    }

    /// <summary>An activity that sets the values of existing tokens.</summary>
    public interface ICanSetTokenValues
    {
        ReadOnlyCollection<ISetTokenValueInfo> GetTokensBeingSet();
    }
}
