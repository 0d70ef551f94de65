/*
 * Bundles what the version control task needs: the connection profile, the target entry and the
 * comment and label options. It names VersionControlTaskModule as the module that runs it. The
 * three parts are serialized as children of one element in a fixed order. The outer element has
 * the same name as the nested VersionControlOptions element.
 */
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;
using System;
using System.Xml;

namespace Obnevio.Workflow.Activities.Versioning.Runtime
{
    [Serializable]
    public class VersionControlTaskOptions : ILfSerializable, IObnevioTaskOptions, ITaskOptionsSerialize
    {
        public const string XmlElementName = "VersionControlOptions";

        ObnevioTaskProfile profile = new ObnevioTaskProfile();
        ObnevioTaskEntry entry = new ObnevioTaskEntry();
        /// <summary>
        /// Its own XML element is also named "VersionControlOptions", the same as this class's
        /// outer element.
        /// </summary>
        VersionControlOptions activityOptions = new VersionControlOptions();

        public ObnevioTaskProfile Profile
        {
            get { return profile; }
            set { profile = value; }
        }
        public ObnevioTaskEntry Entry
        {
            get { return entry; }
            set { entry = value; }
        }
        public VersionControlOptions ActivityOptions
        {
            get { return activityOptions; }
            set { activityOptions = value; }
        }

        public string ElementName
        {
            get { return XmlElementName; }
        }

        public Type GetModule()
        {
            // Tells the caller which module type executes these options.
            return typeof(VersionControlTaskModule);
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);

            // This order must match ReadXml: profile, entry, activity options.
            profile.WriteXml(writer, provider);
            entry.WriteXml(writer, provider);
            activityOptions.WriteXml(writer, provider);

            writer.WriteEndElement();
        }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                // Consuming the outer start tag first is what lets activityOptions' own name check
                // see the inner element of the same name.
                reader.ReadStartElement(XmlElementName);

                profile.ReadXml(reader, version, provider);
                entry.ReadXml(reader, version, provider);
                // Reads last, after profile and entry, because it is written last.
                activityOptions.ReadXml(reader, version, provider);

                reader.ReadEndElement();
            }
            else
            {
                // Any other element name raises an error instead of being skipped.
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName);
            }
        }
    }
}
