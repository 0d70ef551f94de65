using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime;
using Obnevio.Connection;
using Obnevio.DistributedProcessing.Common;
using Obnevio.DistributedProcessing.Modules.OcrLfEntryModuleInterface;
using Obnevio.Serialization;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.Activities.DistributedProcessing;
using Obnevio.Workflow.Activities.ScheduleOcr;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.ComponentModel.Compiler;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.ComponentModel.Objects;
using Obnevio.Workflow.Runtime;
using Xunit;
using EntryKind = Obnevio.RepositoryServer.EntryKind;
using RepoServer = Obnevio.RepositoryServer.Server;

namespace Obnevio.Workflow.Tests.ScheduleOcr
{
    // A Schedule OCR step made in the designer and published: run for an entry, it hands the entry as an OCR job to
    // the workflow's distributed-processing server (the stand-in's job endpoint on this machine) and keeps the job's
    // number and success in its tokens.
    public class ScheduleOcrTests
    {
        private static readonly Guid ProfileId = Guid.NewGuid();
        private static readonly string ProfileName = "Ocr" + DateTime.UtcNow.Ticks;
        private static readonly string ServerName = "Dps" + DateTime.UtcNow.Ticks;

        private static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        // Runs the designed workflow for a new entry against a job server that can queue the given number of jobs;
        // gives the step's tokens (job number|success).
        private static string Schedule(JobServer jobs, int port, out int entryId)
        {
            RepoServer repositories = RepoServer.Open("localhost");
            var repository = repositories.Repositories.FirstOrDefault(r => r.Name == ProfileName) ?? repositories.CreateRepository(ProfileName, "admin", "secret");
            entryId = repository.Create(null, repository.Root, "Scan " + port, EntryKind.Document, false).Id;

            ScheduleOcrActivityProxy ocr = new ScheduleOcrActivityProxy { DisplayName = "OCR", ProfileId = ProfileId, DpsServerOptions = new DpsServerOptions { UseDefault = false, InternalID = "dps" } };
            ocr.OcrSettingOptions.Language = "German";
            ocr.AdditionalOcrOptions = new AdditionalOcrOptions { Despeckle = true, SpeckleSizeInPixels = "25", Rotate = true, RotationAmountInDegrees = "ninety" };
            // A target without a binding stands for the starting entry.
            ocr.TargetDocumentOptions.Targets.Add(null);
            SequentialWorkflowActivityProxy designed = new SequentialWorkflowActivityProxy { DisplayName = "Ocr" };
            designed.AddChild(ocr);
            Activity workflow = new ProxyPublisher().Publish(designed);
            workflow.SetValue(WorkflowConnectionProfileCollection.ProfileCollectionProperty, new WorkflowConnectionProfileCollection { new WorkflowConnectionProfile { Name = ProfileName, ProfileId = ProfileId } });
            DistributedProcessingServerReferenceCollection servers = new DistributedProcessingServerReferenceCollection();
            servers.Add(new DistributedProcessingServerReference { InternalId = "dps", Name = ServerName });
            workflow.SetValue(DistributedProcessingServerReferenceCollection.DistributedProcessingServerReferenceCollectionProperty, servers);

            TaskDatabaseSubsystem tasks = new TaskDatabaseSubsystem();
            tasks.Create("workflowTasks");
            using (Runtime.Server server = new Runtime.Server(tasks, new DistributedProcessingSystem()))
            {
                ServerApplication.GetOptions().SetExternalObject(new ExternalObjectData { Name = ProfileName, Type = WorkflowExternalObjectType.ConnectionProfile,
                    Value = new ConnectionProfile(ProfileName, "localhost", repository.Name, "admin", "secret").ToXML() });
                DistributedProcessingServerProperties dps = new DistributedProcessingServerProperties { Name = ServerName, Host = "localhost", Port = port };
                ServerApplication.GetOptions().SetExternalObject(new ExternalObjectData { Name = ServerName, Type = WorkflowExternalObjectType.DistributedProcessingServer, Value = dps.SaveXml() });
                int workflowId = server.Publish(ProfileName + port, workflow);
                WorkflowCompletedEventArgs completed = Assert.IsType<WorkflowCompletedEventArgs>(server.Run(workflowId, new Dictionary<string, object>
                {
                    { "LfEntryId", entryId }, { "LfRepository", repository.Name }, { "LfServer", "localhost" }, { "LfEntryPath", "\\Scan " + port },
                }));
                Activity root = completed.WorkflowDefinition;
                return WorkflowTokenManager.ForActivity(root).ResolveTokens(root, "%(OCR_OCR job number)|%(OCR_Successfully scheduled OCR job)");
            }
        }

        [Fact]
        public void SchedulesTheStartingEntryAsAnOcrJob()
        {
            int port = FreePort(), entryId;
            using (JobServer jobs = new JobServer("localhost", port, 1, OcrJobArgs.ModuleName))
            {
                Assert.Equal("1|True", Schedule(jobs, port, out entryId));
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
            int port = FreePort(), entryId;
            using (JobServer jobs = new JobServer("localhost", port, 0, OcrJobArgs.ModuleName))
            {
                Assert.Equal("0|False", Schedule(jobs, port, out entryId));
                Assert.Empty(jobs.Jobs);
            }
        }
    }
}
