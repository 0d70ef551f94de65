// Stand-in (no file of the first commit holds it): the remote shell command of the admin
// console (KnownOperation.ExecuteShellCommand). It runs no command and answers "not supported here".
using System;
using Obnevio.Workflow.Connection;

namespace Obnevio.Workflow.Operations
{
    internal sealed class ShellOperation : WcfOperationBase
    {
        protected override KnownOperation Operation
        {
            get { return KnownOperation.ExecuteShellCommand; }
        }

        public override WcfOperationResult Execute(WcfOperationContext context)
        {
            return new WcfOperationResult() { Error = new NotSupportedException("Shell commands are not supported here.") };
        }
    }
}
