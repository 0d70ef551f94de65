/*
 * Round trips through the workflow serializer. A canvas is saved to a file or to an XmlWriter,
 * then read back with LoadWorkflow or with ReadWorkflowFromXml over an LfXmlTextReader. The same
 * saved text is also read with a plain forward-only XmlReader and with WfxParser, the way a
 * published source is read without loading the workflow. The tests check what comes back: children
 * and their owner, metadata, the editing machine, parameters, and a token list followed by another
 * step. A root that is not a workflow activity is reported through the reader's Errors, with a
 * null result.
 */
using System.IO;
using System.Xml;
using Obnevio.Workflow.ComponentModel;
using Xunit;

namespace Obnevio.Workflow.Tests.Designer
{
    // A workflow file (.wfx) written by the designer and read back by the designer and the server.
    public class WorkflowFileTests
    {
        [Fact]
        public void AWorkflowSavedAndReopenedKeepsItsActivitiesAndMetadata()
        {
            var root = new SequentialWorkflowActivityProxy { DisplayName = "Order approval" };
            root.Description.Description = "Routes orders";
            // The canvas is built over the root before the child and the metadata are added. Those
            // later changes leave it Modified, and SaveWorkflow clears that flag.
            var workflow = new SequentialWorkflowCanvas(root);
            var step = new CompositeActivityProxyEx { DisplayName = "Review" };
            root.AddChild(step);
            // The server object id, 42, is stored in the root's metadata and must come back as 42.
            // The 0 passed when reading is the default.
            root.MetadataStore.SetMetadataItem(CanvasMetadataItem.ServerObjectId, 42);
            Assert.True(workflow.Modified);

            string file = Path.GetTempFileName();
            try
            {
                WorkflowSerializer.Instance.SaveWorkflow(workflow, file, true);
                Assert.False(workflow.Modified);

                // The server takes name and description from the file without loading it.
                using (XmlReader reader = XmlReader.Create(file))
                {
                    // The reads only move forward: to the root element, to its first Name
                    // descendant, then to the next Description. So Name must come before
                    // Description in the file.
                    Assert.True(reader.ReadToFollowing("SequentialWorkflowActivityProxy"));
                    Assert.True(reader.ReadToDescendant("Name"));
                    Assert.Equal("Order approval", reader.ReadString());
                    Assert.True(reader.ReadToFollowing("Description"));
                    Assert.Equal("Routes orders", reader.ReadString());
                }

                IWorkflow reopened = WorkflowSerializer.Instance.LoadWorkflow(file);
                var reopenedRoot = (SequentialWorkflowActivityProxy)reopened.RootActivity;
                Assert.Equal("Order approval", reopened.WorkflowName);
                Assert.Equal("Review", Assert.Single(reopenedRoot.Children).DisplayName);
                // Reopened children point back to the reopened workflow, not to the one that was
                // saved.
                Assert.Same(reopened, reopenedRoot.Children[0].Workflow);
                Assert.Equal(42, reopenedRoot.MetadataStore.GetMetadataItem(CanvasMetadataItem.ServerObjectId, 0));
                // Saving records this machine's name as the editor in the current version of the
                // history.
                Assert.Equal(System.Environment.MachineName, reopenedRoot.MetadataStore.VersionHistory.CurrentVersion.EditorMachine);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void TheParametersOfAWorkflowGoToTheServerAndComeBackWithTheFile()
        {
            var root = new SequentialWorkflowActivityProxy { DisplayName = "Invoice" };
            // The parameter is InOut and multivalued, with two values and one source name.
            var parameter = new WorkflowParameter { TokenName = "Amount", Style = ParameterStyle.InOut, IsMultivalued = true, Value = new[] { "1", "2" }, SourceNames = new[] { "Total" } };
            root.Parameters = new ParameterCollection(new[] { parameter }, true);
            var text = new StringWriter();
            using (XmlWriter writer = XmlWriter.Create(text))
                WorkflowSerializer.Instance.SaveWorkflow(new SequentialWorkflowCanvas(root), writer, false);

            // The server reads them from the published source.
            var read = Assert.Single(Obnevio.Workflow.ComponentModel.Parser.WfxParser.CreateFromSource(text.ToString()).GetParameters());
            Assert.Equal(new object[] { "Amount", ParameterStyle.InOut, true }, new object[] { read.TokenName, read.Style, read.IsMultivalued });
            Assert.Equal(new[] { "1", "2" }, read.GetValues());
            Assert.Equal(new[] { "Total" }, read.GetSourceNames());

            using (var reader = new Obnevio.Serialization.LfXmlTextReader(new StringReader(text.ToString())))
            {
                // Read back through the serializer, the collection must both set outputs through
                // tokens and report input parameters, with the two values in their order.
                var reopened = (IParameterizedWorkflow)WorkflowSerializer.Instance.ReadWorkflowFromXml(reader).RootActivity;
                Assert.True(reopened.Parameters.SetOutputValuesViaTokens);
                Assert.True(reopened.Parameters.HasInputParameters(false, true));
                Assert.Equal(new[] { "1", "2" }, Assert.Single(reopened.Parameters).Value);
            }
        }

        // A step whose options end in a list (Track Tokens naming its tokens) reads the list's end tag and the steps after it.
        [Fact]
        public void ATrackTokensStepNamingTokensIsReopenedWithThem()
        {
            var root = new SequentialWorkflowActivityProxy { DisplayName = "Audit" };
            var track = new Obnevio.Workflow.Activities.Tracking.TrackTokenActivityProxy { DisplayName = "Track" };
            track.Options.Tokens.AddRange(new[] { "Amount", "Customer" });
            root.AddChild(track);
            // The Review step after the track step shows that reading went on past the token list.
            root.AddChild(new CompositeActivityProxyEx { DisplayName = "Review" });
            var text = new StringWriter();
            using (XmlWriter writer = XmlWriter.Create(text))
                WorkflowSerializer.Instance.SaveWorkflow(new SequentialWorkflowCanvas(root), writer, false);

            using (var reader = new Obnevio.Serialization.LfXmlTextReader(new StringReader(text.ToString())))
            {
                var reopened = (SequentialWorkflowActivityProxy)WorkflowSerializer.Instance.ReadWorkflowFromXml(reader).RootActivity;
                // The reader must have logged no errors at all, fatal or not.
                Assert.Empty(reader.Errors);
                Assert.Equal(new[] { "Amount", "Customer" }, ((Obnevio.Workflow.Activities.Tracking.TrackTokenActivityProxy)reopened.Children[0]).Options.Tokens);
                Assert.Equal("Review", reopened.Children[1].DisplayName);
            }
        }

        [Fact]
        public void AFileWhoseRootIsNoWorkflowActivityIsAFatalError()
        {
            using (var reader = new Obnevio.Serialization.LfXmlTextReader(new StringReader("<Invoice/>")))
            {
                // An unknown root gives a null workflow and leaves exactly one error, marked
                // fatal.
                Assert.Null(WorkflowSerializer.Instance.ReadWorkflowFromXml(reader));
                Assert.True(Assert.Single(reader.Errors).IsFatal);
            }
        }
    }
}
