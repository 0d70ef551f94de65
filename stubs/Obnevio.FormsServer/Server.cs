// Stands in for the forms server (an outside web application, not part of this product's source) as far as the
// workflow's forms activities call its API: a business process is started with the submitted attribute values
// (POST api/BusinessProcess/{id}/Instance, JSON), which makes an instance with its first submission; a
// submission's data is read back as XML (GET api/BusinessProcess/Instance/{instance}/Submission/{submission}); the
// processes are listed (GET api/BusinessProcess/Listing) and a process's definition - its forms, attributes and
// fields, as the server's designer made it - is given (GET api/BusinessProcess/Listing/{id}).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;

namespace Obnevio.FormsServer
{
    [DataContract(Name = "ProcessSubmission")]
    public class Submission
    {
        [DataMember] public SubmittedValue[] SubmissionAttributeData { get; set; }
        [DataMember] public Submitter Submitter { get; set; }
        public DateTime Created { get; set; }
    }

    [DataContract]
    public class SubmittedValue
    {
        [DataMember] public int AttributeId { get; set; }
        [DataMember] public string MemberPath { get; set; }
        [DataMember] public string Value { get; set; }
        [DataMember] public string Type { get; set; }
    }

    [DataContract(Name = "ExternalSubmitter")]
    public class Submitter
    {
        [DataMember] public string SID { get; set; }
        [DataMember] public string Email { get; set; }
        [DataMember] public string FullName { get; set; }
    }

    /// <summary>An instance of a business process and its submissions, numbered from 1 across the server.</summary>
    public class Instance
    {
        public string ProcessId { get; set; }
        public int Id { get; set; }
        public Dictionary<int, Submission> Submissions { get; } = new Dictionary<int, Submission>();
    }

    public sealed class Server : IDisposable
    {
        private static readonly Regex Start = new Regex("^/api/BusinessProcess/([^/]+)/Instance$");
        private static readonly Regex Read = new Regex("^/api/BusinessProcess/Instance/([0-9]+)/Submission/([0-9]+)$");
        private static readonly Regex Definition = new Regex("^/api/BusinessProcess/Listing/([^/]+)$");
        private readonly HttpListener listener = new HttpListener();
        private readonly Thread thread;
        private int lastId;

        /// <summary>Serves at http://localhost:port/ the processes named (id, then name).</summary>
        public Server(int port, params string[] processIdsAndNames)
        {
            for (int i = 0; i + 1 < processIdsAndNames.Length; i += 2)
                Processes[processIdsAndNames[i]] = processIdsAndNames[i + 1];
            this.Url = "http://localhost:" + port + "/";
            this.listener.Prefixes.Add(this.Url);
            this.listener.Start();
            this.thread = new Thread(this.Serve) { IsBackground = true };
            this.thread.Start();
        }

        public string Url { get; private set; }

        public Dictionary<string, string> Processes { get; } = new Dictionary<string, string>();

        public List<Instance> Instances { get; } = new List<Instance>();

        /// <summary>A process's definition by its id: the inner XML of its BusinessProcess element (Forms, Attributes, Fields).</summary>
        public Dictionary<string, string> Definitions { get; } = new Dictionary<string, string>();

        private void Serve()
        {
            while (this.listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = this.listener.GetContext();
                }
                catch (HttpListenerException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                lock (this.Instances)
                {
                    this.Answer(context);
                }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            Match start = Start.Match(path);
            Match read = Read.Match(path);
            Match definition = Definition.Match(path);
            XmlDocument response = null;
            if (context.Request.HttpMethod == "POST" && start.Success && Processes.ContainsKey(start.Groups[1].Value))
            {
                Submission submission = (Submission)new DataContractJsonSerializer(typeof(Submission)).ReadObject(context.Request.InputStream);
                submission.Created = DateTime.UtcNow;
                Instance instance = new Instance { ProcessId = start.Groups[1].Value, Id = ++this.lastId };
                instance.Submissions[++this.lastId] = submission;
                Instances.Add(instance);
                response = new XmlDocument();
                response.LoadXml(string.Format("<Response><InstanceId>{0}</InstanceId><SubmissionId>{1}</SubmissionId></Response>", instance.Id, this.lastId));
            }
            else if (context.Request.HttpMethod == "GET" && read.Success)
            {
                Instance instance = Instances.Find(x => x.Id.ToString(CultureInfo.InvariantCulture) == read.Groups[1].Value);
                Submission submission;
                if (instance != null && instance.Submissions.TryGetValue(int.Parse(read.Groups[2].Value, CultureInfo.InvariantCulture), out submission))
                    response = Data(submission);
            }
            else if (context.Request.HttpMethod == "GET" && path == "/api/BusinessProcess/Listing")
            {
                response = new XmlDocument();
                XmlElement list = (XmlElement)response.AppendChild(response.CreateElement("Response")).AppendChild(response.CreateElement("BusinessProcesses"));
                response.DocumentElement.SetAttribute("Type", "BusinessProcesses");
                foreach (KeyValuePair<string, string> process in Processes)
                {
                    XmlElement item = (XmlElement)list.AppendChild(response.CreateElement("BusinessProcess"));
                    item.SetAttribute("ID", process.Key);
                    item.SetAttribute("Name", process.Value);
                }
            }
            else if (context.Request.HttpMethod == "GET" && definition.Success && Definitions.ContainsKey(definition.Groups[1].Value))
            {
                response = new XmlDocument();
                response.LoadXml("<Response Type=\"BusinessProcess\"><BusinessProcess>" + Definitions[definition.Groups[1].Value] + "</BusinessProcess></Response>");
            }
            if (response == null)
            {
                context.Response.StatusCode = 404;
            }
            else
            {
                byte[] body = Encoding.UTF8.GetBytes(response.OuterXml);
                context.Response.ContentType = "text/xml";
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
            }
            context.Response.Close();
        }

        /// <summary>The submission as the API gives it: who and when, then one dataset element per attribute value.</summary>
        private static XmlDocument Data(Submission submission)
        {
            XmlDocument document = new XmlDocument();
            XmlElement instanceData = (XmlElement)document.AppendChild(document.CreateElement("Response")).AppendChild(document.CreateElement("InstanceData"));
            XmlElement who = (XmlElement)instanceData.AppendChild(document.CreateElement("Submission"));
            string name = submission.Submitter == null ? string.Empty : submission.Submitter.FullName;
            who.SetAttribute("Initiator", name);
            who.SetAttribute("Submitter", name);
            who.SetAttribute("Action", "Submit");
            who.SetAttribute("CreationDate", submission.Created.ToString("s", CultureInfo.InvariantCulture));
            who.SetAttribute("StartDate", submission.Created.ToString("s", CultureInfo.InvariantCulture));
            who.SetAttribute("BPTimeZone", "UTC");
            XmlElement dataset = (XmlElement)instanceData.AppendChild(document.CreateElement("dataset"));
            foreach (SubmittedValue value in submission.SubmissionAttributeData ?? new SubmittedValue[0])
                dataset.AppendChild(document.CreateElement(XmlConvert.EncodeLocalName(value.MemberPath))).InnerText = value.Value ?? string.Empty;
            return document;
        }

        public void Dispose()
        {
            this.listener.Close();
        }
    }
}
