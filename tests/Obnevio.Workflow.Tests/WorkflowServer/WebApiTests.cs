/*
 * Starts the management host and then the web API host, publishes a workflow through the
 * management service, and posts to the web API twice. The first post is empty and has no content
 * type; the second is JSON that starts the published workflow. A handler on the workflow's runtime
 * records the instance that completes. The method returns only strings, so the results cross the
 * domain boundary, and the outer test checks them. In finally, the web service is stopped in two
 * steps before the management host is closed.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Operations;
using Obnevio.Workflow.Runtime;
using Obnevio.Workflow.Runtime.Services;
using Obnevio.Workflow.Tests.Runtime;
using Xunit;

namespace Obnevio.Workflow.Tests.WorkflowServer
{
    // The server's web API (WorkflowWebManagementServiceHost, at the test configuration's endpoint) starts a workflow
    // published through the management service from a JSON request; a request without a content type (as the console's
    // "post" sends) is answered and leaves the API up.
    public class WebApiTests
    {
        public class IsolatedRun : MarshalByRefObject
        {
            /// <summary>
            /// Returns three strings: the status code of the refused empty request, the body of the
            /// JSON answer, and the ID of the instance that completed.
            /// </summary>
            public string[] PostToTheWebApi()
            {
                var wcf = new WcfSubsystem(new DefaultCommunicationFactory(), new CustomCommunicationFactory());
                wcf.Create("wcfOperations");
                using (var server = new Server(wcf))
                {
                    var registration = new WorkflowServerRegistration("localhost:19301");
                    var host = ManagementHost.Open(wcf, registration);
                    WorkflowWebManagementServiceHost.StartService();
                    try
                    {
                        // A GUID makes the workflow name unique. The same name then forms part of
                        // the web API URL.
                        string name = "Web" + Guid.NewGuid().ToString("N");
                        int workflowId;
                        using (var connection = new WorkflowConnection(WorkflowApplication.Default, registration, "Web API test"))
                        {
                            connection.Connect();
                            var publish = new OperationCommand(KnownOperation.PublishDefinition);
                            var source = new BinaryFileUpload { FileName = "web.wfx", Content = Encoding.UTF8.GetBytes("<SequentialWorkflowActivityProxy><Name>" + name + "</Name></SequentialWorkflowActivityProxy>") };
                            // The publish result is read from the command's results under the
                            // standard value name. Its WorkflowId selects the runtime to watch.
                            workflowId = ((WorkflowPublishResults)connection.ExecuteCommand(publish, new Dictionary<string, BinaryFileUpload> { { "Source", source } }).Results[WcfOperationResult.ValueName]).WorkflowId;
                        }
                        Guid instanceId = Guid.Empty;
                        var completed = new ManualResetEvent(false);
                        // Subscribed before any request is sent, so a completion cannot be missed.
                        // The instance ID is stored before the event is set, so the waiter reads
                        // it after the set.
                        server.GetWorkflowRuntime(workflowId).WorkflowCompleted += (s, e) => { instanceId = e.WorkflowInstance.InstanceId; completed.Set(); };

                        // The web API listens on port 19300, next to the management host on 19301.
                        // This request has no body and no content type.
                        var bare = (HttpWebRequest)WebRequest.Create("http://localhost:19300/Workflow/api/instances");
                        bare.Method = "POST";
                        bare.ContentLength = 0;
                        // GetResponse throws WebException for an error status, and the exception
                        // is kept so its response code can be read afterwards.
                        var refused = Assert.Throws<WebException>(() => bare.GetResponse().Close());
                        using (var client = new WebClient())
                        {
                            client.Headers[HttpRequestHeader.ContentType] = "application/json";
                            // Posting to the named workflow's instances with a rule name starts an
                            // instance. The answer text is returned for the outer check.
                            string answer = client.UploadString("http://localhost:19300/Workflow/api/workflows/" + name + "/instances", "{\"RuleName\":\"Web rule\"}");
                            // Waits up to 30 seconds for the instance to complete. The handler
                            // also fills instanceId for the result.
                            Assert.True(completed.WaitOne(TimeSpan.FromSeconds(30)));
                            return new[] { ((HttpWebResponse)refused.Response).StatusCode.ToString(), answer, instanceId.ToString() };
                        }
                    }
                    finally
                    {
                        // Stopping is split into StopService and EndStopService, and both run
                        // before the management host closes.
                        WorkflowWebManagementServiceHost.StopService();
                        WorkflowWebManagementServiceHost.EndStopService();
                        host.Close();
                    }
                }
            }
        }

        [Fact]
        public void AJsonRequestStartsTheWorkflowAndOneWithoutContentTypeLeavesTheApiUp()
        {
            // Runs in a server domain named "Web API", and only the returned strings come back.
            string[] result = ManagementHost.InServerDomain<IsolatedRun>("Web API").PostToTheWebApi();
            // The empty body without a content type is read as JSON: no workflow named, answered with a fault.
            Assert.Equal("InternalServerError", result[0]);
            // The answer to the JSON request must name, in an InstanceId element, the same
            // instance the runtime reported as completed.
            Assert.Contains("<InstanceId>" + result[2] + "</InstanceId>", result[1]);
        }
    }
}
