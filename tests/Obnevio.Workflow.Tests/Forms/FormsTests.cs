/*
 * Runs the forms tasks against an in-process forms host on a loopback port. Each host is built
 * from pairs of a process id and its name. The tests start a process through FormsTaskExecutor,
 * run the Set Variables step inside a real WorkflowRuntime, and read processes the way the
 * designer does, over a WCF connection to a management host. They also call the private response
 * parser through reflection and feed a multipart body to the attachment processor. Calls to the
 * executor are wrapped in a Runtime.Server scope, which is closed before the host's recorded
 * instances are checked.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Workflow.Activities;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime;
using System.Xml;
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
using Obnevio.Workflow.ComponentModel.IO;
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
    // The forms tasks against the forms server's stand-in on this machine: the rules of a process's start by the forms
    // task executor, the Set Variables step's output, the designer's view of a process (a designed workflow's forms
    // steps run through the server in FormsDesignerTests).
    public class FormsTests
    {
        // The server options outlive a test (they are in the database): each run names its own service.
        private static string ServiceName;

        /// <summary>
        /// Binding to port 0 makes the system assign an unused loopback port. The listener is
        /// stopped straight away so that the caller can bind that port itself.
        /// </summary>
        private static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // LocalEndpoint carries the assigned port only once Start has bound the socket.
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Builds one variable for the start options; several strings become several values of the
        /// same field, which the first test relies on.
        /// </summary>
        private static StartFormsProcessVariable Value(string id, string memberPath, params string[] values)
        {
            return new StartFormsProcessVariable { AttributeId = id, MemberPath = memberPath, Value = values };
        }

        // Several values of a field that does not repeat reach the server as one, a line each.
        [Fact]
        public void SeveralValuesOfAFieldReachTheServerAsOne()
        {
            using (FormsHost forms = new FormsHost(19712, "7", "Leave request"))
            {
                // The id "7" matches the process the host was built with, so the start is
                // accepted.
                StartFormsProcessTaskOptions start = new StartFormsProcessTaskOptions { BusinessProcessId = "7", InitiatorSID = "S-1-5-21-7", InitiatorName = "Ada Lovelace" };
                start.Variables.Add(Value("1", "Days", "3"));
                start.Variables.Add(Value("2", "Reason", "Conference", "travel"));
                start.SetWebService(new WebServiceProperties { ServiceURL = forms.Url });
                // The Runtime.Server scope lasts only for the executor's call, and CriticalError
                // must be null for the start to count as clean.
                using (new Runtime.Server())
                    Assert.Null(((TaskResult)new FormsTaskExecutor().Execute(start, new TaskExecutorContext())).CriticalError);
                // The nested Assert.Single calls demand exactly one instance holding exactly one
                // submission; zero or two would fail here.
                Submission submission = Assert.Single(Assert.Single(forms.Instances).Submissions.Values);
                // Reason's two values arrive as one attribute, joined by Environment.NewLine in
                // the order they were added.
                Assert.Equal(new[] { "Days=3", "Reason=Conference" + Environment.NewLine + "travel" }, submission.SubmissionAttributeData.Select(v => v.MemberPath + "=" + v.Value));
                Assert.Equal("Ada Lovelace", submission.Submitter.FullName);
            }
        }

        /// <summary>
        /// A workflow type the runtime builds from its type: a Set Variables step with one Text
        /// field, Approved, followed by a probe. SequenceActivity runs them in order, so the probe
        /// sees the token after Set has written it.
        /// </summary>
        public class Variables : SequenceActivity
        {
            public Variables()
            {
                this.Name = "Variables";
                SetBPVariablesOptions options = new SetBPVariablesOptions();
                options.Fields.Add(new FormAttributeInfo { AttributeId = "5", AttributeName = "Approved", MemberPath = "Approved", FieldType = FormFieldType.Text });
                // The enabled advanced query is where the value comes from: "Approved = yes" gives
                // the field Approved the value yes, which appears in the expected JSON.
                options.AdvancedQuery = new AdvancedSubmissionOption { Enabled = true, Value = "Approved = yes" };
                this.Activities.Add(new SetBPVariablesActivity { Name = "Set", Options = options });
                this.Activities.Add(new DeltaProbe { Name = "Probe" });
            }
        }

        /// <summary>
        /// Reads what the token %($deltaVars) resolves to while the workflow runs.
        /// </summary>
        public class DeltaProbe : Activity
        {
            /// <summary>
            /// Static because the runtime, not the test, creates the activity instance; the test
            /// reads the value after the runtime has been disposed.
            /// </summary>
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
                // Completed hands over the finished definition, from which the user-defined
                // parameters are read. Both handlers set the event, so the wait ends on success or
                // on termination.
                runtime.WorkflowCompleted += (s, e) => { parameters = (WorkflowUserParameters)e.WorkflowDefinition.GetValue(SequentialWorkflow.UserDefinedParametersProperty); done.Set(); };
                runtime.WorkflowTerminated += (s, e) => { error = e.Exception; done.Set(); };
                runtime.StartRuntime();
                runtime.CreateWorkflow(typeof(Variables), new Dictionary<string, object>()).Start();
                // The wait is bounded at 30 seconds; a timeout makes WaitOne return false and
                // fails the test instead of hanging it.
                Assert.True(done.WaitOne(TimeSpan.FromSeconds(30)));
                Assert.Null(error);
                // The Set step must have declared $deltaVars as an output parameter of the
                // workflow.
                Assert.Contains(parameters.Cast<WorkflowUserParameter>(), p => p.TokenName == "$deltaVars" && p.Style == ParameterStyle.Output);
            }
            // AttributeId is serialised as the number 5 although it was set as the string "5"; the
            // field type appears by its name, Text.
            Assert.Equal("[{\"AttributeId\":5,\"MemberPath\":\"Approved\",\"Value\":\"yes\",\"Type\":\"Text\"}]", DeltaProbe.Seen);
        }


        // The designer lists a forms server's processes and reads a process's fields through the workflow server, each
        // field knowing the fields it sits in: a city of a stop (a complex attribute) of a trip (a collection).
        [Fact]
        public void TheDesignerReadsAProcesssFieldsThroughTheWorkflowServer()
        {
            // Ticks give each run a different name, so an external object stored by an earlier run
            // is never picked up.
            ServiceName = "Forms" + DateTime.UtcNow.Ticks;
            using (FormsHost forms = new FormsHost(FreePort(), "7", "Travel", "9", "Expenses"))
            {
                // Attribute 10 is the collection, 11 a complex attribute whose Parent is 10, and
                // 12 a text attribute whose Parent is 11. The fields place all three on form f1,
                // with member paths that follow the same nesting.
                forms.Definitions["7"] = "<Forms><Form ID='f1' Name='Request'/></Forms>"
                    + "<Attributes><Attribute ID='10' Name='Trips' Type='collection'/><Attribute ID='11' Name='Stop' Type='text' VType='complex' Parent='10'/><Attribute ID='12' Name='City' Type='text' Parent='11'/></Attributes>"
                    + "<Fields><Field AttributeID='10' Type='collection' FormID='f1' Label='Trips' MemberPath='Trips'/><Field AttributeID='11' Type='text' FormID='f1' Label='Stop' MemberPath='Trips.Stop'/>"
                    + "<Field AttributeID='12' Type='text' FormID='f1' Label='City' MemberPath='Trips.Stop.City'/></Fields>";
                // The WCF subsystem is created before the server that takes it, and the management
                // host below opens on the same subsystem.
                var wcf = new WcfSubsystem(new DefaultCommunicationFactory(), new CustomCommunicationFactory());
                wcf.Create("wcfOperations");
                using (new Runtime.Server(wcf))
                {
                    // The forms host's URL is saved as a service reference under the run's name;
                    // the connection looks it up by that name.
                    ServerApplication.GetOptions().SetExternalObject(new ExternalObjectData { Name = ServiceName, Type = WorkflowExternalObjectType.ServiceReference, Value = new WebServiceProperties { ServiceURL = forms.Url }.SaveXml() });
                    // The management host listens on this address and the connection dials the
                    // same one.
                    var registration = new WorkflowServerRegistration("localhost:" + FreePort());
                    // The host is closed in the finally block, so a failing assertion still
                    // releases its port.
                    var host = ManagementHost.Open(wcf, registration);
                    try
                    {
                        using (var connection = new WorkflowConnection(WorkflowApplication.Default, registration, "Forms test"))
                        {
                            connection.Connect();
                            WebServiceReference reference = connection.Settings.WebServices.GetItem(ServiceName);
                            List<ObnevioFormBusinessProcess> processes = new ObnevioFormServer(connection, reference).GetAllBusinessProcesses().ToList();
                            // Names are sorted before they are compared, so the order in which the
                            // server returns processes does not matter.
                            Assert.Equal(new[] { "Expenses", "Travel" }, processes.Select(p => p.Name).OrderBy(n => n));
                            List<ObnevioFormProcessAttribute> fields = processes.Single(p => p.Id == "7").GetAllAttributes().ToList();
                            ObnevioFormProcessAttribute city = fields.Single(f => f.AttributeId == "12");
                            // The formatted name is the chain of parents down to the field, joined
                            // with backslashes: Trips, then Stop, then City.
                            Assert.Equal("Trips\\Stop\\City", city.FormattedAttributeName);
                            // City is itself a text attribute; both flags come from its parents,
                            // the complex Stop and the collection Trips.
                            Assert.True(city.IsComplexField);
                            Assert.True(city.IsRepeatable);
                            Assert.Equal("Request", city.AssociatedFormName);
                            // Trips has no Parent attribute, so it has no parent field.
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

        // A submission's collection whose later row has only empty values: that row is left out, the rows before it stay.
        [Fact]
        public void AnEmptyCollectionRowKeepsTheRowsBeforeIt()
        {
            XmlDocument submission = new XmlDocument();
            // Row 1 holds Qty 3; row 2 holds only an empty Qty element.
            submission.LoadXml("<Response><InstanceData><dataset><Items repeat_id='1'><Qty>3</Qty></Items><Items repeat_id='2'><Qty/></Items></dataset></InstanceData></Response>");
            // The key is the backslash path of the element nesting, Items then Qty, so the parser
            // can match the dataset's elements to the attribute.
            var map = new Dictionary<string, FormAttributeInfo> { { "Items\\Qty", new FormAttributeInfo { AttributeId = "2", AttributeName = "Qty", FieldType = FormFieldType.Text } } };
            var collections = new Dictionary<string, List<KeyValuePair<int, Dictionary<string, string>>>>();
            // ProcessResponse is private and static, so it is reached through reflection. The
            // argument array must match its parameter list in order; a rename or a changed
            // signature makes GetMethod return null or Invoke throw.
            typeof(FormsTaskExecutor).GetMethod("ProcessResponse", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { new RetrieveFormFieldsTaskOptions(), new RetrieveFormFieldsTaskResults(), null, map, collections, submission });
            // Collections are keyed by the collection's name; only row 1's value is left.
            Assert.Equal(new[] { "3" }, collections["Items"].Select(row => row.Value["Items\\Qty"]));
        }

        // A process the server does not hold: the task ends with the server's refusal and nothing starts.
        [Fact]
        public void AnUnknownProcessIsNotStarted()
        {
            using (FormsHost forms = new FormsHost(FreePort(), "7", "Leave request"))
            {
                // The host holds only process "7", so id "8" is unknown to it.
                StartFormsProcessTaskOptions start = new StartFormsProcessTaskOptions { BusinessProcessId = "8" };
                start.SetWebService(new WebServiceProperties { ServiceURL = forms.Url });
                using (new Runtime.Server())
                    Assert.ThrowsAny<Exception>(() => new FormsTaskExecutor().Execute(start, new TaskExecutorContext()));
                // No instance was created on the host.
                Assert.Empty(forms.Instances);
            }
        }

        // A submission's attachments as the forms server sends them: each part is stored as a file, and the closing
        // boundary ends the reading.
        [Fact]
        public void ASubmissionsAttachmentIsStored()
        {
            // A fresh GUID-named directory keeps runs from seeing each other's files.
            string directory = Path.Combine(Path.GetTempPath(), "attachments-" + Guid.NewGuid().ToString("N"));
            // One part framed by boundary b1, with bar-separated fields in its Content-Id and a
            // Content-Length of 5 matching "Hello", then the closing boundary with its two
            // trailing dashes.
            byte[] body = Encoding.UTF8.GetBytes("--b1\r\nContent-Id: 5|0|note.txt\r\nContent-Length: 5\r\n\r\nHello\r\n--b1--\r\n");
            // The processor gets the same boundary, the target directory and the body's total
            // length.
            var processor = new Obnevio.Workflow.Runtime.Forms.ResponseProcessor("b1", directory, body.Length);
            processor.RetrieveAndStoreAttachment(new MemoryStream(body));
            // Exactly one stored attachment is expected, so the closing boundary must not be read
            // as a second part.
            FileBookmark stored = Assert.Single(processor.GetDownloadedAttachments());
            using (StreamReader reader = new StreamReader(WFFile.OpenRead(stored.WorkflowPath)))
                Assert.Equal("Hello", reader.ReadToEnd());
            // The directory is deleted through its Windows path, together with the file stored in
            // it.
            using (WindowsFileRef files = new WFDirectoryInfo(directory).GetWindowsFileReference())
                Directory.Delete(files.WindowsPath, true);
        }
    }
}
