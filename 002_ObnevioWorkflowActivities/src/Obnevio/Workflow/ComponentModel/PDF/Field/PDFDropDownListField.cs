using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel.PDF.Subject;
using System;
using System.Collections.Generic;
using System.Xml;
using System.Collections.ObjectModel;
using iTextSharp.text.pdf;

namespace Obnevio.Workflow.ComponentModel.PDF.Field
   {
   /// <summary>
   /// PDF Drop-Down List Field which can be either fix dropdown field or combo box field.
   /// </summary>
   public class PDFDropDownListField : PDFField
      {
      #region Properties

      private bool isEditable;

      #endregion

      /// <summary>
      /// Initializes a new instance of the <see cref="PDFDropDownListField"/> class.
      /// </summary>
      /// <param name="fieldName">Name of the field.</param>
      /// <param name="fieldPositions">The field positions.</param>
      /// <param name="item">The item.</param>
      public PDFDropDownListField( string fieldName, float[] fieldPositions, AcroFields.Item item )
         : base( fieldName, fieldPositions, item )
         {
         Type = PDFFieldType.DropDownList;

         PdfDictionary dict = item.GetValue( 0 );
         // FF holds the field flags; a missing entry leaves the field not editable.
         PdfNumber num = (PdfNumber)PdfReader.GetPdfObject( dict.Get( PdfName.Ff ) );

         // Combo boxes with the edit flag set are editable.
         if ( num != null && ( num.IntValue & PdfFormField.FF_EDIT ) == PdfFormField.FF_EDIT )
            {
            isEditable = true;
            }
         }

      #region Public Methods

      /// <summary>
      /// Fills the field value.
      /// </summary>
      /// <param name="acroFields">The acro fields.</param>
      /// <returns>
      /// True, if the field value was filled successfully; otherwise return false (if the dropdown list field doesn't have data).
      /// </returns>
      protected override bool FillFieldValueCore( AcroFields acroFields )
         {
         PDFDropDownListFieldData fieldData = new PDFDropDownListFieldData();
         if ( !fieldData.FillData( acroFields, Name, isEditable ) )
            {
            return false;
            }

         this.FieldData = fieldData;
         return true;
         }

      #endregion

      /// <summary>
      /// PDF Drop Down List Field Data
      /// </summary>
      public class PDFDropDownListFieldData : ICloneable, ILfSerializable
         {
         /// <summary>
         /// The PDF field data name
         /// </summary>
         public const string XmlElementName = "PdfDropDownListFieldData";

         #region Methods

         internal PDFDropDownListFieldData()
            {
            // Prevent external classes from using this constructor
            }



         /// <summary>
         /// Fills the data.
         /// </summary>
         /// <param name="acroFields">The acro fields.</param>
         /// <param name="fieldName">Name of the field.</param>
         /// <param name="isEditable">if set to <c>true</c> [is editable].</param>
         /// <returns>
         ///   <c>true</c> if successful; <c>false</c> otherwise.
         /// </returns>
         internal bool FillData( AcroFields acroFields, string fieldName,
            bool isEditable )
            {
            // if this dropdown field doesn't have the display value and export value pair,
            // bypass the creation of field data
            string[] values = acroFields.GetListOptionDisplay( fieldName );
            // A field without an options list is rejected unless it is editable, because an
            // editable combo box still takes free text.
            if ( values == null && !isEditable )
               {
               return false;
               }

            // if this dropdown field doesn't have the export value and display value pair,
            // bypass the creation of field data
            string[] exports = acroFields.GetListOptionExport( fieldName );
            if ( exports == null && !isEditable )
               {
               return false;
               }

            // Only fill up the values when there are both export and display values
            if ( values != null && exports != null )
               {
               displayValues = new List<string>( values );
               exportValues = new List<string>( exports );
               selectedValue = acroFields.GetField( fieldName );
               }

            // The data's own flag is set from the argument, which is the owning field's flag.
            this.isEditable = isEditable;

            return true;
            }

         #endregion

         #region Properties

         internal ReadOnlyCollection<string> DisplayValues
            {
            get
               {
               return this.displayValues.AsReadOnly();
               }
            }

         internal ReadOnlyCollection<string> ExportValues
            {
            get
               {
               return this.exportValues.AsReadOnly();
               }
            }

         internal string SelectedValue
            {
            get
               {
               return this.selectedValue;
               }
            }

         internal bool IsEditable
            {
            get
               {
               return this.isEditable;
               }
            }
         #endregion

         #region Member Variables

         private bool isEditable;
         private List<string> displayValues = new List<string>();
         private List<string> exportValues = new List<string>();
         private string selectedValue = string.Empty;

         #endregion

         #region ICloneable Members

         /// <summary>
         /// Creates a new object that is a copy of the current instance.
         /// </summary>
         /// <returns>
         /// A new object that is a copy of this instance.
         /// </returns>
         public PDFDropDownListFieldData Clone()
            {
            // The lists are copied, so changing the clone does not change the original.
            return new PDFDropDownListFieldData
            {
            displayValues = new List<string>( this.displayValues ),
            exportValues = new List<string>( this.exportValues ),
            selectedValue = this.selectedValue,
            isEditable = this.isEditable
            };
            }

         object ICloneable.Clone()
            {
            return this.Clone();
            }
         #endregion

         #region ILFSerializable

         /// <summary>
         /// Reads the xml.
         /// </summary>
         /// <param name="reader">The reader.</param>
         /// <param name="version">The version.</param>
         /// <param name="provider">The provider.</param>
         public void ReadXml( XmlReader reader, Version version, IServiceProvider provider )
            {
            if ( !string.Equals( reader.Name, PDFDropDownListFieldData.XmlElementName, StringComparison.OrdinalIgnoreCase ) )
               return;

            reader.Read(); // move past parent element

            // The read order must match WriteXml: display values, export values, IsEditable, then
            // SelectedValue.
            this.displayValues = PropertySerializer.Deserialize<List<string>>( reader, "DisplayValues" );
            this.exportValues = PropertySerializer.Deserialize<List<string>>( reader, "ExportValues" );
            this.isEditable = reader.ReadElementContentAsBoolean();
            selectedValue = reader.ReadElementContentAsString();

            reader.ReadEndElement();
            }

         /// <summary>
         /// Writes the object in a xml format to the specified xml writer.
         /// </summary>
         /// <param name="writer">The writer for writing xml data.</param>
         /// <param name="provider">The service provider.</param>
         public void WriteXml( XmlWriter writer, IServiceProvider provider )
            {
            writer.WriteStartElement( XmlElementName );

            PropertySerializer.Serialize( this.displayValues, writer, "DisplayValues" );
            PropertySerializer.Serialize( this.exportValues, writer, "ExportValues" );
            XmlUtility.WriteElementString( writer, "IsEditable", isEditable );
            writer.WriteElementString( "SelectedValue", selectedValue );

            writer.WriteEndElement();
            }
            #endregion
         }
      }
   }
