using System.Xml;
using Obnevio.Workflow.ComponentModel.Compiler;

namespace Obnevio.Workflow.Compiler
{
    /// <summary>
    /// Compiles one designer source into a workflow assembly and writes the compile result to the
    /// file the command line names; the server reads it from there.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            CompilerCommandLine commandLine = CompilerCommandLine.Parse(args);
            CompileResult result = WorkflowCompiler.Compile(commandLine);
            using (XmlWriter writer = XmlWriter.Create(commandLine.OutputFile, new XmlWriterSettings { Indent = true }))
            {
                result.Save(writer);
            }
            return result.Success ? 0 : 1;
        }
    }
}
