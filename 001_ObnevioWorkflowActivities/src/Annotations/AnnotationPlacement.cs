using System;
using System.ComponentModel.Design;
using System.Globalization;
using System.Xml;
using Obnevio;
using Obnevio.Serialization;
using Workflow = Obnevio.Workflow;
using Obnevio.ComponentModel;

namespace Obnevio.Workflow.Activities.Annotations
{
    [Serializable]
    [PrimitiveSerializable]
    public class AnnotationPlacement : IEquatable<AnnotationPlacement>, ICloneable, ILfSerializable
    {
        public const string XmlElementName = "Placement";
        public const string XmlAttributeMergeOptions = "MergeOptions";
        public const string XmlAttributePagePart = "PagePart";
        public const string XmlAttributePageRange = "PageRange";

        private AnnotationMergingOption options;
        /// <summary>
        /// Get or set the options for how to handle conflicts when the exact
        /// same annotation is merged into a document that already has an
        /// annotation with these settings.
        /// </summary>
        public AnnotationMergingOption MergingOptions
        {
            get { return this.options; }
            set { this.options = value; }
        }

        private PagePart pagePart = PagePart.TopLeft;
        /// <summary>
        /// Get or set the part of the page that the point of the annotation
        /// will be placed.  This property is ignored if this annotation is
        /// placed on an audio document.
        /// </summary>
        public PagePart PagePart
        {
            get { return this.pagePart; }
            set { this.pagePart = value; }
        }

        private string pageRange;
        /// <summary>
        /// Get or set the range of pages that the annotation will be placed on.
        /// </summary>
        public string PageRange
        {
            get { return this.pageRange; }
            set { this.pageRange = value; }
        }

        private AnnotationPoints points = new AnnotationPoints();
        /// <summary>
        /// Get or set the points this annotation will reference according
        /// to the PagePart member.  Can only contain a single point if the
        /// annotation is placed using the PagePart enum; can contain multiple
        /// points if a freeform annotation is used.
        /// </summary>
        public AnnotationPoints CustomPoints
        {
            get { return this.points; }
            set { this.points = value; }
        }

        public AnnotationPlacement() 
        {
            this.pageRange = StringConvert.GetString(StringResources.Page);
        }

        #region IEquatable<AnnotationPlacement> Members
        public bool Equals(AnnotationPlacement other)
        {
            return AnnotationPlacement.Equals(this, other);
        }

        internal static bool Equals(AnnotationPlacement value1, AnnotationPlacement value2)
        {
            if (value1 == null && value2 == null)
            {
                return true;
            }
            else if (value1 == null || value2 == null)
            {
                return false;
            }

            // Merging options and page part are compared first, then the point count and page
            // range (case-sensitive, culture-aware), and finally each point in order.
            if (value1.pagePart != value2.pagePart ||
                value1.options != value2.options)
            {
                return false;
            }
            if (value1.points.Count != value2.points.Count)
            {
                return false;
            }
            if (String.Compare(value1.PageRange, value2.PageRange) != 0)
            {
                return false;
            }
            for (int i = 0; i < value1.points.Count; i++)
            {
                AnnotationPoint point1 = value1.points[i];
                AnnotationPoint point2 = value2.points[i];
                if (!point1.Equals(point2))
                {
                    return false;
                }
            }

            return true;
        }
        #endregion

        #region ICloneable Members
        /// <summary>
        /// Returns a clone of this object with its own copy of the points.
        /// </summary>
        /// <returns>The cloned object.</returns>
        public AnnotationPlacement Clone()
        {
            AnnotationPlacement clone = (AnnotationPlacement)this.MemberwiseClone();
            clone.points = this.points.Clone();
            return clone;
        }

        public AnnotationPlacement CloneToCulture(CultureInfo culture)
        {
            AnnotationPlacement clone = (AnnotationPlacement)this.MemberwiseClone();
            int pageNumber;
            // A page range that parses as an integer is formatted again for the culture. For
            // example "12" stays "12", while token text is left as it is. The result is assigned
            // to this instance, not the clone; the clone keeps the earlier value it got from
            // MemberwiseClone.
            if (int.TryParse(this.pageRange, out pageNumber))
            {
                this.pageRange = pageNumber.ToString(culture);
            }

            // Points are cloned for the culture so the copy does not share point objects with the
            // original.
            clone.points = this.points.CloneToCulture(culture);

            return clone;
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }
        #endregion

        #region ILfSerializable Members
        /// <summary>
        /// Reads an object's data from an XmlReader for the latest version
        /// of the object.
        /// </summary>
        /// <param name="reader">The XmlReader created from the XML document.</param>
        /// <param name="version">The version of the XML document.</param>
        /// <param name="provider">
        /// A class that can be used to customize the deserialization of the document.
        /// It is the caller's responsibility to conform to the parameter twhen
        /// calling the ILfSerializable methods on types defined in the
        /// Obnevio.Workflow.* assemblies.
        /// </param>
        public void ReadXml(XmlReader reader, System.Version version, IServiceProvider provider)
        {
            if (XmlElementName == reader.Name)
            {
                this.options = XmlUtility.GetAttributeAsEnum<AnnotationMergingOption>(reader, XmlAttributeMergeOptions);
                this.pagePart = XmlUtility.GetAttributeAsEnum<PagePart>(reader, XmlAttributePagePart);
                // A missing PageRange attribute gives null, which the sticky note validation
                // reports as an invalid page.
                this.pageRange = reader.GetAttribute(XmlAttributePageRange);

                // Prepare to read child elements
                reader.Read();

                points.ReadXml(reader, version, provider);

                reader.ReadEndElement();
            }
            else
            {
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, false);
            }
        }

        /// <summary>
        /// Writes an object's data to an XmlWriter for the latest version.
        /// </summary>
        /// <param name="writer">The XmlWriter to write to.</param>
        /// <param name="provider">
        /// A class that can be used to customize the deserialization of the document.
        /// It is the caller's responsibility to conform to the parameter twhen
        /// calling the ILfSerializable methods on types defined in the
        /// Obnevio.Workflow.* assemblies.
        /// </param>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);

            XmlUtility.WriteAttributeString(writer, XmlAttributeMergeOptions, this.options);
            XmlUtility.WriteAttributeString(writer, XmlAttributePagePart, this.pagePart);
            writer.WriteAttributeString(XmlAttributePageRange, this.pageRange);
            
            points.WriteXml(writer, provider);

            writer.WriteEndElement();
        }
        #endregion

        internal string GetPositionSummary()
        {
            string positionText = AttributeHelper.GetEnumDisplayName(this.PagePart);
            // Only the first custom point is shown in the summary. For example "Custom (10, 20)".
            if (this.PagePart == Workflow.Activities.Annotations.PagePart.Custom && this.points.Count > 0)
            {
                AnnotationPoint firstPoint = this.points[0];
                return string.Format("{0} ({1}, {2})", positionText, firstPoint.X, firstPoint.Y);
            }
            return positionText;
        }
    }
}
