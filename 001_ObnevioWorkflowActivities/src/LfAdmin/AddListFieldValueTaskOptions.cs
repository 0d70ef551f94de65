/*
 * Pairs the list-field settings with a task profile and names AddListFieldValueTaskModule as the
 * type that executes them. It serializes both inside one AddListFieldValueTaskOptions element.
 */
using System;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Serialization;
using System.Xml;

namespace Obnevio.Workflow.Activities.LfAdmin
{
    public class AddListFieldValueTaskOptions : IObnevioTaskOptions, ITaskOptionsSerialize
    {
        public const string XmlElementName = "AddListFieldValueTaskOptions";

        private AddListFieldValueOptions options = new AddListFieldValueOptions();
        private ObnevioTaskProfile profile = new ObnevioTaskProfile();

        public string ElementName
        {
            get { return XmlElementName; }
        }

        public AddListFieldValueOptions Options
        {
            get { return this.options; }
            set { this.options = value; }
        }

        public ObnevioTaskProfile Profile
        {
            get { return this.profile; }
            set { this.profile = value; }
        }

        public Type GetModule()
        {
            return typeof(AddListFieldValueTaskModule);
        }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // Both parts are reset before the element name is checked, so reading an unexpected
            // element leaves fresh defaults rather than old values.
            Profile = new ObnevioTaskProfile();
            Options = new AddListFieldValueOptions();

            if (reader.Name == XmlElementName)
            {
                // Read steps past the start tag, and Options then Profile are read in the order
                // WriteXml emits them. ReadEndElement then consumes the closing tag, so the two
                // orders must stay matched.
                reader.Read();

                Options.ReadXml(reader, null, provider);
                Profile.ReadXml(reader, null, provider);
                reader.ReadEndElement();
            }
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            Options.WriteXml(writer, provider);
            Profile.WriteXml(writer, provider);
            writer.WriteEndElement();
        }
    }
}
