/*
 * Carries the profile, the target entry and the geolocation options from GeolocationActivity to
 * GeolocationTaskModule, the module that GetModule names. It serializes them as one
 * GeolocationTaskOptions XML element. The three parts are written and read in the same order:
 * profile, entry, then options. Each part's ReadXml has to consume its own element so that the
 * next part starts in the right place.
 */
namespace Obnevio.Workflow.Activities.Geolocation
{
    using System;
    using System.Xml;
    using Obnevio.Serialization;
    using Obnevio.Workflow.ComponentModel;

    public sealed class GeolocationTaskOptions : IObnevioTaskOptions, ITaskOptionsSerialize
    {
        /// <summary>
        /// The fields start with new instances so that ReadXml has objects to read into.
        /// </summary>
        private ObnevioTaskProfile profile = new ObnevioTaskProfile();
        private ObnevioTaskEntry entry = new ObnevioTaskEntry();
        private GeolocationOptions options = new GeolocationOptions();

        private const string XmlElementName = "GeolocationTaskOptions";

        public ObnevioTaskProfile Profile
        {
            get
            {
                return this.profile;
            }
            set
            {
                this.profile = value;
            }
        }

        public ObnevioTaskEntry Entry
        {
            get
            {
                return this.entry;
            }
            set
            {
                this.entry = value;
            }
        }

        public GeolocationOptions Options
        {
            get
            {
                return this.options;
            }
            set
            {
                this.options = value;
            }
        }

        public string ElementName
        {
            get { return XmlElementName; }
        }

        public Type GetModule()
        {
            return typeof(GeolocationTaskModule);
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);

            this.Profile.WriteXml(writer, provider);
            this.Entry.WriteXml(writer, provider);
            this.Options.WriteXml(writer, provider);
            
            writer.WriteEndElement();
        }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // Does nothing unless the reader is on this element. Read steps past the start tag to
            // the first child, and each child is read with a null version.
            if (reader.Name == ElementName)
            {
                reader.Read();

                this.Profile.ReadXml(reader, null, provider);
                this.Entry.ReadXml(reader, null, provider);
                Options.ReadXml(reader, null, provider);

                reader.ReadEndElement();
            }
        }
    }
}
