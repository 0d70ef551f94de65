/*
 * Each test turns an options object into XML text with Write, reopens that text with Reader, reads
 * it back and compares fields with what was written. Besides plain round trips, the tests pin down
 * what reading gives for bad input: unparsable or unknown attribute values, missing attributes,
 * empty or absent lists, null objects and an element of the wrong name. The last test checks the
 * compressed binary form of annotation properties instead of XML.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using Obnevio.Serialization;
using Obnevio.Workflow.Activities.Annotations;
using Obnevio.Workflow.Activities.FindEntry;
using Obnevio.Workflow.Activities.FindEntry.Runtime;
using Obnevio.Workflow.Activities.RecordsManagement;
using Xunit;
using static Obnevio.Workflow.Activities.RecordsManagement.RecordsManagementCutoffInstructionOptions;

namespace Obnevio.Workflow.Tests.Serialization
{
    // Options classes written through XmlUtility and read back by their own ReadXml.
    public class XmlSerializationTests
    {
        private static string Write(System.Action<XmlWriter> write)
        {
            StringBuilder xml = new StringBuilder();
            // The writer is disposed before ToString so everything it has buffered is flushed into
            // the builder first.
            using (XmlWriter writer = XmlUtility.CreateXmlWriter(xml, false))
                write(writer);
            return xml.ToString();
        }

        private static XmlReader Reader(string xml)
        {
            // Fragment conformance lets the input hold several top-level elements, as when a test
            // appends <Next/> after the written element.
            XmlReader reader = XmlReader.Create(new StringReader(xml), new XmlReaderSettings { ConformanceLevel = ConformanceLevel.Fragment });
            // MoveToContent puts the reader on the first element, which is where ReadXml and
            // ReadList expect to start.
            reader.MoveToContent();
            return reader;
        }

        private static CutoffInstructionInfo Sample(int id)
        {
            // The name holds a '<', so the round trip also checks that it is escaped on writing
            // and restored on reading.
            return new CutoffInstructionInfo { Id = id, Name = "Close <year>", Description = "", RetentionType = RARetentionType.Time, Interval = 3, TriggerAction = RARetentionTriggerAction.Transfer, TriggerLocationId = 12 };
        }

        [Fact]
        public void OptionsClassReadsBackWhatItWrote()
        {
            string xml = Write(w => Sample(7).WriteXml(w, null));
            CutoffInstructionInfo read = new CutoffInstructionInfo();
            // The trailing <Next/> shows whether ReadXml consumes exactly its own element:
            // afterwards the reader should sit on Next.
            XmlReader reader = Reader(xml + "<Next/>");
            read.ReadXml(reader, null, null);

            Assert.Equal("Next", reader.Name);
            Assert.Equal(7, read.Id);
            Assert.Equal("Close <year>", read.Name);
            Assert.Equal(RARetentionType.Time, read.RetentionType);
            Assert.Equal(RARetentionTriggerAction.Transfer, read.TriggerAction);
            Assert.Equal(3, read.Interval);
            Assert.Equal(12, read.TriggerLocationId);
        }

        [Fact]
        public void MissingOrUnreadableValuesGiveTheDefaultsAndAnotherElementThrows()
        {
            // Reading into Sample(5) rather than a new object shows that values absent from the
            // XML are reset, not kept from before.
            CutoffInstructionInfo read = Sample(5);
            // 'x7' is no number, 'Sometimes' is no RetentionType, and Name and TriggerAction are
            // missing; only Interval='4' is readable.
            read.ReadXml(Reader("<CutoffInstructionInfo Id='x7' RetentionType='Sometimes' Interval='4'></CutoffInstructionInfo>"), null, null);

            Assert.Equal(0, read.Id);
            Assert.Equal(RARetentionType.Unknown, read.RetentionType);
            Assert.Equal(RARetentionTriggerAction.None, read.TriggerAction);
            Assert.Equal(string.Empty, read.Name);
            Assert.Equal(4, read.Interval);
            // An element of another name makes ReadXml throw rather than skip it.
            Assert.Throws<XmlException>(() => read.ReadXml(Reader("<Other/>"), null, null));
        }

        [Fact]
        public void ListsAndNullObjectsKeepTheirShape()
        {
            string xml = Write(w =>
            {
                w.WriteStartElement("Options");
                XmlUtility.WriteList(w, new List<CutoffInstructionInfo> { Sample(1), Sample(2) }, "Items", null);
                XmlUtility.WriteList(w, new List<CutoffInstructionInfo>(), "None", null);
                XmlUtility.WriteNullableObject(w, null, null, "CutoffInstructionInfo");
                // The null object and the Sample(3) object are written under the same element
                // name, so only their content tells them apart.
                XmlUtility.WriteNullableObject(w, null, Sample(3), "CutoffInstructionInfo");
                w.WriteEndElement();
            });
            XmlReader reader = Reader(xml);
            // The reader is forward-only, so the reads below must come in the same order as the
            // writes.
            reader.ReadStartElement("Options");

            List<CutoffInstructionInfo> items = XmlUtility.ReadList<CutoffInstructionInfo>(reader, "Items", null, null);
            Assert.Equal(new[] { 1, 2 }, items.ConvertAll(i => i.Id));
            Assert.Empty(XmlUtility.ReadList<CutoffInstructionInfo>(reader, "None", null, null));
            // Nothing named Absent was written; passing false makes the missing list read as empty
            // instead of throwing.
            Assert.Empty(XmlUtility.ReadList<CutoffInstructionInfo>(reader, "Absent", null, null, false));
            // The null object written first reads back as null, and the next read gets the object
            // with Id 3.
            Assert.Null(XmlUtility.ReadNullableObject<CutoffInstructionInfo>(reader, null, null, "CutoffInstructionInfo"));
            Assert.Equal(3, XmlUtility.ReadNullableObject<CutoffInstructionInfo>(reader, null, null, "CutoffInstructionInfo").Id);
            reader.ReadEndElement();
            // A reader on an element not named Items makes ReadList throw.
            Assert.Throws<XmlException>(() => XmlUtility.ReadList<CutoffInstructionInfo>(Reader("<Other/>"), "Items", null, null));
        }

        // Search options with a plain query (the legacy layout: query, output path, shortcut choice) read back as written.
        [Fact]
        public void SearchOptionsOfAPlainQueryReadBack()
        {
            SearchTaskOptions written = new SearchTaskOptions { Query = "{LF:Name=\"Invoice*\"}", WorkflowPath = "Results\\Invoices", ResolveShortcuts = true };
            SearchTaskOptions read = new SearchTaskOptions();
            read.ReadXml(Reader(Write(w => written.WriteXml(w, null))), null, null);

            Assert.Equal(written.Query, read.Query);
            Assert.Equal(written.WorkflowPath, read.WorkflowPath);
            Assert.True(read.ResolveShortcuts);
        }

        // Search options of an advanced query read back its query and its shortcut choice, which the search reads.
        [Fact]
        public void SearchOptionsOfAnAdvancedQueryReadBack()
        {
            SearchTaskOptions written = new SearchTaskOptions { QueryParams = new AdvancedQuery("{LF:Name=\"Invoice*\"}", true), ResolveShortcuts = true, WorkflowPath = "Results\\Invoices" };
            SearchTaskOptions read = new SearchTaskOptions();
            read.ReadXml(Reader(Write(w => written.WriteXml(w, null))), null, null);

            Assert.Equal("{LF:Name=\"Invoice*\"}", read.QueryParams.Query);
            Assert.Equal(written.WorkflowPath, read.WorkflowPath);
            Assert.True(read.ResolveShortcuts);
        }

        // The annotation properties are [Serializable]; their binary form (BinarySerialize, as persisted values are) reads back.
        [Fact]
        public void AnnotationPropertiesReadBackFromTheirBinaryForm()
        {
            AnnotationProperties properties = new AnnotationProperties { Text = "Approved", Color = System.Drawing.Color.Red, Opacity = 100 };
            // Disposing the stream after the read is enough, since deserialization finishes inside
            // the assertion.
            using (MemoryStream stream = BinarySerialize.SerializeToCompressedMemoryStream(properties))
                Assert.True(properties.Equals(stream.DeserializeCompressedMemoryStream<AnnotationProperties>()));
        }
    }
}
