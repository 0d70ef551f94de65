using System;
using System.IO;
using Obnevio.Workflow.Runtime;
using Xunit;

namespace Obnevio.Workflow.Tests.WorkflowServer
{
    // The server's console (MiteNix.exe -console) answers commands until exit.
    public class ConsoleModeProcessorTests
    {
        [Fact]
        public void AnswersCommandsUntilExit()
        {
            TextReader input = Console.In;
            TextWriter output = Console.Out;
            var written = new StringWriter();
            try
            {
                Console.SetIn(new StringReader("decode base64 aGVsbG8gd29ybGQ=\nexit\ndecode base64 bm90IHJlYWQ=\n"));
                Console.SetOut(written);
                new ConsoleModeProcessor().ProcessConsoleCommands();
            }
            finally
            {
                Console.SetIn(input);
                Console.SetOut(output);
            }
            Assert.Contains("hello world", written.ToString());
            Assert.DoesNotContain("not read", written.ToString());
        }
    }
}
