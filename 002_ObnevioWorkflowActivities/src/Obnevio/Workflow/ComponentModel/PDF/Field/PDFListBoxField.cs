/*
 * Wraps a PDF list box field. The constructor reads the multiselect flag from the field's merged
 * dictionary, and FillFieldValueCore copies the option display texts, export values and current
 * selection into a PDFListBoxFieldData, which it stores as FieldData. That data object carries the
 * list contents to the rest of the workflow, can be deep-copied, and round-trips through XML via
 * WriteXml and ReadXml, which must keep the same element order. PDFFieldFactory.CreatePDFField
 * creates this class for ListBox fields.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Obnevio.DocumentServices;
using iTextSharp.text.pdf;
using Obnevio.Serialization;

namespace Obnevio.Workflow.ComponentModel.PDF.Field
{
    /// <summary>
    /// A ListBox in a PDF document. The ListBox appears as a scrollable
    /// list of items where the user can make one or more selections.
    /// </summary>
    public class PDFListBoxField : PDFField
    {
        #region Fields

        /// <summary>
        /// Set once in the constructor and passed into the data object by FillFieldValueCore; it
        /// stays false unless the Ff flag bit is present.
        /// </summary>
        private bool multiselect = false;

        #endregion

        #region Constructors

        public PDFListBoxField(string fieldName, float[] fieldPositions, AcroFields.Item item) :
            base(fieldName, fieldPositions, item)
        {
            this.Type = PDFFieldType.ListBox;
            // GetMerged(0) gives the first widget's dictionary merged with its field entries, so
            // an Ff flag stored at either level is seen.
            PdfDictionary merged = item.GetMerged(0);
            PdfName key = PdfName.Ff;
            PdfNumber num = (PdfNumber)PdfReader.GetPdfObject(merged.Get(key));
            // Example: Ff = 0x200004 has bit 0x200000 set, so multiselect becomes true; Ff = 4, or
            // no Ff entry at all (num is null), leaves it false.
            if ((num != null) && ((num.IntValue & 0x200000) == 0x200000))
            {
                this.multiselect = true;
            }
        } // End Constructor

        #endregion

        #region Inherited methods

        protected override bool FillFieldValueCore(AcroFields acroFields)
        {
            PDFListBoxFieldData fieldData = new PDFListBoxFieldData();
            // The flag is passed in as a parameter because the data object holds no reference back
            // to this field.
            fieldData.FillData(acroFields, this.Name, this.multiselect);
            this.FieldData = fieldData;
            return true;
        } // End method FillFieldValueCore

        #endregion

        #region Public nested types

        /// <summary>
        /// A type containing all the data in a PDFListBoxField.
        /// </summary>
        public class PDFListBoxFieldData : ICloneable, ILfSerializable
        {
            #region Fields

            public const string XmlElementName = "PdfListBoxFieldData";

            /// <summary>
            /// FillData, ReadXml and Clone replace these lists rather than append to them, and the
            /// properties below expose them only as read-only wrappers.
            /// </summary>
            private List<string> displayValues = new List<string>();
            private List<string> exportValues = new List<string>();
            private List<string> selectedValues = new List<string>();
            private bool multiselect;

            #endregion

            #region Internal Properties

            internal ReadOnlyCollection<string> DisplayValues
            {
                get { return this.displayValues.AsReadOnly(); }
            } // End property DisplayValues

            internal ReadOnlyCollection<string> ExportValues
            {
                get { return this.exportValues.AsReadOnly(); }
            } // End property ExportValues

            internal ReadOnlyCollection<string> SelectedValues
            {
                get { return this.selectedValues.AsReadOnly(); }
            } // End property SelectedValues

            internal bool IsMultiSelect
            {
                get { return this.multiselect; }
            } // End property IsMultiSelect

            #endregion

            #region Internal Constructors

            internal PDFListBoxFieldData()
            {

            } // End Constructor

            #endregion

            #region Internal Methods

            internal void FillData(AcroFields acroFields, string fieldName, bool multiselect)
            {
                string[] displayValues = acroFields.GetListOptionDisplay(fieldName);
                string[] exportValues = acroFields.GetListOptionExport(fieldName);
                // Both option arrays must be present; if either is null, all three lists are reset
                // to empty, so a selection is never kept without its options.
                if (displayValues != null && exportValues != null)
                {
                    this.displayValues = new List<string>(displayValues);
                    this.exportValues = new List<string>(exportValues);
                    this.selectedValues = new List<string>(acroFields.GetListSelection(fieldName));
                }
                else
                {
                    this.displayValues = new List<string>();
                    this.exportValues = new List<string>();
                    this.selectedValues = new List<string>();
                }

                // Stored even when the lists were emptied, so IsMultiSelect still reflects the
                // field's flag.
                this.multiselect = multiselect;
            }

            #endregion

            #region ICloneable Members

            /// <summary>
            /// Returns a deep copy of this object.
            /// </summary>
            /// <returns></returns>
            public PDFListBoxFieldData Clone()
            {
                // New List instances give the copy its own lists; sharing the strings is enough
                // because strings are immutable.
                return new PDFListBoxFieldData
                {
                    displayValues = new List<string>(this.displayValues),
                    exportValues = new List<string>(this.exportValues),
                    selectedValues = new List<string>(this.selectedValues),
                    multiselect = this.IsMultiSelect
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
                // Does nothing, and leaves the reader where it is, unless the reader is on a
                // PdfListBoxFieldData element (the name is compared ignoring case).
                if (string.Equals(reader.Name, XmlElementName, StringComparison.OrdinalIgnoreCase))
                {
                    // Steps past the start tag onto the first child, so the deserializers see
                    // DisplayValues first.
                    reader.Read();

                    this.displayValues = PropertySerializer.Deserialize<List<string>>(reader, "DisplayValues");
                    this.exportValues = PropertySerializer.Deserialize<List<string>>(reader, "ExportValues");
                    this.selectedValues = PropertySerializer.Deserialize<List<string>>(reader, "SelectedValues");

                    // Reads the MultiSelect element by position, not by name, so it must follow
                    // SelectedValues exactly as WriteXml emits it.
                    this.multiselect = reader.ReadElementContentAsBoolean();

                    // Consumes the closing tag, leaving the reader on whatever follows this
                    // element.
                    reader.ReadEndElement(); // PdfListBoxFieldData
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

                // DisplayValues, ExportValues, SelectedValues, then MultiSelect is the order
                // ReadXml expects; changing one side means changing the other.
                PropertySerializer.Serialize<List<string>>(this.displayValues, writer, "DisplayValues");
                PropertySerializer.Serialize<List<string>>(this.exportValues, writer, "ExportValues");
                PropertySerializer.Serialize<List<string>>(this.selectedValues, writer, "SelectedValues");

                XmlUtility.WriteElementString(writer, "MultiSelect", this.multiselect);

                writer.WriteEndElement(); // PdfListBoxFieldData
            }

            #endregion

        } // End nested type PDFListBoxFieldData

        #endregion
    } // End class PDFListBoxField
} // End namespace
