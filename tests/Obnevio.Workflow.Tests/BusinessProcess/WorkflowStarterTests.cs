/*
 * Plays the server side of a workflow start over HTTP. A one-shot HttpListener on loopback reads
 * the posted body with ReadObject, using the request's content type. It answers with a result
 * serialized by DataContractSerializer. A WorkflowStarter posts to the listener's "instances"
 * address. The test then checks the client's response and the request the server received,
 * including the parameters the starter adds ahead of the caller's.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Obnevio.Workflow.BusinessProcess;
using Obnevio.Workflow.Runtime.Services;
using Xunit;

namespace Obnevio.Workflow.Tests.BusinessProcess
{
    // A client starts a workflow by posting the creation request to the server's web management
    // service; the server reads it with its own contract and answers with the new instance.
    public class WorkflowStarterTests
    {
        [Fact]
        public void ServerReadsTheRequestAndClientReadsTheAnswer()
        {
            // Binding to port 0 lets the system pick a free port. The probe is stopped so that
            // HttpListener can take that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string prefix = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();

            using (HttpListener server = new HttpListener())
            {
                server.Prefixes.Add(prefix);
                server.Start();
                // GetContext blocks until a request arrives, so the server side runs on its own
                // task before StartWorkflow is called.
                Task<InstanceCreationData> received = System.Threading.Tasks.Task.Run(() =>
                {
                    HttpListenerContext context = server.GetContext();
                    InstanceCreationData request = context.Request.InputStream.ReadObject<InstanceCreationData>(context.Request.ContentType);
                    // A result whose fault carries status 202 is expected to come back to the
                    // client as Success with this instance id.
                    InstanceCreationResultData result = new InstanceCreationResultData { InstanceId = "I-1", Fault = new APIFault { Status = 202 } };
                    new DataContractSerializer(typeof(InstanceCreationResultData)).WriteObject(context.Response.OutputStream, result);
                    // Closing the response completes it, so the client's call can return.
                    context.Response.Close();
                    return request;
                });

                StartingWorkflowInformation information = new StartingWorkflowInformation
                {
                    InitiatorName = "jo", InitiatorSID = "S-1-5-21-7", EntryID = 42, FullPath = @"\A\B",
                    EntryGuid = "0f8fad5b-d9cb-469f-a165-70867728950e", BusinessProcessId = 3
                };
                StartWorkflowResponse response = new WorkflowStarter(information, new[] { new StartingWorkflowParameter { Name = "Amount", Value = 12 } })
                    .StartWorkflow("Invoice", prefix + "instances");

                Assert.Equal(ResponseErrorCode.Success, response.ResponseErrorCode);
                Assert.Equal("I-1", response.WorkflowInstanceId);
                // Result waits for the server task and gives back the request exactly as the
                // server decoded it.
                InstanceCreationData sent = received.Result;
                Assert.Equal("Invoice", sent.WorkflowName);
                Assert.Equal("Obnevio Client", sent.RuleName);
                Assert.Equal(42, sent.StartingEntry.EntryId);
                Assert.Equal("S-1-5-21-7", sent.Initiator.IntiatorSID);
                // The starter sends three parameters ahead of the caller's, in this order, so the
                // caller's Amount ends up at index 3.
                Assert.Equal(new object[] { "LfBusinessProcessId", "$ESR", "$BP", "Amount" }, sent.ParameterCollection.ConvertAll(p => (object)p.Name).ToArray());
                Assert.Equal(12, sent.ParameterCollection[3].Value);
            }
        }
    }
}
