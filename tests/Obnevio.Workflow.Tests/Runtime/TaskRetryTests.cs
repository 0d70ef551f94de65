/*
 * Defines a task module that throws for a chosen number of runs and asks for retries, together
 * with the options and activity that make a workflow run it. The test drives it through Server to
 * see how retries end. FlakyModule's counters are static: Workflow resets them for each run, and
 * the test reads them after the run has finished.
 */
using System;
using System.Collections.Generic;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime;
using System.Xml;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Runtime;
using Xunit;

namespace Obnevio.Workflow.Tests.Runtime
{
    public class FlakyModule : ObnevioTaskModuleBase
    {
        /// <summary>
        /// Static because the module instance is made by the task runtime, not the test, so the
        /// test can only reach the counts this way.
        /// </summary>
        public static int Runs, FailedRuns, MaxRetryAttempts;
        public static readonly List<DateTime> RunTimes = new List<DateTime>();

        /// <summary>A workflow of one task that fails its first runs and asks for the retries given.</summary>
        public static SequentialWorkflow Workflow(int failedRuns, int maxRetryAttempts)
        {
            Runs = 0;
            RunTimes.Clear();
            FailedRuns = failedRuns;
            MaxRetryAttempts = maxRetryAttempts;
            SequentialWorkflow workflow = new SequentialWorkflow { Name = "Workflow" };
            workflow.Activities.Add(new FlakyTaskActivity { Name = "Flaky" });
            return workflow;
        }

        protected override void OnExecute(IObnevioTaskOptions options, List<object> results)
        {
            RunTimes.Add(DateTime.UtcNow);
            // Runs is incremented before the comparison. With FailedRuns 2, runs 1 and 2 throw and
            // run 3 adds its result.
            if (++Runs <= FailedRuns)
                throw new TimeoutException("Run " + Runs + " timed out.");
            results.Add("done");
        }

        public override void ModifyTaskRetryOptions(TaskRetryOptions options)
        {
            options.Retry = true;
            options.MaxRetryAttempts = MaxRetryAttempts;
            // The wait between attempts. The first test expects its two waits to span at least
            // 1000 ms.
            options.RetryTime = TimeSpan.FromMilliseconds(500);
        }
    }

    public class FlakyOptions : IObnevioTaskOptions
    {
        public ObnevioTaskProfile Profile => null;
        public string ElementName => "Flaky";
        /// <summary>
        /// Points the task runtime at FlakyModule. The XML methods are empty because these options
        /// carry no values.
        /// </summary>
        public Type GetModule() => typeof(FlakyModule);
        public void WriteXml(XmlWriter writer, IServiceProvider provider) { }
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider) { }
    }

    public class FlakyTaskActivity : ProfileTaskObnevioActivityBase
    {
        protected override IObnevioTaskOptions GetTaskOptions(ActivityExecutionContext context) => new FlakyOptions();
    }

    // A task whose module fails is run again by the task runtime as the module's TaskRetryOptions say, and its
    // result reaches the waiting activity; once the retries are used up the error ends the workflow.
    public class TaskRetryTests
    {
        /// <summary>
        /// Each publish gets a unique workflow name from the clock's ticks, and fresh FlakyModule
        /// state from Workflow.
        /// </summary>
        private static WorkflowEventArgs Run(Server server, int failedRuns, int maxRetryAttempts) =>
            server.Run(server.Publish("Flaky" + DateTime.UtcNow.Ticks, FlakyModule.Workflow(failedRuns, maxRetryAttempts)));

        [Fact]
        public void FailedTaskIsRetriedAsItsRetryOptionsSay()
        {
            TaskDatabaseSubsystem tasks = new TaskDatabaseSubsystem();
            tasks.Create("workflowTasks");
            using (Server server = new Server(tasks))
            {
                Assert.IsType<WorkflowCompletedEventArgs>(Run(server, 2, 2));
                // Two failures and two allowed retries: runs 1 and 2 throw and run 3 succeeds,
                // giving 3 runs.
                Assert.Equal(3, FlakyModule.Runs);
                Assert.True(FlakyModule.RunTimes[2] - FlakyModule.RunTimes[0] >= TimeSpan.FromMilliseconds(1000), "The retries waited the RetryTime.");

                WorkflowTerminatedEventArgs terminated = Assert.IsType<WorkflowTerminatedEventArgs>(Run(server, 5, 1));
                // With one retry, run 1 fails and its single retry, run 2, fails too. The workflow
                // therefore terminates after 2 runs with run 2's message.
                Assert.Equal(2, FlakyModule.Runs);
                Assert.Contains("Run 2 timed out.", terminated.Exception.Message);
            }
        }
    }
}
