/*
 * Bundles what the version history task needs: the connection profile, the target entry and the
 * retrieval options. It names RetrieveVersionHistoryTaskModule as the module that runs it. All
 * three parts are serialized as children of one element in a fixed order.
 */
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;
using System;
using System.Xml;

namespace Obnevio.Workflow.Activities.Versioning.Runtime
{
    [Serializable]
    public class RetrieveVersionHistoryTaskOptions : ILfSerializable, IObnevioTaskOptions, ITaskOptionsSerialize
    {
        public const string XmlElementName = "RetrieveVersionHistoryTaskOptions";

        /// <summary>
        /// All three parts are created up front, so ReadXml can fill existing instances without
        /// null checks.
        /// </summary>
        ObnevioTaskEntry entry = new ObnevioTaskEntry();
        RetrieveVersionHistoryOptions options = new RetrieveVersionHistoryOptions();
        ObnevioTaskProfile profile = new ObnevioTaskProfile();

        public string ElementName
        {
            get { return XmlElementName; }
        }

        public ObnevioTaskEntry Entry
        {
            get { return entry; }
            set { entry = value; }
        }
        public RetrieveVersionHistoryOptions Options
        {
            get { return options; }
            set { options = value; }
        }
        public ObnevioTaskProfile Profile
        {
            get { return profile; }
            set { profile = value; }
        }

        /// <summary>
        /// Tells the caller which module type executes these options.
        /// </summary>
        public Type GetModule()
        {
            return typeof(RetrieveVersionHistoryTaskModule);
        }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                // After the start tag, the children must appear as profile, entry, options. That
                // is the order WriteXml writes them, so changing one method without the other
                // breaks round-tripping.
                reader.ReadStartElement(XmlElementName);

                profile.ReadXml(reader, version, provider);
                entry.ReadXml(reader, version, provider);
                options.ReadXml(reader, version, provider);

                reader.ReadEndElement();
            }
            else
            {
                // Any other element name raises an error instead of being skipped.
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName);
            }
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);

            // This order must match ReadXml: profile, entry, options.
            profile.WriteXml(writer, provider);
            entry.WriteXml(writer, provider);
            options.WriteXml(writer, provider);

            writer.WriteEndElement();
        }
    }
}
