/*
 * Holds an export watermark's text, placement, scale, rotation and intensity, plus header and
 * footer text and scale. The constructor sets defaults. WriteXml and ReadXml round-trip these
 * values as a WatermarkExportOptions element holding three empty child elements, WatermarkText,
 * HeaderText and FooterText, each carrying its values as attributes. Clone and Equals cover all
 * ten values.
 */
using System;
using System.Xml;
using Newtonsoft.Json.Linq;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.IO;
using Obnevio.Workflow;
using Obnevio.Serialization;
using Obnevio.RepositoryAccess;

namespace Obnevio.Workflow.Activities.DownloadEntry
{
    /// <summary>
    /// Watermark Export options.
    /// </summary>
    [Serializable]
    [Obnevio.ComponentModel.PrimitiveSerializable]
    [Obnevio.ComponentModel.MemberwiseSerializable]
    public class WatermarkExportOptions : ICloneable, ILfSerializable, IEquatable<WatermarkExportOptions>
    {
        /// <summary>
        /// Name of the outer element; the other constants are attribute names, and the three text
        /// constants also name the child elements.
        /// </summary>
        public const string XmlElementName = "WatermarkExportOptions";
        private const string XmlAttributeWatermarkText = "WatermarkText";
        private const string XmlAttributeHorizontalPosition = "HorizontalPosition";
        private const string XmlAttributeVerticalPosition = "VerticalPosition";
        private const string XmlAttributeWatermarkScale = "WatermarkScale";
        private const string XmlAttributeWatermarkRotation = "WatermarkRotation";
        private const string XmlAttributeWatermarkIntensity = "WatermarkIntensity";
        private const string XmlAttributeHeaderText = "HeaderText";
        private const string XmlAttributeHeaderScale = "HeaderScale";
        private const string XmlAttributeFooterText = "FooterText";
        private const string XmlAttributeFooterScale = "FooterScale";

        /// <summary>
        /// Backing fields for the properties below. Each is a string, an enum or a decimal, so the
        /// memberwise copy in Clone leaves no mutable state shared between instances.
        /// </summary>
        private string watermarkText;
        private HorizontalPosition horizontalPosition;
        private VerticalPosition verticalPosition;
        private decimal watermarkScale;
        private decimal watermarkRotation;
        private string headerText;
        private decimal headerScale;
        private string footerText;
        private decimal footerScale;
        private decimal intensity;

        /// <summary>
        /// These defaults apply only to new instances. ReadXml uses 0, not 100 or 50, for a missing
        /// scale, rotation or intensity attribute.
        /// </summary>
        public WatermarkExportOptions()
        {
            this.WatermarkText = string.Empty;
            this.HorizontalPosition = HorizontalPosition.Center;
            this.VerticalPosition = VerticalPosition.Middle;
            this.WatermarkScale = 100;
            this.WatermarkRotation = 0;
            this.HeaderText = string.Empty;
            this.HeaderScale = 100;
            this.FooterText = string.Empty;
            this.FooterScale = 100;
            this.Intensity = 50;
        }

        /// <summary>
        /// Gets and sets watermark text.
        /// </summary>
        public string WatermarkText
        {
            get
            {
                return this.watermarkText;
            }
            set
            {
                this.watermarkText = value;
            }
        }

        /// <summary>
        /// Gets and sets watermark scale.
        /// </summary>
        public decimal WatermarkScale
        {
            get
            {
                return this.watermarkScale;
            }
            set
            {
                this.watermarkScale = value;
            }
        }

        /// <summary>
        /// Gets and sets watermark rotation.
        /// </summary>
        public decimal WatermarkRotation
        {
            get
            {
                return this.watermarkRotation;
            }
            set
            {
                this.watermarkRotation = value;
            }
        }

        /// <summary>
        /// Gets and sets header text.
        /// </summary>
        public string HeaderText
        {
            get
            {
                return this.headerText;
            }
            set
            {
                this.headerText = value;
            }
        }

        /// <summary>
        /// Gets and sets header scale.
        /// </summary>
        public decimal HeaderScale
        {
            get
            {
                return this.headerScale;
            }
            set
            {
                this.headerScale = value;
            }
        }

        /// <summary>
        /// Gets and sets footer text.
        /// </summary>
        public string FooterText
        {
            get
            {
                return this.footerText;
            }
            set
            {
                this.footerText = value;
            }
        }

        /// <summary>
        /// Gets and sets footer scale.
        /// </summary>
        public decimal FooterScale
        {
            get
            {
                return this.footerScale;
            }
            set
            {
                this.footerScale = value;
            }
        }

        /// <summary>
        /// Gets and sets watermark intensity.
        /// </summary>
        public decimal Intensity
        {
            get
            {
                return this.intensity;
            }
            set
            {
                this.intensity = value;
            }
        }

        /// <summary>
        /// Gets and sets the horizontal alignment of the watermark.
        /// </summary>
        public HorizontalPosition HorizontalPosition
        {
            get
            {
                return this.horizontalPosition;
            }
            set
            {
                this.horizontalPosition = value;
            }
        }

        /// <summary>
        /// Gets and sets the vertical alignment of the watermark.
        /// </summary>
        public VerticalPosition VerticalPosition
        {
            get
            {
                return this.verticalPosition;
            }
            set
            {
                this.verticalPosition = value;
            }
        }

        #region ICloneable Members

        /// <summary>
        /// Clones a <see cref="WatermarkExportOptions"/> object.
        /// </summary>
        /// <returns>The cloned object.</returns>
        public WatermarkExportOptions Clone()
        {
            // A shallow copy is enough here because every field is an immutable string, an enum or
            // a decimal.
            return (WatermarkExportOptions)this.MemberwiseClone();
        }

        /// <summary>
        /// Clones a <see cref="WatermarkExportOptions"/> object.
        /// </summary>
        /// <returns>The cloned object.</returns>
        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion

        #region ILfSerializable Members

        /// <summary>
        /// Reads only when the reader is on a WatermarkExportOptions start element; otherwise
        /// nothing is consumed and the current values stay. After ReadStartElement, the reader sits
        /// on the WatermarkText child, whose attributes are read before ReadEmptyElement moves past
        /// it. The header and footer children follow the same way, so their order must match
        /// WriteXml.
        /// </summary>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.IsStartElement(XmlElementName))
            {
                reader.ReadStartElement();

                // Missing position attributes fall back to Center and Middle, the constructor
                // defaults. Missing numbers fall back to 0 and missing texts to an empty string.
                this.HorizontalPosition = XmlUtility.GetAttributeAsEnum<HorizontalPosition>(reader, XmlAttributeHorizontalPosition, HorizontalPosition.Center);
                this.VerticalPosition = XmlUtility.GetAttributeAsEnum<VerticalPosition>(reader, XmlAttributeVerticalPosition, VerticalPosition.Middle);
                this.WatermarkScale = XmlUtility.GetAttributeAsDecimal(reader, XmlAttributeWatermarkScale, 0);
                this.WatermarkRotation = XmlUtility.GetAttributeAsDecimal(reader, XmlAttributeWatermarkRotation, 0);
                this.Intensity = XmlUtility.GetAttributeAsDecimal(reader, XmlAttributeWatermarkIntensity, 0);
                this.WatermarkText = XmlUtility.GetAttributeAsString(reader, XmlAttributeWatermarkText, string.Empty);
                XmlUtility.ReadEmptyElement(reader);

                this.HeaderScale = XmlUtility.GetAttributeAsDecimal(reader, XmlAttributeHeaderScale, 0);
                this.HeaderText = XmlUtility.GetAttributeAsString(reader, XmlAttributeHeaderText, string.Empty);
                XmlUtility.ReadEmptyElement(reader);

                this.FooterScale = XmlUtility.GetAttributeAsDecimal(reader, XmlAttributeFooterScale, 0);
                this.FooterText = XmlUtility.GetAttributeAsString(reader, XmlAttributeFooterText, string.Empty);
                XmlUtility.ReadEmptyElement(reader);

                // Consumes the closing tag of the outer element, leaving the reader after it.
                reader.ReadEndElement();
            }
        }

        /// <summary>
        /// Writes the outer element and then three empty child elements in the fixed order
        /// WatermarkText, HeaderText, FooterText that ReadXml expects. The first child carries both
        /// positions, the watermark scale, rotation and intensity, and the watermark text; the
        /// others carry only their own scale and text.
        /// </summary>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);

            // The child element reuses the attribute constant as its name, so both the element and
            // its text attribute are called WatermarkText.
            writer.WriteStartElement(XmlAttributeWatermarkText);
            XmlUtility.WriteAttributeString(writer, XmlAttributeHorizontalPosition, this.HorizontalPosition);
            XmlUtility.WriteAttributeString(writer, XmlAttributeVerticalPosition, this.VerticalPosition);
            XmlUtility.WriteAttributeString(writer, XmlAttributeWatermarkScale, this.WatermarkScale);
            XmlUtility.WriteAttributeString(writer, XmlAttributeWatermarkRotation, this.WatermarkRotation);
            XmlUtility.WriteAttributeString(writer, XmlAttributeWatermarkIntensity, this.Intensity);
            // The text goes through the plain XmlWriter call, while the enum and decimal values go
            // through XmlUtility.
            writer.WriteAttributeString(XmlAttributeWatermarkText, this.WatermarkText);
            writer.WriteEndElement();

            writer.WriteStartElement(XmlAttributeHeaderText);
            XmlUtility.WriteAttributeString(writer, XmlAttributeHeaderScale, this.HeaderScale);
            writer.WriteAttributeString(XmlAttributeHeaderText, this.HeaderText);
            writer.WriteEndElement();

            writer.WriteStartElement(XmlAttributeFooterText);
            XmlUtility.WriteAttributeString(writer, XmlAttributeFooterScale, this.FooterScale);
            writer.WriteAttributeString(XmlAttributeFooterText, this.FooterText);
            writer.WriteEndElement();

            writer.WriteEndElement();
        }

        #endregion

        #region IEquatable<WatermarkExportOptions> Members
        /// <summary>
        /// Compares two <see cref="WatermarkExportOptions"/> instances for equality.
        /// </summary>
        /// <param name="other">Object to be compared.</param>
        /// <returns><see langword="true"/> if objects are considered equal, otherwise <see langword="false"/>.</returns>
        public bool Equals(WatermarkExportOptions other)
        {
            // Strings compare by value and decimals numerically, so scales of 100 and 100.0 count
            // as equal; a null other gives false.
            return other != null &&
                this.WatermarkText == other.WatermarkText &&
                this.HorizontalPosition == other.HorizontalPosition &&
                this.VerticalPosition == other.VerticalPosition &&
                this.WatermarkScale == other.WatermarkScale &&
                this.WatermarkRotation == other.WatermarkRotation &&
                this.HeaderText == other.HeaderText &&
                this.HeaderScale == other.HeaderScale &&
                this.FooterText == other.FooterText &&
                this.FooterScale == other.FooterScale &&
                this.Intensity == other.Intensity;
        }
        #endregion
    }
}
