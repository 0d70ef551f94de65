/*
 * Test that builds a workflow proxy with one rename activity, has SequentialWorkflowCanvas.Publish
 * write it as C# to a temporary file, and compiles that file with CSharpCodeProvider. The compiled
 * assembly must contain exactly one type, and that type, once instantiated, must hold a
 * RenameEntryTaskActivity with the proxy's safe name and new-name option.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Workflow.ComponentModel;
using Microsoft.CSharp;
using Obnevio.Workflow.Activities.RenameEntry;
using Obnevio.Workflow.ComponentModel;
using Xunit;

namespace Obnevio.Workflow.Tests.Designer
{
    // The designer's export to C# (Workflow > Export): the class written builds the activities the workflow publishes into.
    public class ExportCodeTests
    {
        [Fact]
        public void TheExportedClassBuildsThePublishedActivities()
        {
            var root = new SequentialWorkflowActivityProxy { DisplayName = "Rename invoices" };
            var rename = new RenameEntryActivityProxy { DisplayName = "Rename", NewName = "Invoice %(Number)" };
            root.AddChild(rename);
            string file = Path.GetTempFileName();
            try
            {
                new SequentialWorkflowCanvas(root).Publish(file);
                // References are the assemblies that hold the task, Activity, SequenceActivity and
                // Uri, found through their Location.
                var references = new[] { typeof(RenameEntryTaskActivity), typeof(Activity), typeof(System.Workflow.Activities.SequenceActivity), typeof(Uri) }.Select(t => t.Assembly.Location).ToArray();
                CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromFile(new CompilerParameters(references), file);
                // Only errors are listed, so warnings do not fail the test and the failure message
                // shows each error's text.
                Assert.Empty(results.Errors.Cast<CompilerError>().Where(e => !e.IsWarning).Select(e => e.ToString()));

                // Single fails unless the export compiled to exactly one type, and Activator needs
                // a public parameterless constructor on it.
                var workflow = (CompositeActivity)Activator.CreateInstance(results.CompiledAssembly.GetTypes().Single());
                var task = Assert.IsType<RenameEntryTaskActivity>(workflow.Activities.Single());
                // The task is named with the proxy's SafeName, not its display name.
                Assert.Equal(rename.SafeName, task.Name);
                Assert.Equal("Invoice %(Number)", task.Options.NewName);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
