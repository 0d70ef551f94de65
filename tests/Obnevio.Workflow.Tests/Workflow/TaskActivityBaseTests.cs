/*
 * Runs a one-activity sequential workflow in a workflow runtime to check which entry a
 * single-entry task activity resolves. EntryProbe records what GetEntryInformation returns in a
 * static field. Run clears that field, starts the workflow with a StartingEntry parameter, and
 * waits for completion or termination. It returns the terminating exception, or null. Flow leaves
 * the probe's entry unbound, while BoundFlow binds it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Workflow.Activities;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.ComponentModel;
using Xunit;

namespace Obnevio.Workflow.Tests.Workflow
{
    // Which entry a single-entry task activity works on, as a workflow runs it.
    public class TaskActivityBaseTests
    {
        public class EntryProbe : SingleEntryTaskObnevioActivityBase
        {
            /// <summary>
            /// The field is static because the runtime builds its own activity instances. It is
            /// shared by every test in the class, so Run resets it before each workflow.
            /// </summary>
            public static EntryInformation82 Seen;

            protected override IObnevioTaskOptions GetTaskOptions(ActivityExecutionContext context)
            {
                // If GetEntryInformation throws, this assignment never happens and Seen keeps the
                // null that Run set.
                Seen = this.GetEntryInformation(context);
                return null;
            }
        }

        public class Flow : SequenceActivity
        {
            public Flow()
            {
                this.Name = "Flow";
                this.Activities.Add(new EntryProbe { Name = "probe" });
            }

            /// <summary>
            /// The runtime assigns the StartingEntry workflow parameter through this property. The
            /// property stores the value in the attached EntryInformationProperty on the root.
            /// </summary>
            public EntryInformation82 StartingEntry
            {
                get { return (EntryInformation82)this.GetValue(EntryInformation82.EntryInformationProperty); }
                set { this.SetValue(EntryInformation82.EntryInformationProperty, value); }
            }

            public EntryInformation82 Found { get; set; }
        }

        // The probe's entry is bound to the workflow's Found, which nothing sets.
        public class BoundFlow : Flow
        {
            public BoundFlow()
            {
                // ActivityBind names the root by the Name set in Flow's constructor, so the
                // binding depends on that name staying Flow.
                this.Activities[0].SetBinding(EntryInformation82.EntryInformationProperty, new ActivityBind("Flow", "Found"));
            }
        }

        private static Exception Run(Type flow, EntryInformation82 startingEntry)
        {
            EntryProbe.Seen = null;
            Exception error = null;
            using (WorkflowRuntime runtime = new WorkflowRuntime())
            using (ManualResetEvent done = new ManualResetEvent(false))
            {
                runtime.WorkflowCompleted += (s, e) => done.Set();
                // The exception is captured before signalling, so the caller sees it once WaitOne
                // returns.
                runtime.WorkflowTerminated += (s, e) => { error = e.Exception; done.Set(); };
                runtime.StartRuntime();
                // The dictionary key must match the StartingEntry property name. A null value
                // starts the workflow with no entry.
                runtime.CreateWorkflow(flow, new Dictionary<string, object> { { "StartingEntry", startingEntry } }).Start();
                // The thirty-second cap turns a stuck workflow into a failed assertion instead of
                // a hung test.
                Assert.True(done.WaitOne(TimeSpan.FromSeconds(30)));
            }
            return error;
        }

        [Fact]
        public void UnboundEntryIsTheStartingEntry()
        {
            EntryInformation82 start = new EntryInformation82("\\Inbox\\Invoice 7", 7, "Repo", "localhost", Guid.NewGuid());
            Assert.Null(Run(typeof(Flow), start));
            Assert.Same(start, EntryProbe.Seen);
        }

        [Fact]
        public void EntryMissingIsAnErrorWhetherBoundOrNot()
        {
            EntryInformation82 start = new EntryInformation82("\\Inbox\\Invoice 7", 7, "Repo", "localhost", Guid.NewGuid());
            // The bound run fails even though a starting entry is given, because Found is never
            // set. The error message names the activity, probe.
            ObnevioException bound = Assert.IsType<ObnevioException>(Run(typeof(BoundFlow), start));
            Assert.Equal(WFErr.ActivityBoundEntryNotFound, bound.ErrorCode);
            Assert.Contains("probe", bound.Message);
            Assert.Null(EntryProbe.Seen);
            // With no binding and no starting entry, the run fails with NoEntrySpecified instead.
            Assert.Equal(WFErr.NoEntrySpecified, Assert.IsType<ObnevioException>(Run(typeof(Flow), null)).ErrorCode);
        }
    }
}
