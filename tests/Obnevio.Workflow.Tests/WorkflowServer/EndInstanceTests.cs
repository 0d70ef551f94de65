/*
 * Publishes a workflow whose only step is a delay, starts an instance, and waits for it to go
 * idle. It then ends the instance through the management connection and reads back its tracked
 * status. Everything runs inside a separate server domain, where the manager is started and its
 * WCF subsystem hosts the management endpoint. One connection publishes, sends the command and
 * queries. Handlers on the workflow's runtime catch the idle instance's id and its end, whether
 * completed or terminated, so the final status decides the test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Xml;
using Obnevio.Workflow.Activities.Delay;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Runtime;
using Obnevio.Workflow.Runtime.Services;
using Xunit;

namespace Obnevio.Workflow.Tests.WorkflowServer
{
    // The server's ExecuteWorkflow with EndNormally, as the designer's complete-instance dialog sends it, on an instance
    // idle in a delay: the instance is tracked as completed, with the reason given.
    public class EndInstanceTests
    {
        public class IsolatedRun : MarshalByRefObject
        {
            public WorkflowStatusProxy EndNormally()
            {
                // The server as MiteNix starts it: its types, then the workflow manager and its subsystems.
                TypeKernelInitializer.Initialize();
                WorkflowManager.Instance.Start();
                // The management host is opened on the WCF subsystem of the started manager, so
                // Start must come first.
                var wcf = (WcfSubsystem)WorkflowManager.Instance.GetSubsystemManager().GetSubsystem<WcfSubsystem>();
                var registration = new WorkflowServerRegistration("localhost:19501");
                var host = ManagementHost.Open(wcf, registration);
                try
                {
                    using (var connection = new WorkflowConnection(WorkflowApplication.Default, registration, "End test"))
                    {
                        connection.Connect();
                        string name = "Delayed " + Guid.NewGuid().ToString("N");
                        var root = new LfSequentialWorkflowProxy { DisplayName = name };
                        // The delay step is what lets the instance go idle, which the wait below
                        // depends on.
                        root.AddChild(new DelayActivityProxy { DisplayName = "Wait", Duration = new DurationInformation(false, "1", "0", "0", false, null) });
                        // The definition is saved to memory and uploaded as a file. The XmlWriter
                        // is disposed first, so the stream holds the full document when ToArray is
                        // called.
                        var wfx = new MemoryStream();
                        using (XmlWriter writer = XmlWriter.Create(wfx))
                            WorkflowSerializer.Instance.SaveWorkflow(new SequentialWorkflowCanvas(root), writer, false);
                        var publish = new OperationCommand(KnownOperation.PublishDefinition);
                        // The same unique name is published here and passed to the creation
                        // service below to pick the workflow.
                        publish.SetParameter(ParameterSet.NameParameter, name);
                        var source = new BinaryFileUpload { FileName = "delayed.wfx", Content = wfx.ToArray() };
                        int workflowId = ((WorkflowPublishResults)connection.ExecuteCommand(publish, new Dictionary<string, BinaryFileUpload> { { "Source", source } }).Results[WcfOperationResult.ValueName]).WorkflowId;

                        Guid instanceId = Guid.Empty;
                        // The runtime for this workflow id is fetched after publishing. Its
                        // handlers are attached before any instance is created, so no event is
                        // missed.
                        var runtime = WorkflowManager.GetWorkflowRuntime(workflowId);
                        using (var idle = new ManualResetEvent(false))
                        using (var ended = new ManualResetEvent(false))
                        {
                            // The id captured here is used both for the end command and for the
                            // status query.
                            runtime.WorkflowIdled += (s, e) => { instanceId = e.WorkflowInstance.InstanceId; idle.Set(); };
                            // Either termination or completion ends the wait, so a terminated
                            // instance reaches the status check rather than timing out.
                            runtime.WorkflowTerminated += (s, e) => ended.Set();
                            runtime.WorkflowCompleted += (s, e) => ended.Set();
                            new CreationService().CreateWorkflow(new InstanceCreationData { WorkflowName = name, RuleName = "End test" });
                            Assert.True(idle.WaitOne(TimeSpan.FromSeconds(30)));

                            var end = new OperationCommand(KnownOperation.ExecuteWorkflow);
                            end.SetParameter(ParameterSet.IdParameter, instanceId);
                            // The command carries both the instance id and the workflow id. The
                            // action is EndNormally, and Value holds the reason text.
                            end.SetParameter("WorkflowId", workflowId);
                            end.SetParameter("Action", WorkflowInstanceControlAction.EndNormally);
                            end.SetParameter("Value", "Done by hand");
                            connection.ExecuteCommand(end);
                            Assert.True(ended.WaitOne(TimeSpan.FromSeconds(30)));
                        }

                        // The status is read from the tracked instance data through a transfer,
                        // not from the runtime event.
                        var query = new ItemData(KnownTransfer.RetrieveWorkflowInstanceData);
                        query.SetParameter(ParameterSet.IdParameter, instanceId);
                        return connection.TransferItems<WorkflowInstanceData>(query)[0].InstanceStatus;
                    }
                }
                finally
                {
                    // The host is closed and the manager stopped even when an assertion fails.
                    host.Close();
                    WorkflowManager.Instance.Stop();
                }
            }
        }

        [Fact]
        public void AnIdleInstanceEndedNormallyIsCompleted()
        {
            // After EndNormally the status must be Completed, not Terminated.
            Assert.Equal(WorkflowStatusProxy.Completed, ManagementHost.InServerDomain<IsolatedRun>("End").EndNormally());
        }
    }
}
