using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Workflow.Runtime;
using Obnevio.Serialization;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.Activities.Web;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.ComponentModel.Objects;
using Obnevio.Workflow.Runtime;
using Xunit;

namespace Obnevio.Workflow.Tests.Activities
{
    // 001's web request step through the task runtime against HTTP on this machine: the workflow's web service
    // (a server external object) gives the address, the response body becomes a token a later request sends on.
    public class WebRequestTests
    {
        [Fact]
        public void ResponseOfOneRequestIsSentOnByTheNext()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            List<string> requests = new List<string>();
            using (HttpListener listener = new HttpListener())
            {
                listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                listener.Start();
                ThreadPool.QueueUserWorkItem(_ =>
                {
                    while (listener.IsListening)
                    {
                        HttpListenerContext context;
                        try { context = listener.GetContext(); } catch (HttpListenerException) { return; } catch (ObjectDisposedException) { return; }
                        lock (requests) requests.Add(context.Request.HttpMethod + " " + context.Request.Url.PathAndQuery);
                        byte[] body = Encoding.UTF8.GetBytes("pong");
                        context.Response.ContentType = "text/plain";
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                });

                TaskDatabaseSubsystem tasks = new TaskDatabaseSubsystem();
                tasks.Create("workflowTasks");
                using (Runtime.Server server = new Runtime.Server(tasks))
                {
                    string name = "Web" + DateTime.UtcNow.Ticks;
                    WebServiceProperties service = new WebServiceProperties { ServiceURL = "http://127.0.0.1:" + port + "/" };
                    ServerApplication.GetOptions().SetExternalObject(new ExternalObjectData { Name = name, Type = WorkflowExternalObjectType.ServiceReference, Value = service.SaveXml() }, true);
                    WorkflowWebService link = new WorkflowWebService { Id = 1, Name = name };
                    SequentialWorkflow workflow = new SequentialWorkflow { Name = "Workflow" };
                    workflow.SetValue(WorkflowWebServiceCollection.WorkflowWebServiceCollectionProperty, new WorkflowWebServiceCollection { link });
                    workflow.Activities.Add(Request("Ping", link, "ping"));
                    workflow.Activities.Add(Request("Echo", link, "echo?said=%(Ping_Content)"));
                    Assert.IsType<WorkflowCompletedEventArgs>(server.Run(server.Publish(name, workflow)));
                }
            }
            Assert.Equal(new[] { "GET /ping", "GET /echo?said=pong" }, requests);
        }

        private static HttpWebRequestTaskActivity Request(string name, WorkflowWebService service, string path)
        {
            HttpWebRequestProxyOptions options = new HttpWebRequestProxyOptions { WebServiceId = service.InternalId };
            options.WebRequestOptions.HttpMethod = WebRequestHttpMethod.Get;
            options.WebRequestOptions.UrlFragment = path;
            return new HttpWebRequestTaskActivity { Name = name, Options = options };
        }
    }
}
