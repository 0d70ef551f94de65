namespace Obnevio.Workflow.Activities.BusinessProcess.Runtime.Common
{
    /// <summary>The repository side of a business-process handler, beside its database accessor; no handler calls a member of it.</summary>
    public interface IBusinessProcessLFAccessor
    {
    }
}
