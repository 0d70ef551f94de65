/*
 * Bundles what the task module needs for one run: the profile, the target entry and the field
 * options. GetModule names RetrieveFieldValueTaskModule as the executing type. The bundle is
 * stored as a RetrieveFieldValueTaskOptions element containing the profile, the entry and the
 * options, in that order.
 */
using System;
using System.Xml;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.RetrieveFieldValue
{
    public sealed class RetrieveFieldValueTaskOptions : IObnevioTaskOptions, ITaskOptionsSerialize
    {
        public const string XmlElementName = "RetrieveFieldValueTaskOptions";

        /// <summary>
        /// All three members start as new instances, so WriteXml and ReadXml can call into them
        /// without null checks.
        /// </summary>
        private ObnevioTaskProfile profile = new ObnevioTaskProfile();
        public ObnevioTaskProfile Profile
        {
            get => profile;
            set => profile = value;
        }

        private ObnevioTaskEntry entry = new ObnevioTaskEntry();
        public ObnevioTaskEntry Entry
        {
            get => entry;
            set => entry = value;
        }

        private RetrieveFieldValueOptions options = new RetrieveFieldValueOptions();
        public RetrieveFieldValueOptions Options
        {
            get => options;
            set => options = value;
        }

        public Type GetModule()
        {
            return typeof(RetrieveFieldValueTaskModule);
        }

        public string ElementName => XmlElementName;

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);

            Profile.WriteXml(writer, provider);

            Entry.WriteXml(writer, provider);

            Options.WriteXml(writer, provider);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads the children in the order WriteXml writes them. If the reader is not on this
        /// element, nothing is read and the reader does not move.
        /// </summary>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                reader.Read();

                Profile.ReadXml(reader, null, provider);

                Entry.ReadXml(reader, null, provider);

                Options.ReadXml(reader, null, provider);

                reader.ReadEndElement();
            }
        }
    }
}
