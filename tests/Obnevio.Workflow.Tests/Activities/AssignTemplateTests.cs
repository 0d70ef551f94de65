using System;
using System.Collections.Generic;
using System.Linq;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime;
using Obnevio.Connection;
using Obnevio.RepositoryServer;
using Activity = System.Workflow.ComponentModel.Activity;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.Activities.AssignTemplate;
using Obnevio.Workflow.Activities.AssignTemplate.UI;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.ComponentModel.Compiler;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Database;
using Obnevio.Workflow.Runtime;
using Obnevio.Workflow.Tests.UI;
using Obnevio.Workflow.UI;
using Xunit;

namespace Obnevio.Workflow.Tests.Activities
{
    // The assign-template step as the designer makes it: its field values edited in the field-values control (the
    // field's definition read from the repository through the workflow's profile), published and run on an entry.
    public class AssignTemplateTests : IClassFixture<EditControlTests.Display>
    {
        [Fact]
        public void ValueTypedForATemplateFieldIsAssignedWithTheTemplate()
        {
            string name = "Assign" + Guid.NewGuid().ToString("N");
            var repository = Obnevio.RepositoryServer.Server.Open("localhost").CreateRepository(name, "admin", "secret");
            repository.AddField("Customer", 1);
            repository.AddTemplate("Invoice", "Customer");
            Entry entry = repository.Create(null, repository.Root, "Bill", EntryKind.Document, false);
            WorkflowConnectionProfile link = new WorkflowConnectionProfile { Name = name, ProfileId = Guid.NewGuid() };
            LfSequentialWorkflowProxy designed = new LfSequentialWorkflowProxy { DisplayName = "Billing" };
            designed.GetProfiles(true).Add(link);
            AssignTemplateActivityProxy assign = new AssignTemplateActivityProxy { DisplayName = "Assign", ProfileId = link.ProfileId };
            assign.Template = new TemplateProxyOptions { Action = AssignTemplateAction.AssignByName, TemplateName = "Invoice" };
            designed.AddChild(assign);

            TaskDatabaseSubsystem tasks = new TaskDatabaseSubsystem();
            tasks.Create("workflowTasks");
            using (Runtime.Server server = new Runtime.Server(tasks))
            {
                ServerApplication.GetOptions().SetExternalObject(new ExternalObjectData { Name = name, Type = WorkflowExternalObjectType.ConnectionProfile,
                    Value = new ConnectionProfile(name, "localhost", name, "admin", "secret").ToXML() });
                using (EditFieldValuesControl fields = new EditFieldValuesControl { Activity = assign })
                {
                    fields.FieldValues = new List<FieldValue> { new FieldValue(new FieldDefinition("Customer"), new string[0], false) };
                    All(fields).OfType<TextFieldControl>().Single().Text = "Acme";
                    assign.FieldData = fields.FieldValues;
                }
                Assert.Equal(new[] { "Acme" }, assign.FieldData.Single().Value);

                Activity workflow = new ProxyPublisher().Publish(designed);
                workflow.SetValue(WorkflowConnectionProfileCollection.ProfileCollectionProperty, new WorkflowConnectionProfileCollection { link });
                WorkflowEventArgs finished = server.Run(server.Publish(name, workflow), new Dictionary<string, object> { { "LfEntryId", entry.Id } });
                Assert.True(finished is WorkflowCompletedEventArgs, (finished as WorkflowTerminatedEventArgs)?.Exception?.ToString());
            }
            Assert.Equal(repository.GetTemplate("Invoice").Id, entry.TemplateId);
            Assert.Equal(new object[] { "Acme" }, entry.Fields["Customer"]);
        }

        internal static IEnumerable<System.Windows.Forms.Control> All(System.Windows.Forms.Control parent)
        {
            return parent.Controls.Cast<System.Windows.Forms.Control>().SelectMany(child => new[] { child }.Concat(All(child)));
        }
    }
}
