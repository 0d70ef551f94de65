/*
 * Checks both directions of the external processor's command line: built from key and value pairs,
 * then read back by key from the split arguments.
 */
using Obnevio.Workflow.Activities;
using Xunit;

namespace Obnevio.Workflow.Tests
{
    // The runtime (009) builds the external processor's command line; the processor (003) reads it back.
    public class ExternalCommandTests
    {
        [Fact]
        public void CommandLineOfAProcessorRunIsReadBackByKey()
        {
            string line = ExternalCommandBuilder.CreateCommand(
                ExternalCommandKey.Processor, "Zip",
                ExternalCommandKey.OptionFile, "/tmp/o.xml",
                ExternalCommandKey.ErrorFile);
            // The ErrorFile key comes last with no value, so it is left out of the built line, and
            // each kept pair ends with a space.
            Assert.Equal("processor \"Zip\" option \"/tmp/o.xml\" ", line);

            var args = new ExternalCommandBuilder(new[] { "processor", "Zip", "option", "/tmp/o.xml", "error" });
            Assert.Equal("Zip", args.GetArg(ExternalCommandKey.Processor));
            Assert.Equal("/tmp/o.xml", args.GetArg(ExternalCommandKey.OptionFile));
            // A key that is last in the arguments, with no value after it, reads back as null.
            Assert.Null(args.GetArg(ExternalCommandKey.ErrorFile));
        }
    }
}
