using System;
using Obnevio.DocumentServices;
using iTextSharp.text.pdf;
using Obnevio.Serialization;

namespace Obnevio.Workflow.ComponentModel.PDF.Field
{
    /// <summary>
    /// A single-value text field. Whether it is multiline comes from the field flags.
    /// </summary>
    [Serializable]
    public class PDFTextBoxField : PDFField
    {
        #region Fields

        private bool multiline = false;

        #endregion

        #region Constructors

        public PDFTextBoxField(string fieldName, float[] fieldPositions, AcroFields.Item item) :
            base(fieldName, fieldPositions, item)
        {
            this.Type = PDFFieldType.TextBox;
            // GetMerged(0) combines the first widget with its parent field, so a flag set on the
            // field itself is found.
            PdfDictionary merged = item.GetMerged(0);
            PdfName key = PdfName.Ff;
            PdfNumber num = (PdfNumber)PdfReader.GetPdfObject(merged.Get(key));
            // Only bit 0x1000 of Ff is tested. Example: Ff 0x1002 sets multiline, while 0x0002
            // does not. A missing Ff entry leaves it false.
            if ((num != null) && ((num.IntValue & 0x1000) == 0x1000))
            {
                this.multiline = true;
            }
        } // End Constructor

        #endregion

        #region Inherited methods

        /// <summary>
        /// Always returns true, so text fields are never dropped here.
        /// </summary>
        protected override bool FillFieldValueCore(AcroFields acroFields)
        {
            PDFTextBoxFieldData fieldData = new PDFTextBoxFieldData();
            fieldData.FillData(acroFields, this.Name, this.multiline);
            this.FieldData = fieldData;
            return true;
        } // End method FillFieldValueCore

        #endregion
        #region Public nested types

        /// <summary>
        /// A type containing all the data in a PDFTextBoxField.
        /// </summary>
        public class PDFTextBoxFieldData : ICloneable, ILfSerializable
        {
            #region Fields

            public const string XmlElementName = "PdfTextBoxFieldData";

            private string text = string.Empty;
            private bool isMultiLine;

            #endregion

            #region Internal Properties

            internal string Text
            {
                get { return this.text; }
            } // End property Text

            internal bool IsMultiLine
            {
                get { return this.isMultiLine; }
            } // End property IsMultiLine

            #endregion

            #region Internal Constructors

            internal PDFTextBoxFieldData()
            {

            } // End Constructor

            #endregion

            #region Internal Methods

            internal void FillData(AcroFields acroFields, string fieldName, bool isMultiLine)
            {
                this.text = acroFields.GetField(fieldName);
                this.isMultiLine = isMultiLine;
            }

            #endregion
            #region ICloneable Members

            /// <summary>
            /// Returns a deep copy of this object.
            /// </summary>
            /// <returns></returns>
            public PDFTextBoxFieldData Clone()
            {
                // Strings are immutable, so copying the reference gives a full copy.
                return new PDFTextBoxFieldData
                {
                    text = this.text,
                    isMultiLine = this.isMultiLine
                };
            } // End method Clone

            object ICloneable.Clone()
            {
                return this.Clone();
            } // End method ICloneable.Clone

            #endregion

            #region ILfSerializable Members

            /// <summary>
            /// Reads from an xml element writen by WriteXml. 
            /// </summary>
            /// <param name="reader">The reader.</param>
            /// <param name="version">The version</param>
            /// <param name="provider">A service provider.</param>
            public void ReadXml(System.Xml.XmlReader reader, Version version, IServiceProvider provider)
            {
                // Nothing is read unless the reader is on this element. Text and IsMultiLine are
                // read by position, so their order must match WriteXml.
                if (string.Equals(reader.Name, XmlElementName, StringComparison.OrdinalIgnoreCase))
                {
                    reader.Read();

                    this.text = reader.ReadElementContentAsString();
                    this.isMultiLine = reader.ReadElementContentAsBoolean();

                    reader.ReadEndElement(); // PdfTextBoxFieldData
                }
            }

            /// <summary>
            /// Writes an xml element that can be read back in with ReadXml.
            /// </summary>
            /// <param name="writer">The writer.</param>
            /// <param name="provider">A service provider.</param>
            public void WriteXml(System.Xml.XmlWriter writer, IServiceProvider provider)
            {
                // Keep this order in step with ReadXml.
                writer.WriteStartElement(XmlElementName);

                writer.WriteElementString("Text", this.text);
                XmlUtility.WriteElementString(writer, "IsMultiLine", this.isMultiLine);

                writer.WriteEndElement(); // PdfTextBoxFieldData
            }

            #endregion

        } // End nested type PDFTextBoxFieldData

        #endregion
    } // End class PDFTextBoxField
} // End namespace Obnevio.Workflow.ComponentModel.PDF.Field
