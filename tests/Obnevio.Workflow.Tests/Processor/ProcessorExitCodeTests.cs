using System.Diagnostics;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.Activities.PDF.Runtime;
using Obnevio.Workflow.Runtime.Systems.Tasks;
using Xunit;

namespace Obnevio.Workflow.Tests.Processor
{
    // The runtime's reading of the external processor's exit code (009's CallExternalProcessTaskExecutor,
    // here through 002's PDF executor): -2 asks for a retry, -1 is a final failure, whatever width the
    // platform gives the code (Linux keeps its low byte).
    public class ProcessorExitCodeTests
    {
        class Executor : PDFFormFieldTaskExecutor
        {
            public bool RetriesAfter(int exitStatus)
            {
                using (System.Diagnostics.Process process = System.Diagnostics.Process.Start(new ProcessStartInfo("sh", "-c \"exit " + exitStatus + "\"") { UseShellExecute = false }))
                {
                    process.WaitForExit();
                    var result = new TaskResult();
                    ProcessResult(process, result, new FileContext());
                    return result.Retry;
                }
            }
        }

        [Fact]
        public void MinusTwoAsksForARetryAndMinusOneDoesNot()
        {
            var executor = new Executor();
            Assert.True(executor.RetriesAfter(254));
            Assert.False(executor.RetriesAfter(255));
        }
    }
}
