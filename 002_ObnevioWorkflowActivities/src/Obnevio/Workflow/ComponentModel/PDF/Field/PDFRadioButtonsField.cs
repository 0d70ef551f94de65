/*
 * Represents a group of radio buttons and also, through WasACheckbox, a checkbox that
 * PDFFieldFactory.CreatePDFField reclassified because its appearance states did not match a
 * standard boolean set. FillFieldValueCore records the possible states and the current value in a
 * PDFRadioButtonsFieldData. For such reclassified checkboxes, it also attaches the checkbox
 * reading of the same field. The factory sets WasACheckbox after construction and before calling
 * FillFieldData, so the flag must be set by then to have any effect.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Obnevio.DocumentServices;
using iTextSharp.text.pdf;
using Obnevio.Serialization;

namespace Obnevio.Workflow.ComponentModel.PDF.Field
{
    [Serializable]
    public class PDFRadioButtonsField : PDFField
    {
        #region Constructors

        public PDFRadioButtonsField(string fieldName, float[] fieldPositions, AcroFields.Item item) :
            base(fieldName, fieldPositions, item)
        {
            this.Type = PDFFieldType.RadioButton;
        }

        #endregion
        #region Properties

        /// <summary>
        /// Defaults to false; CreatePDFField sets it to true when the field's PDF type was
        /// CheckBox.
        /// </summary>
        public bool WasACheckbox { get; set; }

        #endregion

        #region Inherited methods

        protected override bool FillFieldValueCore(AcroFields acroFields)
        {
            PDFRadioButtonsFieldData fieldData = new PDFRadioButtonsFieldData();
            fieldData.FillData(acroFields, this.Name);
            this.FieldData = fieldData;

            // The same field is read twice, once as radio options and once as checkbox data, so
            // consumers that expected a checkbox can still find its data in CheckBoxData.
            if (this.WasACheckbox)
            {
                PDFCheckBoxField.PDFCheckBoxFieldData checkboxData = new PDFCheckBoxField.PDFCheckBoxFieldData();
                checkboxData.FillData(acroFields, this.Name);
                fieldData.CheckBoxData = checkboxData;
            }

            return true;
        } // End method FillFieldValueCore

        #endregion

        #region Public nested types

        /// <summary>
        /// A type containing all the data in a PDFRadioButtonsField.
        /// </summary>
        public class PDFRadioButtonsFieldData : ICloneable, ILfSerializable
        {
            #region Fields

            public const string XmlElementName = "PdfRadioButtonsFieldData";

            /// <summary>
            /// These start as an empty list and an empty string, so an unfilled object writes empty
            /// elements.
            /// </summary>
            private List<string> optionValues = new List<string>();
            private string selectedValue = string.Empty;

            #endregion

            #region Internal Properties

            /// <summary>
            /// Stays null unless FillFieldValueCore attaches checkbox data for a reclassified
            /// checkbox.
            /// </summary>
            internal PDFCheckBoxField.PDFCheckBoxFieldData CheckBoxData { get; set; }

            internal ReadOnlyCollection<string> OptionValues
            {
                get { return this.optionValues.AsReadOnly(); }
            } // End property OptionValues

            internal string SelectedValue
            {
                get { return this.selectedValue; }
            } // End property SelectedValue

            #endregion

            #region Internal Constructors

            internal PDFRadioButtonsFieldData()
            {

            } // End Constructor

            #endregion

            #region Internal Methods

            internal void FillData(AcroFields acroFields, string fieldName)
            {
                // The options are the field's appearance state names, the same list the factory
                // inspected when reclassifying, and the selection is the field's current value as
                // a string.
                this.optionValues = new List<string>(acroFields.GetAppearanceStates(fieldName));
                this.selectedValue = acroFields.GetField(fieldName);
            }

            #endregion

            #region ICloneable Members

            /// <summary>
            /// Returns a deep copy of this object.
            /// </summary>
            /// <returns></returns>
            public PDFRadioButtonsFieldData Clone()
            {
                // The option list is copied so that changes to the copy's list cannot affect this
                // object; the string is shared because strings are immutable.
                return new PDFRadioButtonsFieldData
                {
                    optionValues = new List<string>(this.optionValues),
                    selectedValue = this.selectedValue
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
                // Acts only when the reader is on a PdfRadioButtonsFieldData element; otherwise
                // both the object and the reader are left unchanged.
                if (string.Equals(reader.Name, XmlElementName, StringComparison.OrdinalIgnoreCase))
                {
                    reader.Read();

                    this.optionValues = PropertySerializer.Deserialize<List<string>>(reader, "OptionValues");
                    // The SelectedValue element is read by position, so it must directly follow
                    // OptionValues, as it does in WriteXml.
                    this.selectedValue = reader.ReadElementContentAsString();

                    reader.ReadEndElement(); // PdfRadioButtonsFieldData
                }
            }

            /// <summary>
            /// Writes an xml element that can be read back in with ReadXml.
            /// </summary>
            /// <param name="writer">The writer.</param>
            /// <param name="provider">A service provider.</param>
            public void WriteXml(System.Xml.XmlWriter writer, IServiceProvider provider)
            {
                writer.WriteStartElement(XmlElementName);

                PropertySerializer.Serialize<List<string>>(this.optionValues, writer, "OptionValues");
                // Writes OptionValues and then SelectedValue, the order in which ReadXml consumes
                // them.
                writer.WriteElementString("SelectedValue", this.selectedValue);

                writer.WriteEndElement(); // PdfRadioButtonsFieldData
            }

            #endregion
        } // End nested type PDFRadioButtonsFieldData

        #endregion
    } // End class PDFRadioButtonsField
} // End namespace Obnevio.Workflow.ComponentModel.PDF.Field
