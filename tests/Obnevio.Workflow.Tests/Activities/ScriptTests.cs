using System;
using System.CodeDom.Compiler;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Workflow.Runtime;
using Microsoft.CSharp;
using Obnevio.Workflow.Activities;
using Obnevio.Project.Script;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.Activities.Scripting;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.Compiler;
using Obnevio.Workflow.Database;
using Obnevio.Workflow.Runtime;
using Obnevio.Workflow.Runtime.Scripting;
using Xunit;

namespace Obnevio.Workflow.Tests.Activities
{
    // The token probe as a top-level type, which the published workflow's markup can name.
    public class ScriptTokenProbe : WorkflowActivityTests.TokenProbe
    {
    }

    // 001's script step through the task runtime: the workflow version's compiled script assembly runs in a script
    // domain, and the token the script sets is read by the next step.
    public class ScriptTests
    {
        [Fact]
        public void ScriptSetsATokenTheNextStepReads()
        {
            string source = "namespace WorkflowActivity.Scripting.Script1 { public class Script1 : WorkflowActivity.Scripting.ScriptClass90 { "
                + "protected override void Execute() { SetToken(\"Said\", \"hello \" + ActivityName); } } }";
            CompilerParameters parameters = new CompilerParameters(new[] { "System.dll", typeof(ScriptTaskActivity).Assembly.Location }) { OutputAssembly = Path.GetTempFileName() + ".dll" };
            CompilerResults compiled = new CSharpCodeProvider().CompileAssemblyFromSource(parameters, source);
            Assert.Empty(compiled.Errors);

            TaskDatabaseSubsystem tasks = new TaskDatabaseSubsystem();
            tasks.Create("workflowTasks");
            using (Runtime.Server server = new Runtime.Server(tasks, new ScriptingServicesSystem()))
            {
                SequentialWorkflow workflow = new SequentialWorkflow { Name = "Workflow" };
                workflow.Activities.Add(new ScriptTaskActivity { Name = "Script1", Options = new ScriptActivityOptions() });
                workflow.Activities.Add(new ScriptTokenProbe { Name = "Probe", Text = "%(Script1_Said)" });
                int workflowId = server.Publish("Script" + DateTime.UtcNow.Ticks, workflow);
                StoreScriptAssembly(workflowId, parameters.OutputAssembly);
                WorkflowActivityTests.TokenProbe.Seen = null;
                Assert.IsType<WorkflowCompletedEventArgs>(server.Run(workflowId));
            }
            Assert.Equal("hello Script1", WorkflowActivityTests.TokenProbe.Seen);
        }

        // A script step made in the designer: the server's workflow compiler builds its script (as on publishing), and
        // the published workflow runs it.
        [Fact]
        public void ADesignedScriptStepBuiltByTheServerSetsItsToken()
        {
            var designed = new LfSequentialWorkflowProxy { DisplayName = "Greeting" };
            var canvas = new SequentialWorkflowCanvas(designed);
            var step = new ScriptingActivityProxy { DisplayName = "Greet" };
            designed.AddChild(step);
            IScriptDocument script = step.CurrentScriptFolder.Documents.Single();
            script.Code = script.Code.Insert(script.Code.IndexOf('{', script.Code.IndexOf("void Execute()")) + 1, "SetActivityTokenValue(\"Said\", \"hello\");");
            string wfx = Path.GetTempFileName();
            WorkflowSerializer.Instance.SaveWorkflow(canvas, wfx, true);
            CompileResult compiled = WorkflowCompiler.Compile(new CompilerCommandLine { WfxFile = wfx, Version = "1.0.0.0", WorkflowId = "1" });
            File.Delete(wfx);
            Assert.Empty(compiled.Exceptions);

            TaskDatabaseSubsystem tasks = new TaskDatabaseSubsystem();
            tasks.Create("workflowTasks");
            using (Runtime.Server server = new Runtime.Server(tasks, new ScriptingServicesSystem()))
            {
                int workflowId = server.Publish("Greeting" + DateTime.UtcNow.Ticks, new ProxyPublisher().Publish(designed));
                StoreScriptAssembly(workflowId, compiled.CSharpScriptAssembly);
                System.Workflow.ComponentModel.Activity root = Assert.IsType<WorkflowCompletedEventArgs>(server.Run(workflowId)).WorkflowDefinition;
                Assert.Equal("hello", WorkflowTokenManager.ForActivity(root).ResolveTokens(root, "%(Greet_Said)"));
            }
            compiled.Cleanup();
        }

        // What the server does with a compiled script assembly on publishing: version 1 of the workflow runs it.
        private static void StoreScriptAssembly(int workflowId, string assembly)
        {
            using (DbHelper helper = new DbHelper())
            using (DbConnection connection = helper.CreateSqlConnection())
            {
                DbCommand store = connection.CreateCommand();
                CommandBuilder.PublishedWorkflows.BuildUpdateCSharpScriptAssembly(store);
                CommandBuilder.AddParameterValue(store, "assembly", File.ReadAllBytes(assembly));
                CommandBuilder.AddParameterValue(store, "workflow_id", workflowId);
                CommandBuilder.AddParameterValue(store, "version", 1);
                CommandExecutor.ExecuteNonQuery(store, true);
            }
            // The tests' server data outlives the databases they run on: a script cached there for this workflow id (another
            // database's workflow) goes, so that the run exports the one stored here.
            File.Delete(new ScriptingServicesSystem().GetWorkflowInstanceScriptAssembly(workflowId, Guid.Empty, Obnevio.ComponentModel.ScriptLanguage.CSharp, 1).Location.FullName);
        }
    }
}
