/*
 * Exercises the SharePoint list item tasks against a temporary site folder in three ways. The task
 * executor is run directly on options, a designed workflow is published and run in another
 * application domain, and the designer reads lists through a workflow server over WCF. Each test
 * instance gets its own folder under the temp path, which Dispose deletes. A Lists object pointed
 * at that folder creates the Tasks list, and Rows reads the list's items back as row elements.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Xml;
using Obnevio.Serialization;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.Activities.SharePoint;
using Obnevio.Workflow.Activities.SharePoint.Runtime;
using Obnevio.Workflow.Activities.SharePoint.Server;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.ComponentModel.Objects;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Objects;
using Obnevio.Workflow.Objects.SharePoint;
using Obnevio.Workflow.Operations;
using Microsoft.IdentityModel.Tokens;
using Obnevio.Workflow.Runtime;
using Obnevio.Workflow.Runtime.Systems.Tasks;
using Xunit;

namespace Obnevio.Workflow.Tests.SharePoint
{
    // The SharePoint list item activities' tasks: an item made in a folder of a list, its values as SharePoint
    // takes them (yes as TRUE, a percentage of 50 as 0.5), then deleted, by the SharePoint task executor through
    // the site folder that stands in for the server.
    public class SharePointItemTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder and no two
        /// tests share a site.
        /// </summary>
        private readonly string site = Path.Combine(Path.GetTempPath(), "sharepoint-test-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // Deleted recursively with its contents; the check covers tests that never created the
            // folder.
            if (Directory.Exists(site))
                Directory.Delete(site, true);
        }

        private static SharePointFieldActivityData Field(string name, SharePointColumnType type, string value)
        {
            SharePointFieldActivityData field = new SharePointFieldActivityData { Name = name, FieldType = type };
            // Each field carries a single value.
            field.Data = new[] { value };
            return field;
        }

        [Fact]
        public void CreatesAnItemInAFolderOfTheListAndDeletesIt()
        {
            // The site folder's file URI serves as the service URL.
            WebServiceProperties web = new WebServiceProperties { ServiceURL = new Uri(site).AbsoluteUri };
            Lists lists = new Lists { Url = web.ServiceURL + "/_vti_bin/Lists.asmx" };
            lists.AddList("Tasks", string.Empty, 100);
            CreateSharePointListItemTaskOptions create = new CreateSharePointListItemTaskOptions { ServerName = "Intranet" };
            create.ProxyOptions.ListName = "Tasks";
            // ows_FileDirRef later shows this folder under the list name, with the backslash
            // turned into a slash.
            create.ProxyOptions.Folder = @"2027\Q1";
            create.ProxyOptions.FieldData.Add(Field("Title", SharePointColumnType.Text, "Review contract"));
            create.ProxyOptions.FieldData.Add(Field("Done", SharePointColumnType.Boolean, "Yes"));
            SharePointFieldActivityData progress = Field("Progress", SharePointColumnType.Number, "50");
            // With the Percentage flag, the value 50 is stored as 0.5.
            progress.SetFlag(SharePointFieldValueFlags.Percentage, true);
            create.ProxyOptions.FieldData.Add(progress);
            create.SetWebService(web);

            // The executor runs the options outside any workflow, with an empty
            // TaskExecutorContext.
            TaskResult created = (TaskResult)new SharePointActivityTaskExecutor().Execute(create, new TaskExecutorContext());

            Assert.Empty(created.Warnings);
            // The create task's first result carries a reference whose ListItemId matches the
            // row's ows_ID.
            SharePointListItemReference item = ((CreateSharePointListItemTaskResult)created.Results[0]).Reference;
            XmlElement row = Rows(lists).Single(r => r.GetAttribute("ows_ID") == item.ListItemId);
            Assert.Equal("Review contract", row.GetAttribute("ows_Title"));
            Assert.Equal("TRUE", row.GetAttribute("ows_Done"));
            Assert.Equal("0.5", row.GetAttribute("ows_Progress"));
            Assert.Equal("Tasks/2027/Q1", row.GetAttribute("ows_FileDirRef"));

            // The delete task needs only the reference from the create task and the same web
            // service.
            DeleteSharePointListItemTaskOptions delete = new DeleteSharePointListItemTaskOptions { ListItem = item };
            delete.SetWebService(web);
            TaskResult deleted = (TaskResult)new SharePointActivityTaskExecutor().Execute(delete, new TaskExecutorContext());

            Assert.True(((DeleteSharePointListItemTaskResult)deleted.Results[0]).DeletedItem);
            Assert.DoesNotContain(Rows(lists), r => r.GetAttribute("ows_ID") == item.ListItemId);
        }

        /// <summary>
        /// MarshalByRefObject lets the test call this object from another application domain; only
        /// a plain string array comes back.
        /// </summary>
        public class IsolatedRun : MarshalByRefObject
        {
            /// <summary>The titles of the list's items after the run.</summary>
            public string[] CreateTwoAndDeleteOne(string site)
            {
                using (DesignedRun run = new DesignedRun(19208))
                {
                    Lists lists = new Lists { Url = new Uri(site).AbsoluteUri + "/_vti_bin/Lists.asmx" };
                    lists.AddList("Tasks", string.Empty, 100);
                    // The server's web service setting of the site, which the workflow's web service names.
                    ServerApplication.GetOptions().SetExternalObject(new ExternalObjectData { Name = run.Name, Type = WorkflowExternalObjectType.ServiceReference, Value = new WebServiceProperties { ServiceURL = new Uri(site).AbsoluteUri }.SaveXml() });
                    WorkflowWebService service = new WorkflowWebService { Name = run.Name };
                    CreateSharePointListItemActivityProxy review = new CreateSharePointListItemActivityProxy { DisplayName = "Review" };
                    CreateSharePointListItemActivityProxy keep = new CreateSharePointListItemActivityProxy { DisplayName = "Keep" };
                    DeleteSharePointListItemActivityProxy remove = new DeleteSharePointListItemActivityProxy { DisplayName = "Remove" };
                    LfSequentialWorkflowProxy designed = run.Design(review, keep, remove);
                    designed.GetWebServices(true).Add(service);
                    foreach (CreateSharePointListItemActivityProxy create in new[] { review, keep })
                    {
                        // Both create steps use the one web service by its internal id and write a
                        // Title made of their display name plus "contract".
                        create.WebServiceId = service.InternalId;
                        create.Options.ListName = "Tasks";
                        create.Options.FieldData.Add(new SharePointFieldProxyData { Name = "Title", FieldType = SharePointColumnType.Text, Data = new[] { create.DisplayName + " contract" } });
                    }
                    // The item to delete is the one the first step made.
                    remove.SetBinding(DeleteSharePointListItemActivityProxy.ListItemPropertyName, new ActivityBindingProxy(review, CreateSharePointListItemActivity.ListItemPropertyName));
                    run.Complete(designed, null);
                    // Titles of the rows left after the run; the test expects only "Keep
                    // contract".
                    return Rows(lists).Select(r => r.GetAttribute("ows_Title")).ToArray();
                }
            }
        }

        // Create steps made in the designer (their server one of the workflow's web services) and a delete step bound to
        // the first one's item, published through the server's compiler and run: the second item stays in the list.
        [Fact]
        public void DesignedStepsCreateItemsAndDeleteOneOfThem()
        {
            Assert.Equal(new[] { "Keep contract" }, ManagementHost.InServerDomain<IsolatedRun>("SharePoint").CreateTwoAndDeleteOne(site));
        }

        // The designer (the create step's dialog and validator) reads the site's lists and a list's fields through the
        // workflow server, which reads them from the site: a list has its required Title field.
        [Fact]
        public void TheDesignerReadsAListsFieldsThroughTheWorkflowServer()
        {
            string serviceName = "SharePointLists" + DateTime.UtcNow.Ticks;
            new Lists { Url = new Uri(site).AbsoluteUri + "/_vti_bin/Lists.asmx" }.AddList("Tasks", string.Empty, 100);
            // Created before the Server so that it starts with the server's other subsystems.
            var wcf = new WcfSubsystem(new DefaultCommunicationFactory(), new CustomCommunicationFactory());
            wcf.Create("wcfOperations");
            using (new Runtime.Server(wcf))
            {
                ServerApplication.GetOptions().SetExternalObject(new ExternalObjectData { Name = serviceName, Type = WorkflowExternalObjectType.ServiceReference, Value = new WebServiceProperties { ServiceURL = new Uri(site).AbsoluteUri }.SaveXml() });
                // Port 0 makes the operating system pick a free port. The listener stops right
                // after the port is read so the management host can bind it.
                TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                var registration = new WorkflowServerRegistration("localhost:" + ((IPEndPoint)listener.LocalEndpoint).Port);
                listener.Stop();
                // Closed in the finally block, even when an assertion fails, before the Server is
                // disposed.
                var host = ManagementHost.Open(wcf, registration);
                try
                {
                    using (var connection = new WorkflowConnection(WorkflowApplication.Default, registration, "SharePoint test"))
                    {
                        connection.Connect();
                        WebServiceReference reference = connection.Settings.WebServices.GetItem(serviceName);
                        connection.Settings.WebServices.TestServiceReference(reference.GetWebServiceOptions());
                        SharePointServer server = new SharePointServer(connection, reference);
                        // The site holds only the Tasks list added above.
                        Assert.Equal("Tasks", Assert.Single(server.GetSharePointLists()).Title);
                        // A new list offers only Title for creation, and it is marked required.
                        SharePointListField title = Assert.Single(server.GetList("Tasks").GetAllFieldsForCreation());
                        Assert.Equal(SharePointColumnType.Text, title.Type);
                        Assert.True(title.HasAttribute(SharePointListFieldAttributes.Required));
                    }
                }
                finally
                {
                    host.Close();
                }
            }
        }

        private static XmlElement[] Rows(Lists lists)
        {
            // Rows are matched by local name so the XPath ignores the namespace of the returned
            // XML.
            return lists.GetListItems("Tasks", string.Empty, null, null, string.Empty, null, null).SelectNodes("//*[local-name()='row']").Cast<XmlElement>().ToArray();
        }
    }
}
