using System;
using System.Xml;

using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel.PDF.Subject;
using iTextSharp.text.pdf;

namespace Obnevio.Workflow.ComponentModel.PDF.Field
   {
   /// <summary>
   /// PDF Check Box Field
   /// </summary>
   [Serializable]
   public class PDFCheckBoxField : PDFField
      {
      /// <summary>
      /// Initializes a new instance of the <see cref="PDFCheckBoxField"/> class.
      /// </summary>
      /// <param name="fieldName">Name of the field.</param>
      /// <param name="fieldPositions">The field positions.</param>
      /// <param name="item">The item.</param>
      public PDFCheckBoxField( string fieldName,
         float[] fieldPositions, AcroFields.Item item )
         : base( fieldName, fieldPositions, item )
         {
         Type = PDFFieldType.CheckBox;
         }

      /// <summary>
      /// Fills the field value.
      /// </summary>
      /// <param name="acroFields">The acro fields.</param>
      /// <returns>
      /// True, if the field value was filled successfully; otherwise return false.
      /// </returns>
      protected override bool FillFieldValueCore( AcroFields acroFields )
         {
         PDFCheckBoxFieldData fieldData = new PDFCheckBoxFieldData();
         fieldData.FillData( acroFields, Name );
         this.FieldData = fieldData;
         return true;
         }

      /// <summary>
      /// PDF Check Box Field Value Type
      /// </summary>
      public enum PDFCheckBoxFieldValueType
         {
         /// <summary>
         /// Neutral
         /// </summary>
         [SRDisplayName( "PDFCheckBoxFieldValue_Neutral" )]
         Neutral = 0,
         /// <summary>
         /// Unchecked
         /// </summary>
         [SRDisplayName( "PDFCheckBoxFieldValue_Unchecked" )]
         Unchecked = 1,
         /// <summary>
         /// Checked
         /// </summary>
         [SRDisplayName( "PDFCheckBoxFieldValue_Checked" )]
         Checked = 2,
         }

      /// <summary>
      /// PDF Check Box Field Data
      /// </summary>
      public class PDFCheckBoxFieldData : ICloneable, ILfSerializable
         {
         /// <summary>
         /// The PDF field data name
         /// </summary>
         public const string XmlElementName = "PdfCheckBoxFieldData";

         #region Methods

         internal PDFCheckBoxFieldData()
            {
            // Prevent external classes from using this constructor
            }

         /// <summary>
         /// Fills the data.
         /// </summary>
         /// <param name="acroFields">The acro fields.</param>
         /// <param name="fieldName">Name of the field.</param>
         internal void FillData( AcroFields acroFields, string fieldName )
            {
            AcroFields.Item item = acroFields.GetFieldItem( fieldName );
            PdfDictionary dict = item.Values[0];

            PdfObject ro = dict.Get( PdfName.As );
            if ( ro != null && ro.IsName() )
               {
               // Any appearance state other than /Off counts as checked. With no /AS name, the
               // state stays Neutral.
               this.state = string.Equals( ro.ToString(), "/Off" ) ? PDFCheckBoxFieldValueType.Unchecked : PDFCheckBoxFieldValueType.Checked;
               }

            // XFA form has non-native checked value
            if ( acroFields.Xfa.XfaPresent )
               {
               string[] states = acroFields.GetAppearanceStates( fieldName );
               // The first state is taken as the checked value and the second, if there is one, as
               // the unchecked value. This assumes GetAppearanceStates returns at least one entry.
               checkedValue = states[0];

               // Some PDFs might not have both states.
               if ( states.Length > 1 )
                  {
                  uncheckedValue = states[1];
                  }
               }
            else
               {
               this.checkedValue = GetCheckedValue( dict );
               }
            }

         private string GetCheckedValue( PdfDictionary dict )
            {
            //Get the Dictionary of Appearances
            dict = dict.GetAsDict( PdfName.Ap );
            if ( dict != null )
               {
               //Get the Dictionary of normal Appearance
               dict = dict.GetAsDict( PdfName.N );
               // select the only valid appearance field value
               foreach ( PdfName name in dict.Keys )
                  {
                  if ( !name.Equals( PdfName.OFF ) )
                     {
                     // Strips the leading '/' from the PDF name, so "/On" becomes "On".
                     return name.ToString().Substring( 1, name.Length - 1 );
                     }
                  }
               }

            // only needed for a PDF created outside the designer
            return "Yes";
            }

         #endregion

         #region Properties

         internal PDFCheckBoxFieldValueType State
            {
            get
               {
               return this.state;
               }
            }

         internal string CheckedValue
            {
            get
               {
               return this.checkedValue;
               }
            }

         internal string UncheckedValue
            {
            get
               {
               return this.uncheckedValue;
               }
            }

         /// <summary>
         /// Gets a value indicating whether the checked value is one of the standard checked values.
         /// </summary>
         public bool IsStandardCheckedValue
            {
            get
               {
               // assume that "Yes", "1", and "Checked" are 3 standard checked values
               return string.Equals( checkedValue, "Yes", StringComparison.OrdinalIgnoreCase ) ||
                  string.Equals( checkedValue, "1", StringComparison.OrdinalIgnoreCase ) ||
                      string.Equals( checkedValue, "Checked", StringComparison.OrdinalIgnoreCase );
               }
            }

         #endregion

         #region Member Variables

         private PDFCheckBoxFieldValueType state = PDFCheckBoxFieldValueType.Neutral;
         private string checkedValue;
         private string uncheckedValue = string.Empty;

         #endregion

         #region ICloneable Members

         /// <summary>
         /// Creates a new object that is a copy of the current instance.
         /// </summary>
         /// <returns>
         /// A new object that is a copy of this instance.
         /// </returns>
         public PDFCheckBoxFieldData Clone()
            {
            // This is a shallow copy; all fields are strings or an enum, so nothing is shared that
            // can change.
            return (PDFCheckBoxFieldData)this.MemberwiseClone();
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
            if ( !string.Equals( reader.Name, PDFCheckBoxFieldData.XmlElementName, StringComparison.OrdinalIgnoreCase ) )
               return;

            reader.Read(); // move past parent element

            // Only State is read back. CheckedValue and UncheckedValue are not saved and stay at
            // their defaults after reading.
            state = XmlUtility.ReadElementContentAsEnum<PDFCheckBoxFieldValueType>( reader );

            reader.ReadEndElement(); // move past field data element
            }

         /// <summary>
         /// Writes the object in a xml format to the specified xml writer.
         /// </summary>
         /// <param name="writer">The writer for writing xml data.</param>
         /// <param name="provider">The service provider.</param>
         public void WriteXml( XmlWriter writer, IServiceProvider provider )
            {
            writer.WriteStartElement( XmlElementName );

            XmlUtility.WriteElementString( writer, "State", state );

            writer.WriteEndElement();
            }

         #endregion
         }
      }
   }
