/*
 * Round-trips a root SequenceActivity that carries attached collections and business process
 * options through workflow markup, then checks every value read back. The profile checks tie three
 * identifiers together: the numeric Id, the ProfileId Guid, and the InternalId stored in the
 * process options. The InternalId reference must still resolve to the same profile after reading.
 */
using System.IO;
using System.Linq;
using System.Workflow.Activities;
using System.Workflow.ComponentModel.Serialization;
using System.Xml;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.ComponentModel.BusinessProcess;
using Xunit;

namespace Obnevio.Workflow.Tests.Workflow
{
    // The attached property collections a workflow's root carries in its markup.
    public class AttachedPropertyTests
    {
        /// <summary>
        /// Serialize and Deserialize run on separate serializer instances, so the result depends
        /// only on the markup text. The XmlWriter is disposed before the text is read, so its
        /// output is flushed by then.
        /// </summary>
        private static SequenceActivity RoundTrip(SequenceActivity root)
        {
            StringWriter text = new StringWriter();
            using (XmlWriter writer = XmlWriter.Create(text))
                new WorkflowMarkupSerializer().Serialize(writer, root);
            using (XmlReader reader = XmlReader.Create(new StringReader(text.ToString())))
                return (SequenceActivity)new WorkflowMarkupSerializer().Deserialize(reader);
        }

        [Fact]
        public void CollectionsOnTheRootSurviveTheWorkflowMarkup()
        {
            // The angle brackets in this name check that the markup escapes text and restores it
            // on reading.
            WorkflowConnectionProfile first = new WorkflowConnectionProfile { Id = 4, Name = "Main <repo>" };
            // This negative Id is only checked through the Guid-based lookups below, not through
            // the numeric one.
            WorkflowConnectionProfile second = new WorkflowConnectionProfile { Id = -1, Name = "Archive" };
            WorkflowConnectionProfileCollection profiles = new WorkflowConnectionProfileCollection { first, second };
            EmailServerReferenceCollection servers = new EmailServerReferenceCollection { new EmailServerReference { Id = 9, Name = "smtp", IsDefault = true } };
            SequenceActivity root = new SequenceActivity("Root");
            root.SetValue(WorkflowConnectionProfileCollection.ProfileCollectionProperty, profiles);
            root.SetValue(EmailServerReferenceCollection.EmailServerCollectionProperty, servers);
            // An empty attachment collection is set so the read-back can show that an empty
            // collection is kept, not dropped. Assert.Empty would fail on a missing value.
            root.SetValue(WorkflowAttachmentFileCollection.AttachmentCollectionProperty, new WorkflowAttachmentFileCollection());
            // Two flags are combined so the whole flags value is compared after reading.
            // ConnectionProfileId holds the first profile's InternalId, which parses as a Guid at
            // the end of the test. The %(Entry) text in the milestone must come back unchanged.
            WorkflowBusinessProcessOptions process = new WorkflowBusinessProcessOptions { Enabled = true, Flags = WorkflowBusinessProcessFlags.SetCompletedMilestone | WorkflowBusinessProcessFlags.LinkInstanceToEntry, ConnectionProfileId = first.InternalId, LfProcessId = 12, CompletedMilestone = "Done %(Entry)" };
            root.SetValue(WorkflowBusinessProcessOptions.WorkflowBusinessProcessOptionsProperty, process);

            SequenceActivity read = RoundTrip(root);

            WorkflowConnectionProfileCollection readProfiles = (WorkflowConnectionProfileCollection)read.GetValue(WorkflowConnectionProfileCollection.ProfileCollectionProperty);
            Assert.Equal(new[] { "Main <repo>", "Archive" }, readProfiles.Select(p => p.Name));
            // Looking up by the first profile's ProfileId must still give Id 4, so the Guid
            // survived alongside the numeric Id.
            Assert.Equal(4, readProfiles.GetProfile(first.ProfileId).Id);
            // GetProperty by InternalId and GetProfile by ProfileId must return the very same
            // object for the second profile.
            Assert.Same(readProfiles.GetProperty(second.InternalId), readProfiles.GetProfile(second.ProfileId));
            // DefaultProfile is expected to resolve to the first profile added.
            Assert.Equal("Main <repo>", readProfiles.DefaultProfile.Name);
            EmailServerReference server = ((EmailServerReferenceCollection)read.GetValue(EmailServerReferenceCollection.EmailServerCollectionProperty)).Single();
            Assert.True(server.IsDefault);
            Assert.Equal(9, server.Id);
            Assert.Empty((WorkflowAttachmentFileCollection)read.GetValue(WorkflowAttachmentFileCollection.AttachmentCollectionProperty));
            WorkflowBusinessProcessOptions readProcess = (WorkflowBusinessProcessOptions)read.GetValue(WorkflowBusinessProcessOptions.WorkflowBusinessProcessOptionsProperty);
            Assert.True(readProcess.Enabled);
            Assert.Equal(process.Flags, readProcess.Flags);
            Assert.Equal("Done %(Entry)", readProcess.CompletedMilestone);
            // StartingMilestone was never set, yet it reads back as an empty string rather than
            // null.
            Assert.Equal("", readProcess.StartingMilestone);
            // The process options' profile reference must still find profile Id 4 after the round
            // trip, which links the two attached values.
            Assert.Equal(4, readProfiles.GetProfile(new System.Guid(readProcess.ConnectionProfileId)).Id);
            Assert.Equal(12, readProcess.LfProcessId);
        }
    }
}
