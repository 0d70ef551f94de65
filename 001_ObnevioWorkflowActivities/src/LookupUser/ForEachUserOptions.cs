using System;
using System.Xml;
using System.Workflow.ComponentModel;
using Obnevio.Serialization;
using Obnevio.ComponentModel;

namespace Obnevio.Workflow.Activities.LookupUser
{
    /// <summary>
    /// Loop settings shared between the designer and runtime through the attached
    /// ForEachUserOptions property.
    /// </summary>
    [Serializable]
    [PrimitiveSerializable]
    public class ForEachUserOptions : ICloneable, ILfSerializable
    {
        public static DependencyProperty ForEachUserOptionsProperty;
        public const String XmlElementName = "ForEachUserOptions";
        public const String ForEachUserOptionsPropertyName = "ForEachUserOptions";

        /// <remarks/>
        static ForEachUserOptions()
        {
            // Registered once, in the static constructor, so the property exists before any
            // Publish or GetValue call that uses it.
            ForEachUserOptionsProperty = DependencyProperty.RegisterAttached(ForEachUserOptionsPropertyName, typeof(ForEachUserOptions), typeof(ForEachUserOptions), new PropertyMetadata(DependencyPropertyOptions.Metadata));
        }

        /// <remarks/>
        Boolean skipUsersWithNoWorkingFolder;

        /// <remarks/>
        public Boolean SkipUsersWithNoWorkflowFolder
        {
            get { return this.skipUsersWithNoWorkingFolder; }
            set
            {
                this.skipUsersWithNoWorkingFolder = value;
            }
        }

        #region ICloneable Members

        /// <remarks/>
        public ForEachUserOptions Clone()
        {
            return (ForEachUserOptions)this.MemberwiseClone();
        }

        /// <remarks/>
        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion

        #region XML Serialization

        /// <summary>
        /// Reads the object's state from an XmlReader that has already rendered at the object element tag.
        /// </summary>
        /// <param name="reader">XMLReader</param>
        /// <param name="version">DesignerVersion tag.</param>
        /// <param name="provider">Serialization provider.</param>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (String.Equals(reader.Name, XmlElementName, System.StringComparison.OrdinalIgnoreCase))
            {
                // Assumes exactly one child element holding the Boolean. Any other layout throws
                // from ReadElementContentAsBoolean.
                reader.Read();
                // After this call the reader has moved past the child element, so ReadEndElement
                // closes the options element itself.
                this.skipUsersWithNoWorkingFolder = reader.ReadElementContentAsBoolean();
                reader.ReadEndElement();
            }
        }

        /// <summary>
        /// Writes the object state to the given xml element based writer.
        /// </summary>
        /// <param name="writer">The element based writer.</param>
        /// <param name="provider">The serialization provider.</param>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            // This child element name is what ReadXml expects as the sole child element.
            XmlUtility.WriteElementString(writer, "SkipUsersWithNoWorkflowFolder", this.skipUsersWithNoWorkingFolder);
            writer.WriteEndElement();
        }
        #endregion
    }
}
