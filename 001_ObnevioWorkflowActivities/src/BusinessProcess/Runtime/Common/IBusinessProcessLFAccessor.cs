namespace Obnevio.Workflow.Activities.BusinessProcess.Runtime.Common
{
    /// <summary>Repository-side access of the business process handlers (alongside <see cref="Obnevio.Workflow.Database.IBusinessProcessDBAccessor"/>).</summary>
    internal interface IBusinessProcessLFAccessor
    {
    }
}
