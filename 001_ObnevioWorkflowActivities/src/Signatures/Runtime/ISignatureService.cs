namespace Obnevio.Workflow.Activities.Signatures.Runtime
{
    /// <summary>The service the signature activities submit their tasks to.</summary>
    public interface ISignatureService : ITaskServiceBase
    {
    }
}
