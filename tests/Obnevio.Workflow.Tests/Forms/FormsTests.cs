using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using System.Workflow.Activities;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime;
using Obnevio.FormsServer;
using FormsHost = Obnevio.FormsServer.Server;
using Obnevio.Serialization;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.Activities.Forms;
using Obnevio.Workflow.Activities.Forms.Runtime;
using Obnevio.Workflow.Activities.Formula;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.ComponentModel.Objects;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Objects;
using Obnevio.Workflow.Objects.Forms;
using Microsoft.IdentityModel.Tokens;
using Obnevio.Workflow.Operations;
using Obnevio.Workflow.Runtime;
using Obnevio.Workflow.Runtime.Systems.Tasks;
using Xunit;

namespace Obnevio.Workflow.Tests.Forms
{
    // The forms tasks against the forms server's stand-in on this machine: a business process started with values by
    // the forms task executor, then the instance's submission read by a workflow's Retrieve Form Fields step, whose
    // tokens carry the values and the submitter.
    public class FormsTests
    {
        // The server options outlive a test (they are in the database): each run names its own service.
        private static string ServiceName;

        public class Retrieval : SequenceActivity
        {
            public static string InstanceId;
            public static string SubmissionId;

            public Retrieval()
            {
                this.Name = "Retrieval";
                WorkflowWebServiceCollection services = new WorkflowWebServiceCollection();
                services.Add(new WorkflowWebService { InternalId = "forms", Name = ServiceName });
                this.SetValue(WorkflowWebServiceCollection.WorkflowWebServiceCollectionProperty, services);
                RetrieveFormFieldValueOptions options = new RetrieveFormFieldValueOptions { WebServiceId = "forms" };
                options.SubmissionOptions.UseStartingInstanceId = false;
                options.SubmissionOptions.InstanceId = InstanceId;
                options.SubmissionOptions.UseStartingSubmissionId = false;
                options.SubmissionOptions.SubmissionId = SubmissionId;
                options.Fields.Add(new FormAttributeInfo { AttributeId = "1", AttributeName = "Days", FieldType = FormFieldType.Number });
                options.Fields.Add(new FormAttributeInfo { AttributeId = "2", AttributeName = "Reason", FieldType = FormFieldType.Text });
                // A field the submission lacks still gets its token, empty.
                options.Fields.Add(new FormAttributeInfo { AttributeId = "3", AttributeName = "Manager", FieldType = FormFieldType.Text });
                this.Activities.Add(new RetrieveFormFieldValueActivity { Name = "Get", Options = options });
                this.Activities.Add(new Probe { Name = "Probe" });
            }
        }

        public class Probe : Activity
        {
            public static string Seen;

            protected override ActivityExecutionStatus Execute(ActivityExecutionContext context)
            {
                Seen = ActivityUtils.GetTokenService(context).ResolveTokens(this, "%(Get_Days)|%(Get_Reason)|%(Get_Manager)|%(Get_Submitter)");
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

        private static StartFormsProcessVariable Value(string id, string memberPath, params string[] values)
        {
            return new StartFormsProcessVariable { AttributeId = id, MemberPath = memberPath, Value = values };
        }

        [Fact]
        public void StartsAProcessAndAWorkflowReadsItsSubmission()
        {
            ServiceName = "Forms" + DateTime.UtcNow.Ticks;
            using (FormsHost forms = new FormsHost(FreePort(), "7", "Leave request"))
            {
                WebServiceProperties web = new WebServiceProperties { ServiceURL = forms.Url };
                TaskDatabaseSubsystem tasks = new TaskDatabaseSubsystem();
                tasks.Create("workflowTasks");
                using (Runtime.Server server = new Runtime.Server(tasks))
                using (WorkflowRuntime runtime = new WorkflowRuntime())
                using (ManualResetEvent done = new ManualResetEvent(false))
                {
                    StartFormsProcessTaskOptions start = new StartFormsProcessTaskOptions { BusinessProcessId = "7", InitiatorSID = "S-1-5-21-7", InitiatorName = "Ada Lovelace" };
                    start.Variables.Add(Value("1", "Days", "3"));
                    start.Variables.Add(Value("2", "Reason", "Conference", "travel"));
                    start.SetWebService(web);
                    TaskResult started = (TaskResult)new FormsTaskExecutor().Execute(start, new TaskExecutorContext());
                    Assert.Null(started.CriticalError);
                    Instance instance = Assert.Single(forms.Instances);
                    Assert.Equal("7", instance.ProcessId);

                    Retrieval.InstanceId = instance.Id.ToString();
                    Retrieval.SubmissionId = Assert.Single(instance.Submissions.Keys).ToString();
                    ServerApplication.GetOptions().SetExternalObject(new ExternalObjectData { Name = ServiceName, Type = WorkflowExternalObjectType.ServiceReference, Value = web.SaveXml() });
                    server.NotifyRuntimeStarted(runtime);
                    Exception error = null;
                    runtime.WorkflowCompleted += (s, e) => done.Set();
                    runtime.WorkflowTerminated += (s, e) => { error = e.Exception; done.Set(); };
                    runtime.StartRuntime();
                    runtime.CreateWorkflow(typeof(Retrieval), new Dictionary<string, object>()).Start();
                    Assert.True(done.WaitOne(TimeSpan.FromSeconds(30)));
                    Assert.Null(error);
                }
                // Several values of a field that does not repeat reach the server as one, a line each.
                Assert.Equal("3|Conference" + Environment.NewLine + "travel||Ada Lovelace", Probe.Seen);
            }
        }

        public class Starting : SequenceActivity
        {
            public Starting()
            {
                this.Name = "Starting";
                WorkflowWebServiceCollection services = new WorkflowWebServiceCollection();
                services.Add(new WorkflowWebService { InternalId = "forms", Name = ServiceName });
                this.SetValue(WorkflowWebServiceCollection.WorkflowWebServiceCollectionProperty, services);
                PostFormFieldValueOptions options = new PostFormFieldValueOptions { WebServiceId = "forms", UseWorkflowAccount = true };
                options.Fields.Form = new ObnevioFormBusinessProcessReferenceOptions("Leave request", "7");
                options.Fields.Add(new FormAttributeInfo { AttributeId = "1", AttributeName = "Days", MemberPath = "Days", FieldType = FormFieldType.Number });
                options.Fields.Add(new FormAttributeInfo { AttributeId = "2", AttributeName = "Reason", MemberPath = "Reason", FieldType = FormFieldType.Text });
                // The query's tokens are resolved when the step runs; a line naming no field of the process is left out.
                options.AdvancedQuery = new AdvancedSubmissionOption { Enabled = true, Value = "Days = %(Formula_Days)\nReason = Trip\nBudget = 100" };
                FormulaActivityOptions formula = new FormulaActivityOptions();
                formula.FormulaTokenProxies.Add(new FormulaTokenProxy { TokenName = "Days", Expression = "4 * 3" });
                this.Activities.Add(new FormulaActivity { Name = "Formula", Options = formula });
                this.Activities.Add(new StartFormFieldValueActivity { Name = "Start", Options = options });
            }
        }

        [Fact]
        public void AStartStepStartsTheProcessWithTheQuerysValues()
        {
            ServiceName = "Forms" + DateTime.UtcNow.Ticks;
            using (FormsHost forms = new FormsHost(FreePort(), "7", "Leave request"))
            {
                TaskDatabaseSubsystem tasks = new TaskDatabaseSubsystem();
                tasks.Create("workflowTasks");
                using (Runtime.Server server = new Runtime.Server(tasks))
                using (WorkflowRuntime runtime = new WorkflowRuntime())
                using (ManualResetEvent done = new ManualResetEvent(false))
                {
                    ServerApplication.GetOptions().SetExternalObject(new ExternalObjectData { Name = ServiceName, Type = WorkflowExternalObjectType.ServiceReference, Value = new WebServiceProperties { ServiceURL = forms.Url }.SaveXml() });
                    server.NotifyRuntimeStarted(runtime);
                    Exception error = null;
                    runtime.WorkflowCompleted += (s, e) => done.Set();
                    runtime.WorkflowTerminated += (s, e) => { error = e.Exception; done.Set(); };
                    runtime.StartRuntime();
                    runtime.CreateWorkflow(typeof(Starting), new Dictionary<string, object>()).Start();
                    Assert.True(done.WaitOne(TimeSpan.FromSeconds(30)));
                    Assert.Null(error);
                }
                Submission submission = Assert.Single(Assert.Single(forms.Instances).Submissions.Values);
                Assert.Equal(new[] { "Days=12", "Reason=Trip" }, submission.SubmissionAttributeData.Select(v => v.MemberPath + "=" + v.Value).OrderBy(v => v));
            }
        }

        public class Variables : SequenceActivity
        {
            public Variables()
            {
                this.Name = "Variables";
                SetBPVariablesOptions options = new SetBPVariablesOptions();
                options.Fields.Add(new FormAttributeInfo { AttributeId = "5", AttributeName = "Approved", MemberPath = "Approved", FieldType = FormFieldType.Text });
                options.AdvancedQuery = new AdvancedSubmissionOption { Enabled = true, Value = "Approved = yes" };
                this.Activities.Add(new SetBPVariablesActivity { Name = "Set", Options = options });
                this.Activities.Add(new DeltaProbe { Name = "Probe" });
            }
        }

        public class DeltaProbe : Activity
        {
            public static string Seen;

            protected override ActivityExecutionStatus Execute(ActivityExecutionContext context)
            {
                Seen = ActivityUtils.GetTokenService(context).ResolveTokens(this, "%($deltaVars)");
                return ActivityExecutionStatus.Closed;
            }
        }

        // The step hands the business process its changed variables as JSON in the workflow's output parameter.
        [Fact]
        public void SetVariablesStepWritesTheOutputParameter()
        {
            using (WorkflowRuntime runtime = new WorkflowRuntime())
            using (ManualResetEvent done = new ManualResetEvent(false))
            {
                Exception error = null;
                WorkflowUserParameters parameters = null;
                runtime.WorkflowCompleted += (s, e) => { parameters = (WorkflowUserParameters)e.WorkflowDefinition.GetValue(SequentialWorkflow.UserDefinedParametersProperty); done.Set(); };
                runtime.WorkflowTerminated += (s, e) => { error = e.Exception; done.Set(); };
                runtime.StartRuntime();
                runtime.CreateWorkflow(typeof(Variables), new Dictionary<string, object>()).Start();
                Assert.True(done.WaitOne(TimeSpan.FromSeconds(30)));
                Assert.Null(error);
                Assert.Contains(parameters.Cast<WorkflowUserParameter>(), p => p.TokenName == "$deltaVars" && p.Style == ParameterStyle.Output);
            }
            Assert.Equal("[{\"AttributeId\":5,\"MemberPath\":\"Approved\",\"Value\":\"yes\",\"Type\":\"Text\"}]", DeltaProbe.Seen);
        }


        // The designer lists a forms server's processes and reads a process's fields through the workflow server, each
        // field knowing the fields it sits in: a city of a stop (a complex attribute) of a trip (a collection).
        [Fact]
        public void TheDesignerReadsAProcesssFieldsThroughTheWorkflowServer()
        {
            ServiceName = "Forms" + DateTime.UtcNow.Ticks;
            using (FormsHost forms = new FormsHost(FreePort(), "7", "Travel", "9", "Expenses"))
            {
                forms.Definitions["7"] = "<Forms><Form ID='f1' Name='Request'/></Forms>"
                    + "<Attributes><Attribute ID='10' Name='Trips' Type='collection'/><Attribute ID='11' Name='Stop' Type='text' VType='complex' Parent='10'/><Attribute ID='12' Name='City' Type='text' Parent='11'/></Attributes>"
                    + "<Fields><Field AttributeID='10' Type='collection' FormID='f1' Label='Trips' MemberPath='Trips'/><Field AttributeID='11' Type='text' FormID='f1' Label='Stop' MemberPath='Trips.Stop'/>"
                    + "<Field AttributeID='12' Type='text' FormID='f1' Label='City' MemberPath='Trips.Stop.City'/></Fields>";
                var wcf = new WcfSubsystem(new DefaultCommunicationFactory(), new CustomCommunicationFactory());
                wcf.Create("wcfOperations");
                using (new Runtime.Server(wcf))
                {
                    ServerApplication.GetOptions().SetExternalObject(new ExternalObjectData { Name = ServiceName, Type = WorkflowExternalObjectType.ServiceReference, Value = new WebServiceProperties { ServiceURL = forms.Url }.SaveXml() });
                    var registration = new WorkflowServerRegistration("localhost:" + FreePort());
                    var host = ManagementHost.Open(wcf, registration);
                    try
                    {
                        using (var connection = new WorkflowConnection(WorkflowApplication.Default, registration, "Forms test"))
                        {
                            connection.Connect();
                            WebServiceReference reference = connection.Settings.WebServices.GetItem(ServiceName);
                            List<ObnevioFormBusinessProcess> processes = new ObnevioFormServer(connection, reference).GetAllBusinessProcesses().ToList();
                            Assert.Equal(new[] { "Expenses", "Travel" }, processes.Select(p => p.Name).OrderBy(n => n));
                            List<ObnevioFormProcessAttribute> fields = processes.Single(p => p.Id == "7").GetAllAttributes().ToList();
                            ObnevioFormProcessAttribute city = fields.Single(f => f.AttributeId == "12");
                            Assert.Equal("Trips\\Stop\\City", city.FormattedAttributeName);
                            Assert.True(city.IsComplexField);
                            Assert.True(city.IsRepeatable);
                            Assert.Equal("Request", city.AssociatedFormName);
                            Assert.Null(fields.Single(f => f.AttributeId == "10").ParentField);
                        }
                    }
                    finally
                    {
                        host.Close();
                    }
                }
            }
        }

        // A process the server does not hold: the task ends with the server's refusal and nothing starts.
        [Fact]
        public void AnUnknownProcessIsNotStarted()
        {
            using (FormsHost forms = new FormsHost(FreePort(), "7", "Leave request"))
            {
                StartFormsProcessTaskOptions start = new StartFormsProcessTaskOptions { BusinessProcessId = "8" };
                start.SetWebService(new WebServiceProperties { ServiceURL = forms.Url });
                using (new Runtime.Server())
                    Assert.ThrowsAny<Exception>(() => new FormsTaskExecutor().Execute(start, new TaskExecutorContext()));
                Assert.Empty(forms.Instances);
            }
        }
    }
}
