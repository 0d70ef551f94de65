using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Workflow.Activities;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime;
using Obnevio.Connection;
using Obnevio.DistributedProcessing.Common;
using Obnevio.DistributedProcessing.Modules.OcrLfEntryModuleInterface;
using Obnevio.Serialization;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.Activities.DistributedProcessing;
using Obnevio.Workflow.Activities.DistributedProcessing.Runtime;
using Obnevio.Workflow.Activities.ScheduleOcr;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.ComponentModel.Objects;
using Obnevio.Workflow.Runtime;
using Xunit;
using EntryKind = Obnevio.RepositoryServer.EntryKind;
using RepoServer = Obnevio.RepositoryServer.Server;

namespace Obnevio.Workflow.Tests.ScheduleOcr
{
    // The Schedule OCR step: its starting entry handed as an OCR job to the workflow's distributed-processing
    // server (the stand-in's job endpoint on this machine), the job's number and success kept in its tokens.
    public class ScheduleOcrTests
    {
        private static readonly Guid ProfileId = Guid.NewGuid();
        private static readonly string ProfileName = "Ocr" + DateTime.UtcNow.Ticks;
        private static readonly string ServerName = "Dps" + DateTime.UtcNow.Ticks;

        public class Ocr : SequenceActivity
        {
            public Ocr()
            {
                this.Name = "Ocr";
                this.SetValue(WorkflowConnectionProfileCollection.ProfileCollectionProperty, new WorkflowConnectionProfileCollection { new WorkflowConnectionProfile { Name = ProfileName, ProfileId = ProfileId } });
                DistributedProcessingServerReferenceCollection servers = new DistributedProcessingServerReferenceCollection();
                servers.Add(new DistributedProcessingServerReference { InternalId = "dps", Name = ServerName });
                this.SetValue(DistributedProcessingServerReferenceCollection.DistributedProcessingServerReferenceCollectionProperty, servers);
                ScheduleOcrProxyOptions options = new ScheduleOcrProxyOptions();
                options.OcrSettingOptions.Language = "German";
                options.AdditionalOptions = new AdditionalOcrOptions { Despeckle = true, SpeckleSizeInPixels = "25", Rotate = true, RotationAmountInDegrees = "ninety" };
                DpsMultiEntryActivityOptions targets = new DpsMultiEntryActivityOptions();
                targets.Targets.Add(new MultipleEntryTarget { TargetType = MultipleEntryTargetType.StartingEntry });
                this.Activities.Add(new ScheduleOcrTaskActivity
                {
                    Name = "OCR",
                    ProfileId = ProfileId,
                    Options = options,
                    DpsServerOptions = new DpsServerOptions { UseDefault = false, InternalID = "dps" },
                    DpsMultiEntryOptions = targets,
                });
                this.Activities.Add(new Probe { Name = "Probe" });
            }

            public EntryInformation82 StartingEntry
            {
                get { return (EntryInformation82)this.GetValue(EntryInformation82.EntryInformationProperty); }
                set { this.SetValue(EntryInformation82.EntryInformationProperty, value); }
            }
        }

        // Keeps the step's tokens as the workflow has them after it.
        public class Probe : Activity
        {
            public static string Seen;

            protected override ActivityExecutionStatus Execute(ActivityExecutionContext context)
            {
                Seen = ActivityUtils.GetTokenService(context).ResolveTokens(this, "%(OCR_OCR job number)|%(OCR_Successfully scheduled OCR job)");
                return ActivityExecutionStatus.Closed;
            }
        }

        private static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        // Runs the workflow for a new entry against a job server that can queue the given number of jobs.
        private static JobServer Schedule(int capacity, out int entryId)
        {
            RepoServer repositories = RepoServer.Open("localhost");
            var repository = repositories.Repositories.FirstOrDefault(r => r.Name == ProfileName) ?? repositories.CreateRepository(ProfileName, "admin", "secret");
            entryId = repository.Create(null, repository.Root, "Scan " + capacity, EntryKind.Document, false).Id;
            ConnectionProfile profile = new ConnectionProfile(ProfileName, "localhost", repository.Name, "admin", "secret");
            int port = FreePort();
            JobServer jobs = new JobServer("localhost", port, capacity, OcrJobArgs.ModuleName);
            DistributedProcessingServerProperties dps = new DistributedProcessingServerProperties { Name = ServerName, Host = "localhost", Port = port };

            TaskDatabaseSubsystem tasks = new TaskDatabaseSubsystem();
            tasks.Create("workflowTasks");
            using (Runtime.Server server = new Runtime.Server(tasks, new DistributedProcessingSystem()))
            using (WorkflowRuntime runtime = new WorkflowRuntime())
            using (ManualResetEvent done = new ManualResetEvent(false))
            {
                ServerApplication.GetOptions().SetExternalObject(new ExternalObjectData { Name = ProfileName, Type = WorkflowExternalObjectType.ConnectionProfile, Value = profile.ToXML() });
                ServerApplication.GetOptions().SetExternalObject(new ExternalObjectData { Name = ServerName, Type = WorkflowExternalObjectType.DistributedProcessingServer, Value = dps.SaveXml() });
                server.NotifyRuntimeStarted(runtime);
                Exception error = null;
                runtime.WorkflowCompleted += (s, e) => done.Set();
                runtime.WorkflowTerminated += (s, e) => { error = e.Exception; done.Set(); };
                runtime.StartRuntime();
                EntryInformation82 start = new EntryInformation82("\\Scan " + capacity, entryId, repository.Name, "localhost", Guid.NewGuid());
                runtime.CreateWorkflow(typeof(Ocr), new Dictionary<string, object> { { "StartingEntry", start } }).Start();
                Assert.True(done.WaitOne(TimeSpan.FromSeconds(30)));
                Assert.Null(error);
            }
            return jobs;
        }

        [Fact]
        public void SchedulesTheStartingEntryAsAnOcrJob()
        {
            int entryId;
            using (JobServer jobs = Schedule(1, out entryId))
            {
                Assert.Equal("1|True", Probe.Seen);
                OcrJobArgs job = Assert.Single(jobs.Jobs).GetArguments<OcrJobArgs>();
                Assert.Equal(new List<int> { entryId }, job.EntryIds);
                Assert.Equal("German", job.OcrEngineOptions.Language);
                // Cleanup goes on: the speckle size is capped at 10, a rotation that is no number is dropped.
                Assert.True(job.OcrEngineOptions.PerformImageCleanup);
                Assert.Equal(10, job.OcrEngineOptions.ImageCleanupOptions.SpeckleSizeInPixels);
                Assert.False(job.OcrEngineOptions.ImageCleanupOptions.Rotate);
                Assert.False(string.IsNullOrEmpty(job.LfsConnectionArgs.DelegatedAccessTokenUserName));
            }
        }

        // A busy server refuses the job: the step does not stop the workflow, its tokens say no job was scheduled.
        [Fact]
        public void ABusyServerLeavesTheJobUnscheduled()
        {
            int entryId;
            using (JobServer jobs = Schedule(0, out entryId))
            {
                Assert.Empty(jobs.Jobs);
                Assert.Equal("0|False", Probe.Seen);
            }
        }
    }
}
