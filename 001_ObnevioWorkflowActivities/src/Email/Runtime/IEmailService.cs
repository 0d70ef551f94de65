namespace Obnevio.Workflow.Activities.Email.Runtime
{
    /// <summary>The service the Email activities submit their tasks to.</summary>
    public interface IEmailService : ITaskServiceBase
    {
    }
}
