using System;
using System.Collections.Generic;
using System.Linq;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime;
using Obnevio.DistributedProcessing.Common;
using Obnevio.DistributedProcessing.Modules.OcrLfEntryModuleInterface;
using Obnevio.Serialization;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.Activities.DistributedProcessing;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.Activities.ScheduleOcr;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.ComponentModel.Objects;
using Obnevio.Workflow.Runtime;
using Xunit;
using Entry = Obnevio.RepositoryServer.Entry;
using EntryKind = Obnevio.RepositoryServer.EntryKind;

namespace Obnevio.Workflow.Tests.ScheduleOcr
{
    // A Schedule OCR step made in the designer (its server one of the workflow's distributed-processing servers),
    // published and started on an entry: it hands the entry as an OCR job to that server (the stand-in's job endpoint
    // on this machine, named in the workflow server's settings) and keeps the job's number and success in its tokens.
    public class ScheduleOcrTests
    {
        public class IsolatedRun : MarshalByRefObject
        {
            /// <summary>The step's tokens (job number|success), the entry's id and the jobs the server took, as "entry ids|language|cleanup|speckle size|rotate|user".</summary>
            public string[] Schedule(int port, int jobPort, int jobs)
            {
                using (JobServer server = new JobServer("localhost", jobPort, jobs, OcrJobArgs.ModuleName))
                using (DesignedRun run = new DesignedRun(port, new DistributedProcessingSystem()))
                {
                    string dpsName = "Dps" + run.Name;
                    ServerApplication.GetOptions().SetExternalObject(new ExternalObjectData { Name = dpsName, Type = WorkflowExternalObjectType.DistributedProcessingServer,
                        Value = new DistributedProcessingServerProperties { Name = dpsName, Host = "localhost", Port = jobPort }.SaveXml() });
                    Entry entry = run.Repository.Create(null, run.Repository.Root, "Scan", EntryKind.Document, false);
                    DistributedProcessingServerReference dps = new DistributedProcessingServerReference { Name = dpsName };
                    ScheduleOcrActivityProxy ocr = new ScheduleOcrActivityProxy { DisplayName = "OCR", ProfileId = run.Profile.ProfileId, DpsServerOptions = new DpsServerOptions { UseDefault = false, InternalID = dps.InternalId } };
                    ocr.OcrSettingOptions.Language = "German";
                    ocr.AdditionalOcrOptions = new AdditionalOcrOptions { Despeckle = true, SpeckleSizeInPixels = "25", Rotate = true, RotationAmountInDegrees = "ninety" };
                    // A target without a binding stands for the starting entry.
                    ocr.TargetDocumentOptions.Targets.Add(null);
                    LfSequentialWorkflowProxy designed = run.Design(ocr);
                    DistributedProcessingServerReferenceCollection servers = new DistributedProcessingServerReferenceCollection();
                    servers.Add(dps);
                    designed.SetAttachedPropertyContainer(servers.Name, servers);
                    Activity root = run.Complete(designed, entry).WorkflowDefinition;
                    string tokens = WorkflowTokenManager.ForActivity(root).ResolveTokens(root, "%(OCR_OCR job number)|%(OCR_Successfully scheduled OCR job)");
                    return new[] { tokens, entry.Id.ToString() }.Concat(server.Jobs.Select(job => job.GetArguments<OcrJobArgs>()).Select(job => string.Join("|",
                        string.Join(",", job.EntryIds), job.OcrEngineOptions.Language, job.OcrEngineOptions.PerformImageCleanup, job.OcrEngineOptions.ImageCleanupOptions.SpeckleSizeInPixels,
                        job.OcrEngineOptions.ImageCleanupOptions.Rotate, string.IsNullOrEmpty(job.LfsConnectionArgs.DelegatedAccessTokenUserName)))).ToArray();
                }
            }
        }

        [Fact]
        public void SchedulesTheStartingEntryAsAnOcrJob()
        {
            string[] run = ManagementHost.InServerDomain<IsolatedRun>("Ocr").Schedule(19700, 19701, 1);
            Assert.Equal("1|True", run[0]);
            // Cleanup goes on: the speckle size is capped at 10, a rotation that is no number is dropped; the job
            // reaches the repository as a user.
            Assert.Equal(run[1] + "|German|True|10|False|False", Assert.Single(run.Skip(2)));
        }

        // A busy server refuses the job: the step does not stop the workflow, its tokens say no job was scheduled.
        [Fact]
        public void ABusyServerLeavesTheJobUnscheduled()
        {
            string[] run = ManagementHost.InServerDomain<IsolatedRun>("Ocr busy").Schedule(19702, 19703, 0);
            Assert.Equal("0|False", run[0]);
            Assert.Equal(2, run.Length);
        }
    }
}
