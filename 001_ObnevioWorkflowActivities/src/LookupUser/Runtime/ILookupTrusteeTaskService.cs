namespace Obnevio.Workflow.Activities.LookupUser.Runtime
{
    /// <summary>The service the look up user and group activities submit their tasks to.</summary>
    public interface ILookupTrusteeTaskService : ITaskServiceBase
    {
    }
}
