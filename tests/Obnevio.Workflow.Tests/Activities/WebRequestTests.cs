/*
 * Starts an HttpListener on the loopback address, runs a designed workflow of two GET requests
 * against it, and returns what the listener received. A pool thread answers every request with a
 * session cookie and the body pong, recording each request's method, path and query, and Cookie
 * header. The first step's content token feeds the second step's URL, and its output cookies are
 * bound to the second step's input cookies. The fact expects the login request to carry no cookie
 * and the fetch to carry both pong and the cookie.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading;
using Obnevio.Serialization;
using Obnevio.Workflow.Activities.Web;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.ComponentModel.Objects;
using Obnevio.Workflow.Runtime;
using Xunit;

namespace Obnevio.Workflow.Tests.Activities
{
    // 001's web request step published through the server against HTTP on this machine: the workflow's web service (a
    // server external object) gives the address; the response body becomes a token that the next request sends on, with
    // the cookies of the first, which its cookie binding to the first step names.
    public class WebRequestTests
    {
        public class IsolatedRun : MarshalByRefObject
        {
            /// <summary>The requests the HTTP server received, each with its Cookie header.</summary>
            public string[] LoginAndFetch()
            {
                // Shared with the pool thread, so every access takes a lock on it.
                var requests = new List<string>();
                using (var listener = new HttpListener())
                using (DesignedRun run = new DesignedRun(19103))
                {
                    listener.Prefixes.Add("http://127.0.0.1:19102/");
                    listener.Start();
                    ThreadPool.QueueUserWorkItem(_ =>
                    {
                        while (listener.IsListening)
                        {
                            HttpListenerContext context;
                            // GetContext throws one of these once the listener stops or is
                            // disposed at the end of the using block, which ends the loop and the
                            // thread.
                            try { context = listener.GetContext(); } catch (HttpListenerException) { return; } catch (ObjectDisposedException) { return; } catch (InvalidOperationException) { return; }
                            lock (requests) requests.Add(context.Request.HttpMethod + " " + context.Request.Url.PathAndQuery + " " + context.Request.Headers["Cookie"]);
                            // Every response sets session=abc, so only a request made after a
                            // response can carry it.
                            context.Response.AppendHeader("Set-Cookie", "session=abc; Path=/");
                            byte[] body = Encoding.UTF8.GetBytes("pong");
                            context.Response.ContentType = "text/plain";
                            context.Response.OutputStream.Write(body, 0, body.Length);
                            context.Response.Close();
                        }
                    });

                    WebServiceProperties service = new WebServiceProperties { ServiceURL = "http://127.0.0.1:19102/" };
                    // Stores the web service as an external object named after the run; the
                    // returned id ties the workflow's web service entry to it.
                    int id = ServerApplication.GetOptions().SetExternalObject(new ExternalObjectData { Name = run.Name, Type = WorkflowExternalObjectType.ServiceReference, Value = service.SaveXml() }, true);
                    WorkflowWebService link = new WorkflowWebService { Id = id, Name = run.Name };
                    HttpWebRequestActivityProxy login = Request("Login", link, "login");
                    // %(Login_Content) is the first step's response body, so this path becomes
                    // fetch?said=pong.
                    HttpWebRequestActivityProxy fetch = Request("Fetch", link, "fetch?said=%(Login_Content)");
                    var designed = run.Design(login, fetch);
                    // The web service link and the cookie binding are both added after Design and
                    // before Complete.
                    designed.GetWebServices(true).Add(link);
                    fetch.SetBinding(HttpWebRequestActivityProxy.InputCookiesPropertyName, new ActivityBindingProxy(login, HttpWebRequestActivityProxy.OutputCookiesPropertyName));
                    run.Complete(designed, null);
                }
                // Read after the run ends; by then the listener is disposed, which stops the
                // thread.
                lock (requests)
                    return requests.ToArray();
            }

            private static HttpWebRequestActivityProxy Request(string name, WorkflowWebService service, string path)
            {
                HttpWebRequestActivityProxy request = new HttpWebRequestActivityProxy { DisplayName = name, WebServiceId = service.InternalId };
                request.WebRequestOptions.HttpMethod = WebRequestHttpMethod.Get;
                request.WebRequestOptions.UrlFragment = path;
                return request;
            }
        }

        [Fact]
        public void ResponseAndCookiesOfOneRequestAreSentOnByTheNext()
        {
            // The first entry ends with a blank because the login request has no Cookie header.
            Assert.Equal(new[] { "GET /login ", "GET /fetch?said=pong session=abc" }, ManagementHost.InServerDomain<IsolatedRun>("Web").LoginAndFetch());
        }
    }
}
