using System;
using Obnevio.RepositoryServer;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.Activities.CreateToken;
using Obnevio.Workflow.Activities.Exceptions;
using Obnevio.Workflow.Activities.RenameEntry;
using Obnevio.Workflow.ComponentModel;
using Xunit;

namespace Obnevio.Workflow.Tests.Runtime
{
    // A try-catch block made in the designer, published through the server's compiler: at runtime a failing step of its try
    // branch runs the catch branch, whose steps read the caught fault's tokens, and the workflow goes on.
    public class ExceptionPublishTests
    {
        public class IsolatedRun : MarshalByRefObject
        {
            /// <summary>The starting entry's path after the run and the token of the step after the block.</summary>
            public string[] CatchARenameThatFails()
            {
                using (DesignedRun run = new DesignedRun(19400))
                {
                    Entry invoice = run.Repository.Create(null, run.Repository.Root, "Invoice 7", EntryKind.Document, false);
                    Guid profile = run.Profile.ProfileId;
                    ExceptionCompositeProxy block = new ExceptionCompositeProxy { DisplayName = "TryCatch" };
                    block.Children[0].DisplayName = "Try";
                    ((ICompositeActivityProxyEx)block.Children[0]).AddChild(new RenameEntryActivityProxy { DisplayName = "Fail", ProfileId = profile, NewName = "Bad*name" });
                    ExceptionCatchProxy caught = (ExceptionCatchProxy)block.Children[1];
                    caught.DisplayName = "Catch";
                    caught.FaultType = typeof(Exception).AssemblyQualifiedName;
                    caught.AddChild(new RenameEntryActivityProxy { DisplayName = "Handle", ProfileId = profile, NewName = "Failed %(Catch_Error Code)" });
                    CreateTokenActivityProxy after = new CreateTokenActivityProxy { DisplayName = "After" };
                    after.CreateToken.Add(new CreateTokenInformation("Done", new[] { "Done" }, false, Guid.NewGuid()));
                    System.Workflow.ComponentModel.Activity root = run.Complete(run.Design(block, after), invoice).WorkflowDefinition;
                    return new[] { run.Repository.PathOf(invoice), WorkflowTokenManager.ForActivity(root).ResolveTokens(root, "%(Done)") };
                }
            }
        }

        // The rename to an invalid name fails with the repository's code (9019); the catch branch names the entry after it.
        [Fact]
        public void CaughtFailureRunsTheCatchBranchWithItsErrorCode()
        {
            Assert.Equal(new[] { "\\Failed 9019", "Done" }, ManagementHost.InServerDomain<IsolatedRun>("Exceptions").CatchARenameThatFails());
        }
    }
}
