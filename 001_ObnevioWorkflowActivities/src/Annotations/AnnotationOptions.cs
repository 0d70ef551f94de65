using System;
using System.ComponentModel.Design;
using System.Globalization;
using System.Xml;
using Obnevio;
using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow;
using Obnevio.Workflow.Activities.Annotations.UI;
using Resources = Obnevio.Workflow.Resources;

namespace Obnevio.Workflow.Activities.Annotations
{
    /// <summary>
    /// This class encapsulates the various options that control
    /// positioning, content, layering, etc. for an annotation.
    /// </summary>
    [Serializable]
    [PrimitiveSerializable]
    [AnnotationOptionsSummary]
    public class AnnotationOptions : IEquatable<AnnotationOptions>, ICloneable, ILfSerializable
    {
        public const string XmlElementName = "Options";
        public const string XmlAttributeType = "Annotation";

        #region Properties
        private AnnotationPlacement placement = new AnnotationPlacement();
        /// <summary>
        /// Get or set the positioning options for the annotation.
        /// </summary>
        public AnnotationPlacement Placement
        {
            get 
            {
                return this.placement; 
            }
            set
            {
                this.placement = value;
            }
        }

        private AnnotationProperties properties = new AnnotationProperties();
        /// <summary>
        /// Get or set the content options for the annotation.
        /// </summary>
        public AnnotationProperties Properties
        {
            get 
            {
                return this.properties; 
            }
            set
            {
                this.properties = value; 
            }
        }

        private AnnotationType annotationType = AnnotationType.StickyNote;
        /// <summary>
        /// Get or set the type options for this annotation.
        /// </summary>
        public AnnotationType Type
        {
            get
            {
                return this.annotationType;
            }
            set
            {
                this.annotationType = value;
            }
        }
        #endregion

        /// <summary>
        /// Checks to see if two AnnotationOptions have the same properties.
        /// </summary>
        /// <param name="value1">First value to compare.</param>
        /// <param name="value2">Second value to compare.</param>
        /// <returns>True if both values are the same; False otherwise.</returns>
        public static bool Equals(AnnotationOptions value1, AnnotationOptions value2)
        {
            if (value1 == null && value2 == null)
            {
                return true;
            }
            else if  (value1 == null || value2 == null)
            {
                return false;
            }
            return value1.Equals(value2);
        }


        #region IEquatable<AnnotationOptions> Members
        /// <summary>
        /// Checks to see if this AnnotationOptions has the same values as another one.
        /// </summary>
        /// <param name="other">The other AnnotationOptions to compare</param>
        /// <returns>true if the objects are the same, false otherwise.</returns>
        public bool Equals(AnnotationOptions other)
        {
            // Assumes other is not null. The static Equals overload handles null before it calls
            // here.
            if (this.Type != other.Type)
            {
                return false;
            }
            if (!this.properties.Equals(other.properties))
            {
                return false;
            }
            if (!this.placement.Equals(other.placement))
            {
                return false;
            }
            return true;
        }
        #endregion

        #region ICloneable Members
        /// <summary>
        /// Creates a deep copy of this object.
        /// </summary>
        /// <returns>
        /// An object that is a deep copy of this instance.
        /// </returns>
        public AnnotationOptions Clone()
        {
            // MemberwiseClone copies Type. Placement and properties are cloned again so the copy
            // shares no mutable state with the original.
            AnnotationOptions clone = (AnnotationOptions)this.MemberwiseClone();
            clone.placement = this.placement.Clone();
            clone.properties = this.properties.Clone();

            return clone;
        }

        /// <summary>
        /// Like Clone, but numeric strings inside the placement and points are formatted again for
        /// the given culture.
        /// </summary>
        public AnnotationOptions CloneToCulture(CultureInfo culture)
        {
            AnnotationOptions clone = (AnnotationOptions)this.MemberwiseClone();
            clone.placement = this.placement.CloneToCulture(culture);
            clone.properties = this.properties.CloneToCulture(culture);

            return clone;
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }
        #endregion

        #region ILfSerializable Members
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                // Type is read from an attribute before moving into the element, because the
                // reader leaves the attributes once it moves.
                this.Type  = XmlUtility.GetAttributeAsEnum<AnnotationType>(reader, XmlAttributeType);

                // Prepare to read child elements
                reader.Read();

                // Child elements must appear in the same order WriteXml writes them: placement
                // first, then properties.
                this.Placement.ReadXml(reader, version, provider);
                this.Properties.ReadXml(reader, version, provider);

                reader.ReadEndElement();
            }
            else
            {
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, false);
            }
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);

            XmlUtility.WriteAttributeString(writer, XmlAttributeType, this.Type);

            this.Placement.WriteXml(writer, provider);
            this.Properties.WriteXml(writer, provider);

            writer.WriteEndElement();
        }
        #endregion
    }
}
