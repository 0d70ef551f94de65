namespace Obnevio.Workflow.Runtime
{
    using System.Workflow.ComponentModel;
    using System.Workflow.ComponentModel.Design;
    using System.Workflow.Runtime;
    using System.Workflow.Runtime.Hosting;
    using System.Workflow.Activities;
    using System.Workflow.ComponentModel.Serialization;

    using Obnevio.Workflow.Activities;
    using Obnevio.Workflow.ComponentModel;
    using Obnevio.Workflow;

    /// <summary>
    /// The runtime service that manages workflow tokens.
    /// </summary>
#pragma warning disable 618    
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable")]
    public sealed class TokenService : WorkflowTokenManager
    {
    }
#pragma warning restore 618
}
