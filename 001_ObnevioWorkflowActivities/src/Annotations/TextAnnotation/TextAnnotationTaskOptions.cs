/*
 * Settings for one text annotation task: the profile, the target entry and the annotation options,
 * with GetModule naming TextAnnotationTaskModule as the code that runs them. WriteXml nests the
 * three parts inside a TextAnnotationTaskOptions element, and ReadXml reads them back in the same
 * order, so the order of the calls in the two methods must stay matched.
 */
using System;
using System.ComponentModel.Design;

using Obnevio.Connection.Lfso;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Activities.Annotations.UI;


namespace Obnevio.Workflow.Activities.Annotations.TextAnnotation
{
    public sealed class TextAnnotationTaskOptions : IObnevioTaskOptions, ITaskOptionsSerialize
    {
        public const string XmlElementName = "TextAnnotationTaskOptions";
        public Type GetModule()
        {
            return typeof(TextAnnotationTaskModule);
        }

        
        public string ElementName
        {
            get { return XmlElementName; }
        }

        public ObnevioTaskProfile Profile { get; set; } = new ObnevioTaskProfile();

        public ObnevioTaskEntry Entry { get; set; } = new ObnevioTaskEntry();

        public TextAnnotationOptions Options { get; set; } = new TextAnnotationOptions();

        public void WriteXml(System.Xml.XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            this.Profile.WriteXml(writer, provider);
            this.Entry.WriteXml(writer, provider);
            this.Options.WriteXml(writer, provider);
            writer.WriteEndElement();
        }

        public void ReadXml(System.Xml.XmlReader reader, Version version, IServiceProvider provider)
        {
            // The reader must already be on the TextAnnotationTaskOptions start element, otherwise
            // nothing is read. Read steps into the element's content, each part then consumes its
            // own element, and ReadEndElement consumes the closing tag.
            if (reader.Name == TextAnnotationTaskOptions.XmlElementName)
            {
                reader.Read();
                this.Profile.ReadXml(reader, null, provider);
                this.Entry.ReadXml(reader, null, provider);
                this.Options.ReadXml(reader, null, provider);
                reader.ReadEndElement();
            }
        }
    }
}
