using Obnevio.Workflow.ComponentModel.PDF.Subject;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Text.RegularExpressions;
using iTextSharp.text.pdf;

namespace Obnevio.Workflow.ComponentModel.PDF.Field
   {
   /// <summary>
   /// PDFField provides information regarding the given AcroField.
   /// </summary>
   [Serializable]
   [DebuggerDisplay( "Name={name}; Page={page}; Caption={caption}; Type={type}; Tab={tabOrder}" )]
   abstract public class PDFField : IDisposable
      {
      #region Members

      readonly private string name = string.Empty;
      readonly private string caption = string.Empty;
      private object fieldData = null;
      private PDFFieldType type = PDFFieldType.Unknown;

      private List<RectangleF> bound = new List<RectangleF>();
      private int page = -1;
      private int tabOrder = -1;

      /// <summary>
      /// Upper limit on caption length; longer captions are cut to this many characters.
      /// </summary>
      static int MaxCaptionLength = 40;

      #endregion

      #region Properties

      /// <summary>
      /// Gets the type of the field.
      /// </summary>
      /// <value>
      /// The type of the field.
      /// </value>
      public PDFFieldType Type
         {
         get { return type; }
         protected set { type = value; }
         }

      /// <summary>
      /// Gets the name of the field.
      /// </summary>
      /// <value>
      /// The field name.
      /// </value>
      public string Name
         {
         get { return name; }
         }

      /// <summary>
      /// Gets the caption of the field. Please note, the caption is the
      /// TU property instead of the value property
      /// (TU is the shorthand for the PdfName class attribute TOOLTIP holding English text "ToolTipText").
      /// </summary>
      /// <value>
      /// The field caption.
      /// </value>
      public string Caption
         {
         get { return caption; }
         }

      /// <summary>
      /// Gets the page of the field on the PFD form.
      /// If this field is on two pages, the first page number will be returned.
      /// </summary>
      /// <value>
      /// The page of field on the PFD form.
      /// </value>
      public int Page
         {
         get { return page; }
         }

      /// <summary> Gets the tab order of the field </summary>
      public int TabOrder
         {
         get { return tabOrder; }
         }

      /// <summary>
      /// Gets the rectangles of the field.
      /// </summary>
      /// <value>
      /// The coordinates of the field.
      /// </value>
      public List<RectangleF> Bound
         {
         get { return bound; }
         }

      /// <summary>
      /// Gets the field data.
      /// </summary>
      /// <value> The field data. </value>
      public object FieldData
         {
         get { return fieldData; }
         protected set { fieldData = value; }
         }

      #endregion

      #region FieldConstructor

      /// <summary>
      /// Initializes a new instance of the <see cref="PDFField"/> class.
      /// </summary>
      /// <param name="fieldName">Name of the field.</param>
      /// <param name="fieldPositions">The PDF positions.</param>
      /// <param name="item">Contains useful info about a field.</param>
      protected PDFField( string fieldName, float[] fieldPositions, AcroFields.Item item )
         {
         name = fieldName;

         //get the caption text
         PdfDictionary dict = item.GetValue( 0 );
         // Only the first widget's dictionary is read for the tooltip.
         PdfObject pdfObj = dict.Get( PdfName.Tu );

         // Matches the first run of word characters, hyphens and whitespace. For "Name: First",
         // the caption becomes "Name".
         Regex reg = new Regex( @"([\w-]+\s*)+" );

         if ( pdfObj != null && pdfObj.IsString() )
            {
            caption = reg.Match( pdfObj.ToString() ).Value.Trim();
            }
         else
            {
            // With no string tooltip, the field name is used instead. If nothing matches, the
            // caption is empty.
            caption = reg.Match( fieldName ).Value.Trim();
            }

         // may cut off by the middle of a word
         if ( caption.Length > MaxCaptionLength )
            {
            caption = caption.Substring( 0, MaxCaptionLength );
            }

         GetFieldBound( fieldPositions );
         GetFieldTabOrder( item );
         }

      #endregion

      /// <summary>
      /// Fills the field value.
      /// </summary>
      /// <param name="acroFields">The acro fields.</param>
      /// <returns> True, if the field value was filled successfully; otherwise return false.</returns>
      public bool FillFieldData( AcroFields acroFields )
         {
         return FillFieldValueCore( acroFields );
         }

      protected abstract bool FillFieldValueCore( AcroFields acroFields );

      #region Helper

      private void GetFieldBound( float[] fieldPositions )
         {
         // The positions come in groups of five: page, left, bottom, right, top. An empty array
         // leaves page at -1 and bound empty.
         if ( fieldPositions.Length > 0 )
            {
            //this should get the first page of the field
            page = ( int )fieldPositions[0];

            for ( int i = 0; i < fieldPositions.Length; i += 5 )
               {
               // Only widgets on the first page listed are kept.
               if ( fieldPositions[i] == page ) // only display the bound of the first page
                  {
                  float left = fieldPositions[i + 1];
                  float bottom = fieldPositions[i + 2];
                  float right = fieldPositions[i + 3];
                  float top = fieldPositions[i + 4];

                  float width = right - left;
                  float height = top - bottom;
                  // The RectangleF is built from the top edge. For left 10, bottom 20, right 110,
                  // top 50, this gives (10, 50, 100, 30).
                  bound.Add( new RectangleF( left, top, width, height ) );
                  }
               }
            }
         }

      private void GetFieldTabOrder( AcroFields.Item item )
         {
         // The smallest tab order across all widgets is kept. item.Size must be at least 1.
         tabOrder = item.GetTabOrder( 0 );
         for ( int i = 1; i < item.Size; i++ )
            {
            int order = item.GetTabOrder( i );
            if ( order < tabOrder )
               tabOrder = order;
            }
         }
      #endregion

      /// <summary>
      /// Gets the Subject Type of the field.
      /// </summary>
      /// <returns>The subject type of a field.</returns>
      public PDFSubjectType GetSubjectType()
         {
         return PDFSubjectType.Field;
         }

      #region IDisposable Members

      /// <summary>
      /// Releases all resources used by this <see cref="PDFField"/>.
      /// </summary>
      public void Dispose()
         {
         // do nothing
         }

      #endregion
      }
   }
