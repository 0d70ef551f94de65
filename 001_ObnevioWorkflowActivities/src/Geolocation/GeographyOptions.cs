using System;
using System.Drawing;
using System.Drawing.Design;
using System.Resources;
using System.Xml;
using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.UI.EditPanel;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.Geolocation
{
    /// <summary>
    /// A Geolocation summary for GeographyOptions
    /// </summary>
    public class GeolocationSummaryAttribute : Obnevio.Workflow.ComponentModel.SummaryGenerationAttribute
    {
        /// <summary>
        /// Gets a summary for the context, a GeographyOptions object.
        /// </summary>
        /// <param name="context">The context for the summary. The value should be a GeographyOptions object.</param>
        /// <returns>A summary that represents the Geography content.</returns>
        public override string GetSummary(ActivitySummaryContext context)
        {
            // Any value that is not a GeographyOptions yields an empty summary.
            GeographyOptions geoOptions = (context.Value as GeographyOptions);
            if (geoOptions != null)
            {
                System.Text.StringBuilder value = new System.Text.StringBuilder();

                // Every action other than Remove is summarised as assigning a location.
                if (geoOptions.Action != ActivityAction.Remove)
                {
                    value.Append(Obnevio.Workflow.Summaries.Geolocation_AssignLocation);
                    if (geoOptions.InputMode == InputMode.Point)
                        {
                            value.AppendBulletLine(string.Format(Obnevio.Workflow.Summaries.Geolocation_Latitude, geoOptions.PointLatitude), false);
                            value.AppendBulletLine(string.Format(Obnevio.Workflow.Summaries.Geolocation_Longitude, geoOptions.PointLongitude), false);
                        }
                        else 
                        {
                            value.AppendBulletLine(string.Format(Obnevio.Workflow.Summaries.Geolocation_CustomLocation, geoOptions.GeoData), false);
                        }
                    value.AppendBulletLine(string.Format(Obnevio.Workflow.Summaries.Geolocation_LocationDescription, geoOptions.GeoText), false);
                }
                else
                {
                    value.Append(Obnevio.Workflow.Summaries.Geolocation_ClearLocationData);
                }

                // The empty-input line always follows, for assign and remove alike.
                value.Append(Environment.NewLine);
                value.AppendLine(string.Format(Obnevio.Workflow.Summaries.Geolocation_EmptyInputs, geoOptions.IgnoreEmptyInput));

               return value.ToString();
            }
            return string.Empty;
        }
    }

    /// <summary>
    /// Options for the geolocation activity.
    /// </summary>
    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    [GeolocationSummary]
    public class GeographyOptions : ILfSerializable, ICloneable
    {
        //xml representation constants
        private const string XmlElementName = "GeographyOptions";
        private const string XmlElementPointLongitude = "PointLongitude";
        private const string XmlElementPointLatitude = "PointLatitude";
        private const string XmlElementCustom = "Custom";
        private const string XmlElementGeoData = "GeoData";
        private const string XmlElementGeoText = "GeoText";
        private const string XmlElementIgnoreEmptyInput = "IgnoreEmptyInput";
        private const string XmlElementAction = "Action";
        private const string XmlElementInputMode = "InputMode";

        /// <summary>
        /// Strings default to empty so WriteXml never writes a null attribute.
        /// </summary>
        private string pointLongitude = string.Empty;
        private string pointLatitude = string.Empty;
        private string custom = string.Empty;
        private string geoData = string.Empty;
        private string geoText = string.Empty;
        /// <summary>
        /// The defaults here differ from ReadXml's fallbacks: a new object uses Point mode, but a
        /// read with no attribute falls back to Custom mode; a missing Action falls back to Remove.
        /// </summary>
        private bool ignoreEmptyInput = true;
        private ActivityAction action;
        private InputMode inputMode = InputMode.Point;


        /// <summary>
        /// Gets or sets the longitude of the clicked point.
        /// </summary>
        public string PointLongitude
        {
            get { return this.pointLongitude; }
            set { this.pointLongitude = value; }
        }

        /// <summary>
        /// Gets or sets the latitude of the clicked point.
        /// </summary>
        public string PointLatitude
        {
            get { return this.pointLatitude; }
            set { this.pointLatitude = value; }
        }

        /// <summary>
        /// Gets or sets a custom geoData string.
        /// </summary>
        public string Custom
        {
            get { return this.custom; }
            set { this.custom = value; }
        }

        /// <summary>
        /// Gets or sets the geodata.
        /// </summary>
        public string GeoData
        {
            get { return this.geoData; }
            set { this.geoData = value; }
        }

        /// <summary>
        /// Gets or sets the location description.
        /// </summary>
        public string GeoText
        {
            get { return this.geoText; }
            set { this.geoText = value; }
        }

        /// <summary>
        /// Gets or sets whether or not to ignore empty input strings.
        /// </summary>
        public bool IgnoreEmptyInput
        {
            get { return this.ignoreEmptyInput; }
            set { this.ignoreEmptyInput = value; }
        }

        /// <summary>
        /// Gets or sets the action to take on the geolocation element of the object.
        /// </summary>
        public ActivityAction Action
        {
            get { return this.action; }
            set { this.action = value; }
        }

        /// <summary>
        /// Gets or sets the input mode that is defined by the picker.
        /// </summary>
        public InputMode InputMode
        {
            get { return this.inputMode; }
            set { this.inputMode = value; }
        }

        #region ILfSerializable Members

        /// <summary>
        /// Reads the ReadXml version of this Object into the properties of this object.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="version">The version.</param>
        /// <param name="provider">The provider.</param>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                // Read in all the element properties
                this.GeoData = XmlUtility.GetAttributeAsString(reader, XmlElementGeoData, "{}");
                this.GeoText = XmlUtility.GetAttributeAsString(reader, XmlElementGeoText, string.Empty);
                this.PointLongitude = XmlUtility.GetAttributeAsString(reader, XmlElementPointLongitude, string.Empty);
                this.PointLatitude = XmlUtility.GetAttributeAsString(reader, XmlElementPointLatitude, string.Empty);
                this.Custom = XmlUtility.GetAttributeAsString(reader, XmlElementCustom, string.Empty);
                this.IgnoreEmptyInput = XmlUtility.GetAttributeAsBoolean(reader, XmlElementIgnoreEmptyInput, new bool?(true));
                this.Action = XmlUtility.GetAttributeAsEnum<ActivityAction>(reader, XmlElementAction, ActivityAction.Remove);
                this.InputMode = XmlUtility.GetAttributeAsEnum<InputMode>(reader, XmlElementInputMode, InputMode.Custom);
                // Every value is taken from attributes, so Skip then moves past the whole element,
                // children included.
                reader.Skip(); //Skip element
            }
        }

        /// <summary>
        /// Writes this object to its XML representation.
        /// </summary>
        /// <param name="writer">XmlWriter to write to.</param>
        /// <param name="provider">The service provider.</param>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            writer.WriteAttributeString(XmlElementGeoData, this.GeoData);
            writer.WriteAttributeString(XmlElementGeoText, this.GeoText);
            writer.WriteAttributeString(XmlElementPointLongitude, this.PointLongitude);
            writer.WriteAttributeString(XmlElementPointLatitude, this.PointLatitude);
            writer.WriteAttributeString(XmlElementCustom, this.Custom);
            XmlUtility.WriteAttributeString(writer, XmlElementIgnoreEmptyInput, this.IgnoreEmptyInput);
            XmlUtility.WriteAttributeString(writer, XmlElementAction, this.Action);
            XmlUtility.WriteAttributeString(writer, XmlElementInputMode, this.InputMode);
            writer.WriteEndElement();
        }
        #endregion

        /// <summary>
        /// Clones the current GeographyOptions object to another new GeographyOptions object.
        /// </summary>
        /// <returns>A new clone of a GeographyOptions object.</returns>
        public object Clone()
        {
            // A shallow copy is enough because every field is a string, a bool or an enum.
            return this.MemberwiseClone();
        }
    }

    /// <summary>
    /// Represents a deprecated type for geolocation information.
    /// </summary>
    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    public class GeolocationInfo : ICloneable, ILfSerializable
    {
        /// <summary>
        /// Kept only so older XML still reads; it holds no data.
        /// </summary>
        public const string XmlElementName = "Geography";
        #region ICloneable Members

        public object Clone()
        {
            return this.MemberwiseClone();
        }

        #endregion

        #region ILfSerializable Members

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                // A self-closing element has no end tag, so ReadEndElement is only called otherwise.
                bool isEmpty = reader.IsEmptyElement;
                reader.ReadStartElement(XmlElementName);
                if (!isEmpty)
                    reader.ReadEndElement();
            }
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            writer.WriteEndElement();
        }

        #endregion
    }


    /// <summary>
    /// Represents a deprecated type that was used by this activity.
    /// </summary>
    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    public class GeolocationOptions : ILfSerializable, ICloneable
    {
        // Xml represenation strings.
        private const string XmlElementName = "Options";
        /// <summary>
        /// This constant is never written or read.
        /// </summary>
        private const string XmlElementGeoOptions = "GeoOptions";

        private GeographyOptions geoOptions;

        /// <summary>
        /// Initialize GeolocationOptions.
        /// </summary>
        /// <param name="geoOptions">GeographyOptions representing the options.</param>
        public GeolocationOptions(GeographyOptions geoOptions)
        {
            // The instance passed in is stored as given, not copied.
            this.GeoOptions = geoOptions;
        }

        /// <summary>
        /// Initialize GeolocationOption with the default implementation.
        /// </summary>
        public GeolocationOptions()
        {
            this.GeoOptions = new GeographyOptions();
        }

        /// <summary>
        /// Gets or sets the GeographyOptions to retreive from the XML.
        /// </summary>
        public GeographyOptions GeoOptions
        {
            get { return this.geoOptions; }
            set { this.geoOptions = value; }
        }

        #region ICloneable Members

        /// <summary>
        /// This method copies the current geolocation option to a new one.
        /// </summary>
        /// <returns>In this case an object that's been cast as a new GoelocationOptions. </returns>
        public object Clone()
        {
            GeolocationOptions newOptions = new GeolocationOptions();
            // Throws if GeoOptions has been set to null.
            newOptions.GeoOptions = this.GeoOptions.Clone() as GeographyOptions;
            return newOptions;
        }

        #endregion

        #region ILfSerializable Members

        /// <summary>
        /// This method reads in xml to populate the GeoOptions.
        /// </summary>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                // Steps onto the nested GeographyOptions element, which is read and skipped before
                // the closing tag is consumed.
                reader.Read();

                // Read Geography options
                this.GeoOptions.ReadXml(reader, version, provider);
                reader.ReadEndElement();
            }
        }

        /// <summary>
        /// This method writes the GeographyOptions as xml.
        /// </summary>
        /// <param name="writer">The XmlWriter that will contain the member variables to be represented in xml form. </param>
        /// <param name="provider">The service provider for this object, which we don't know.</param>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);

            // Write Geography options
            this.GeoOptions.WriteXml(writer, provider);
            writer.WriteEndElement();
        }

        #endregion
    }
}
