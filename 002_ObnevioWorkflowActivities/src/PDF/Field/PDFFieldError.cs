using System;
using System.Xml;
using Obnevio.Serialization;

namespace Obnevio.Workflow.Activities.PDF.Field
{
    /// <summary>
    /// Class used to record errors encountered when a sub pattern assigns indices to named capture group values.
    /// </summary>
    #region LF_MOD_38732
    [Serializable]
    public class PDFFieldError : ILfSerializable
    {
        /// <summary>
        /// The name of the group whose index was assigned.
        /// </summary>
        public string GroupName
        {
            get;
            set;
        }

        /// <summary>
        /// The name of the pdf field with the specified index.
        /// </summary>
        public string FieldName
        {
            get;
            set;
        }

        /// <summary>
        /// The caption of the pdf field with the specified index.
        /// </summary>
        public string Caption
        {
            get;
            set;
        }

        /// <summary>
        /// The value assigned to the pdf field. Null if the field does not exist.
        /// </summary>
        public string Value
        {
            get;
            set;
        }

        /// <summary>
        /// The error associated with the value assignment.
        /// </summary>
        public PDFFieldResult ErrorType
        {
            get;
            set;
        }

        /// <summary>
        /// If true, the error prevents the action from completing.
        /// </summary>
        public bool IsWarning
        {
            get;
            set;
        }

        /// <summary>
        /// Initializes an instance of a PDFFieldError.
        /// </summary>
        public PDFFieldError()
        {

        }

        /// <summary>
        /// Initializes an instance of a PDFFieldError.
        /// </summary>
        /// <param name="fieldName">The name of the pdf field.</param>
        /// <param name="caption">The caption of the pdf field.</param>
        /// <param name="value">The value assigned to the pdf field. Null if field with specified index does not exist.</param>
        /// <param name="errorType">PDFFieldResult corresponding to error which occurred.</param>
        /// <param name="isWarning">If true, the error prevents the action from completing.</param>
        public PDFFieldError(string fieldName, string caption, string value, PDFFieldResult errorType, bool isWarning)
        {
            this.FieldName = fieldName;
            this.Caption = caption;
            this.Value = value;
            this.ErrorType = errorType;
            this.IsWarning = isWarning;
        }

        /// <summary>
        /// Initializes an instance of a PDFFieldError.
        /// </summary>
        /// <param name="groupName">The name of the group with the index.</param>
        /// <param name="fieldName">The name of the pdf field being assigned the specified index.</param>
        /// <param name="caption">The caption of the field whose index was assigned.</param>
        /// <param name="value">The value assigned to the pdf field. Null if field with specified index does not exist.</param>
        /// <param name="errorType">PDFFieldResult corresponding to error which occurred.</param>
        /// <param name="isWarning">If true, the error prevents the action from completing.</param>
        public PDFFieldError(string groupName, string fieldName, string caption, string value, PDFFieldResult errorType, bool isWarning)
            : this(fieldName, caption, value, errorType, isWarning)
        {
            this.GroupName = groupName;
        }

        #region ILfSerializable Members

        /// <summary>
        /// Deserializes the PDFFieldError from Xml.
        /// </summary>
        /// <param name="reader">The XmlReader to read data from.</param>
        /// <param name="version">The version of the product that originally saved the XML.</param>
        /// <param name="provider">A service provider to provide serialization support.</param>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // The element order is fixed and must match WriteXml: ErrorType, IsWarning, FieldName,
            // Caption, GroupName, Value.
            reader.ReadStartElement("Error");
            this.ErrorType = XmlUtility.ReadElementContentAsEnum<PDFFieldResult>(reader);
            this.IsWarning = reader.ReadElementContentAsBoolean();
            this.FieldName = reader.ReadElementString();
            // Caption is optional on read so that XML without it still loads; WriteXml always
            // writes it.
            if (reader.Name == "Caption")
            {
                this.Caption = reader.ReadElementString();
            }
            this.GroupName = reader.ReadElementString();
            this.Value = reader.ReadElementString();
            reader.ReadEndElement();
        }

        /// <summary>
        /// Serializes the PDFFieldError to Xml.
        /// </summary>
        /// <param name="writer">The XmlWriter to write data to.</param>
        /// <param name="provider">A service provider to provide serialization support.</param>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement("Error");
            // The enum is written by name, so renaming a PDFFieldResult member breaks reading
            // saved errors.
            writer.WriteElementString("ErrorType", this.ErrorType.ToString());
            XmlUtility.WriteElementString(writer, "IsWarning", this.IsWarning);
            writer.WriteElementString("FieldName", this.FieldName);
            writer.WriteElementString("Caption", this.Caption);
            writer.WriteElementString("GroupName", this.GroupName);
            writer.WriteElementString("Value",this.Value);
            writer.WriteEndElement();
        }

        #endregion

        /// <summary>
        /// Gets the error message.
        /// </summary>
        /// <returns>The error message for the specified error.</returns>
        public override string ToString()
        {
            // Each error type fills its own resource format, with arguments in a fixed order, so
            // that order must match the placeholders in that resource string.
            switch(this.ErrorType)
            {
                case PDFFieldResult.InvalidListValue:
                    return string.Format(Workflow.Resources.PDFFieldActivity_InvalidValueFormat, this.Value, this.Caption);
                case PDFFieldResult.InvalidRegEx:
                    return string.Format(Workflow.Resources.PDFFieldActivity_InvalidRegExFormat, this.GroupName, this.Value);
                case PDFFieldResult.InvalidIndex:
                    return string.Format(Workflow.Resources.PDFFieldActivity_InvalidIndexFormat, this.GroupName, this.Caption, this.Value);
                case PDFFieldResult.DuplicateIndex:
                    return string.Format(Workflow.Resources.PDFFieldActivity_DuplicateIndexFormat, this.GroupName, this.Caption, this.Value);
                case PDFFieldResult.NoIndex:
                    return string.Format(Workflow.Resources.PDFFieldActivity_NoIndexFormat, this.GroupName);
                case PDFFieldResult.TooFewFields:
                    return string.Format(Workflow.Resources.PDFFieldActivity_TooFewFields, this.GroupName);
                default:
                    // An error type not listed here gives an empty message.
                    return string.Empty;
            }
        }
    }
    #endregion
}
