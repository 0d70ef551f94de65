using System;
using System.Linq;
using System.Workflow.ComponentModel;
using System.Xml;
using Obnevio.ComponentModel;
using Obnevio.Serialization;

namespace Obnevio.Workflow.Activities.ForEach
{
    /// <summary>
    /// A ForEachEntry options class for defining additional constraints on the set of entries to iterate over and other behavior options.
    /// </summary>
    [Serializable]
    [PrimitiveSerializable]
    public class ForEachEntryOptions : System.ICloneable, ILfSerializable
    {
        /// <summary>
        /// The name of this element in XmlReader.
        /// </summary>
        public const string XmlElementName = "Options";

        /// <summary>
        /// The name of the TrackEntries attribute.
        /// </summary>
        public const string XmlAttributeTrackEntries = "TrackEntries";

        /// <summary>
        /// Name of the <see cref="ForEachEntryOptions"/> property.
        /// </summary>
        public const string ForEachEntryOptionsPropertyName = "ForEachEntryOptions";

        /// <summary>
        /// Dependency property of ForEachEntryOptions.
        /// </summary>
        public static DependencyProperty ForEachEntryOptionsProperty = DependencyProperty.RegisterAttached(ForEachEntryOptionsPropertyName, typeof(ForEachEntryOptions), typeof(ForEachEntryOptions));

        private bool trackEntries;

        /// <summary>
        /// Whether to keep track of the current item iterated in the associated Doc of the session.
        /// </summary>
        public bool TrackEntries
        {
            get { return trackEntries; }
            set { trackEntries = value; }
        }

        /// <summary>
        /// Clones the instance.
        /// </summary>
        /// <returns></returns>
        public ForEachEntryOptions Clone()
        {
            return this.MemberwiseClone() as ForEachEntryOptions;
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        /// <summary>
        /// Reads attributes and properties of this instance from an XML element.
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="version"></param>
        /// <param name="provider"></param>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // The name match ignores case; on any other element nothing is read and the reader is
            // not advanced.
            if (string.Equals(reader.Name, XmlElementName, StringComparison.OrdinalIgnoreCase))
            {
                trackEntries = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeTrackEntries);

                XmlUtility.ReadEmptyElement(reader, null);
            }
        }

        /// <summary>
        /// Writes attributes and properties of this instance to an XML element.
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="provider"></param>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);

            XmlUtility.WriteAttributeString(writer, XmlAttributeTrackEntries, trackEntries);

            writer.WriteEndElement();
        }
    }
}
