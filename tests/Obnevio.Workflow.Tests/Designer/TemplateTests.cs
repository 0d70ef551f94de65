using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Obnevio.Workflow.Actions;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Designer;
using Obnevio.Workflow.Designer.UI;
using Obnevio.Workflow.Objects;
using Obnevio.Workflow.Tests.UI;
using Obnevio.Workflow.UI;
using Xunit;

namespace Obnevio.Workflow.Tests.Designer
{
    // A new workflow started from a template kept on the server: the template's workflow file is
    // fetched and opened in a document of its own as a workflow not yet saved.
    public class TemplateTests : IClassFixture<EditControlTests.Display>
    {
        [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
        class WorkflowServer : IManageWorkflow, IWorkflowServerApi
        {
            public ConnectionResults Connect(ConnectionOptions options) { return new ConnectionResults { SessionId = Guid.NewGuid(), ServerName = "localhost", ServerVersion = "10.4" }; }
            public void Disconnect() { }
            public void Ping() { }
            public OperationResult ExecuteCommand(OperationCommand data) { throw new NotSupportedException(); }

            public TransferData TransferDataFromServer(ItemData data)
            {
                byte[] content = data.ItemType == KnownTransfer.Template
                    ? new MemoryDownload<WorkflowInformation>(new List<WorkflowInformation> { new WorkflowInformation(4, "Approval", "Asks for approval", 1) }).GetContent()
                    : data.ItemType == KnownTransfer.TemplateXml && data.GetIdParameter<int>() == 4
                        ? Encoding.UTF8.GetBytes(Template())
                        : new byte[0];
                return new TransferData { ItemType = data.ItemType, Content = content };
            }
        }

        // The template's workflow file as the designer writes it.
        static string Template()
        {
            var text = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(text))
                WorkflowSerializer.Instance.SaveWorkflow(new SequentialWorkflowCanvas(new SequentialWorkflowActivityProxy { DisplayName = "Approval" }), writer, false);
            return text.ToString();
        }

        public class IsolatedRun : MarshalByRefObject
        {
            public string OpenTemplate()
            {
                var registration = new WorkflowServerRegistration("localhost:18735");
                var host = new ServiceHost(new WorkflowServer());
                host.AddServiceEndpoint(typeof(IManageWorkflow), new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue }, registration.ManagementAddress);
                host.AddServiceEndpoint(typeof(IWorkflowServerApi), new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue }, new Uri(registration.ManagementAddress, "Api"));
                host.Open();
                WFSettings.Current = WFSettings.Current ?? new WFSettings();
                // An error the action shows would wait for the user: its dialog is closed after a while.
                var closer = new Timer { Interval = 10000 };
                closer.Tick += (sender, e) => Application.OpenForms.Cast<Form>().Where(form => form.Modal).ToList().ForEach(form => form.Close());
                closer.Start();
                try
                {
                    using (MainForm form = new MainForm())
                    {
                        DUIManager.Instance.Initialize(form);
                        // As the template dialog does: the list's connection is closed before the download.
                        TemplateWorkflow template;
                        using (var connection = new WorkflowConnection(WorkflowApplication.Default, registration, null))
                        {
                            connection.Connect();
                            template = connection.Database.GetTemplateWorkflows().Single();
                        }
                        new OpenTemplateAction(template).Invoke();
                        IWorkflowUIDocument document = DUIManager.Instance.WorkflowDocuments.Single();
                        return document.Workflow.WorkflowName + " " + document.Modified + " " + (document.FilePath == null);
                    }
                }
                finally
                {
                    closer.Dispose();
                    host.Close();
                }
            }
        }

        [Fact]
        public void ATemplateOpensAsANewWorkflow()
        {
            // Own domain (a fresh designer and WCF host), kept loaded as in WfiTests.
            AppDomain domain = AppDomain.CreateDomain("Template", null, AppDomain.CurrentDomain.SetupInformation);
            var run = (IsolatedRun)domain.CreateInstanceAndUnwrap(typeof(IsolatedRun).Assembly.FullName, typeof(IsolatedRun).FullName);
            Assert.Equal("Approval True True", run.OpenTemplate());
        }
    }
}
