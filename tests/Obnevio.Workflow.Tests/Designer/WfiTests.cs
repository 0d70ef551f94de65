using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Text;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Designer.Wfi;
using Xunit;

namespace Obnevio.Workflow.Tests.Designer
{
    // A workflow exported from the server to a .wfi file and imported back: the import finds that the
    // server has a workflow of its name; renamed, it is published as a new workflow under the new name.
    public class WfiTests
    {
        [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
        class WorkflowServer : IManageWorkflow, IWorkflowServerApi
        {
            public readonly List<WorkflowInformation> Workflows = new List<WorkflowInformation> { new WorkflowInformation(7, "Orders", "Sorts orders", 3) };
            public readonly List<string> Published = new List<string>();
            private string name;

            public ConnectionResults Connect(ConnectionOptions options) { return new ConnectionResults { SessionId = Guid.NewGuid(), ServerName = "localhost", ServerVersion = "10.4" }; }
            public void Disconnect() { }
            public void Ping() { }

            public OperationResult ExecuteCommand(OperationCommand data)
            {
                if (data.Upload == null)
                {
                    name = data.GetNameParameter() + " id=" + data.GetIdParameter<int>();
                    return new OperationResult { OperationId = Guid.NewGuid(), PendingUploads = new List<MissingParameterData> { new MissingParameterData { ParameterName = "Source" } } };
                }
                Published.Add(name + " " + Encoding.UTF8.GetString(data.Upload.UploadData.Content));
                Workflows.Add(new WorkflowInformation(8, "Orders 2", "Sorts orders", 1));
                var results = new ParameterSet();
                results[WcfOperationResult.ValueName] = new WorkflowPublishResults(8, new List<string>());
                return new OperationResult { Executed = true, Results = results };
            }

            public TransferData TransferDataFromServer(ItemData data)
            {
                byte[] content = data.ItemType == KnownTransfer.Workflow
                    ? new MemoryDownload<WorkflowInformation>(Workflows).GetContent()
                    : Encoding.UTF8.GetBytes("<SequentialWorkflowActivityProxy><Name>Orders</Name><Description>Sorts orders</Description></SequentialWorkflowActivityProxy>");
                return new TransferData { ItemType = data.ItemType, Content = content };
            }
        }

        public class IsolatedRun : MarshalByRefObject
        {
            public string[] ExportAndImport()
            {
                var server = new WorkflowServer();
                var registration = new WorkflowServerRegistration("localhost:18733");
                var host = new ServiceHost(server);
                host.AddServiceEndpoint(typeof(IManageWorkflow), new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue }, registration.ManagementAddress);
                host.AddServiceEndpoint(typeof(IWorkflowServerApi), new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue }, new Uri(registration.ManagementAddress, "Api"));
                host.Open();
                string file = Path.GetTempFileName();
                try
                {
                    using (var connection = new WorkflowConnection(WorkflowApplication.Default, registration, null))
                    {
                        connection.Connect();
                        WorkflowExporter.Export(connection.Database.GetPublishedWorkflows(), file, connection, new Version(10, 4));

                        var importer = new WorkflowImporter(connection, true);
                        importer.LoadExportedWorkflows(file);
                        ImportWorkflowName workflow = importer.GetWorkflowNames().Single();
                        var found = workflow.PublishAction + " " + workflow.ServerWorkflow.Id;
                        workflow.PublishAction = ImportAction.Rename;
                        workflow.NewName = "Orders";
                        var refused = workflow.ErrorText != null;
                        workflow.NewName = "Orders 2";
                        var result = importer.TryImport(action => { });
                        return new[] { found, refused.ToString(), result.ToString(), server.Published.Single(), importer.Results.Single().Name };
                    }
                }
                finally
                {
                    File.Delete(file);
                    host.Close();
                }
            }
        }

        [Fact]
        public void ExportedWorkflowIsImportedBackUnderANewName()
        {
            // The server and client run in a domain of their own, as in LicenceCheckTests, which stays
            // loaded: unloading it under Mono's closing listener threads aborted the run.
            AppDomain domain = AppDomain.CreateDomain("Designer", null, AppDomain.CurrentDomain.SetupInformation);
            var run = (IsolatedRun)domain.CreateInstanceAndUnwrap(typeof(IsolatedRun).Assembly.FullName, typeof(IsolatedRun).FullName);
            Assert.Equal(new[]
            {
                "Conflict 7", "True", "Completed",
                "Orders 2 id= <SequentialWorkflowActivityProxy><Name>Orders 2</Name><Description>Sorts orders</Description></SequentialWorkflowActivityProxy>",
                "Orders 2",
            }, run.ExportAndImport());
        }
    }
}
