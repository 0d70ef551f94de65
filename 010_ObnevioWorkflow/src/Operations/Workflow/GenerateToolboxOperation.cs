// Stand-in (no file of the first commit holds it, and no client sends it or shows what it answers):
// the toolbox generation of KnownOperation.GenerateToolbox. It makes nothing and answers "not supported here".
using System;
using Obnevio.Workflow.Connection;

namespace Obnevio.Workflow.Operations.Workflow
{
    internal sealed class GenerateToolboxOperation : WcfOperationBase
    {
        protected override KnownOperation Operation
        {
            get { return KnownOperation.GenerateToolbox; }
        }

        public override WcfOperationResult Execute(WcfOperationContext context)
        {
            return new WcfOperationResult() { Error = new NotSupportedException("Generating a toolbox is not supported here.") };
        }
    }
}
