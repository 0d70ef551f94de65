using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime;
using Obnevio.FormsServer;
using Obnevio.Serialization;
using Obnevio.Workflow.Activities.Forms;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.ComponentModel.Compiler;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.ComponentModel.Objects;
using Obnevio.Workflow.Runtime;
using Xunit;
using FormsHost = Obnevio.FormsServer.Server;

namespace Obnevio.Workflow.Tests.Forms
{
    // A Start Forms Process step made in the designer (its server one of the workflow's web services) and published:
    // run, it starts the business process on the forms server's stand-in with the values of its query.
    public class FormsDesignerTests
    {
        [Fact]
        public void DesignedStartStepStartsTheProcess()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            WorkflowWebService service = new WorkflowWebService { Name = "FormsDesigned" + DateTime.UtcNow.Ticks };
            using (FormsHost forms = new FormsHost(port, "7", "Leave request"))
            {
                LfSequentialWorkflowProxy designed = new LfSequentialWorkflowProxy { DisplayName = "Leave" };
                designed.GetWebServices(true).Add(service);
                StartFormProcessActivityProxy start = new StartFormProcessActivityProxy { DisplayName = "Start" };
                designed.AddChild(start);
                start.WebServiceId = service.InternalId;
                start.TrusteeOptions.UseWorkflowAccount = true;
                ObnevioFormFieldOptions fields = new ObnevioFormFieldOptions { Form = new ObnevioFormBusinessProcessReferenceOptions("Leave request", "7") };
                fields.Add(new FormAttributeInfo { AttributeId = "1", AttributeName = "Days", MemberPath = "Days", FieldType = FormFieldType.Number });
                start.Fields = fields;
                start.Query = new AdvancedSubmissionOption { Enabled = true, Value = "Days = 3" };
                Activity workflow = new ProxyPublisher().Publish(designed);
                workflow.SetValue(WorkflowWebServiceCollection.WorkflowWebServiceCollectionProperty, new WorkflowWebServiceCollection { service });

                TaskDatabaseSubsystem tasks = new TaskDatabaseSubsystem();
                tasks.Create("workflowTasks");
                using (Runtime.Server server = new Runtime.Server(tasks))
                {
                    ServerApplication.GetOptions().SetExternalObject(new ExternalObjectData { Name = service.Name, Type = WorkflowExternalObjectType.ServiceReference, Value = new WebServiceProperties { ServiceURL = forms.Url }.SaveXml() });
                    Assert.IsType<WorkflowCompletedEventArgs>(server.Run(server.Publish(service.Name, workflow)));
                }
                Submission submission = Assert.Single(Assert.Single(forms.Instances).Submissions.Values);
                Assert.Equal("Days=3", string.Join(",", submission.SubmissionAttributeData.Select(v => v.MemberPath + "=" + v.Value)));
            }
        }
    }
}
