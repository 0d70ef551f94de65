using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Collections;

using Obnevio.Workflow.ComponentModel.PDF.Subject;
using iTextSharp.text.pdf;

namespace Obnevio.Workflow.ComponentModel.PDF.Field
   {
   /// <summary> Collects PDF fields from a PDF form </summary>
   /// <remarks>
   /// This class aggregated PDF fields from a PDF form.
   /// </remarks>
   public class PDFFieldCollection : IEnumerable<PDFField>, IDisposable
      {
      #region Properties

      /// <summary> Gets the number of member PDF fields in this collection. </summary>
      public int Count
         {
         get { return fields.Count; }
         }



      /// <summary> Gets the collection of the field names from the PDF form </summary>
      public ReadOnlyCollection<string> FieldsName
         {
         get { return fieldsName.AsReadOnly(); }
         }

      #endregion

      #region Private Members

      List<PDFField> fields = new List<PDFField>();
      List<string> fieldsName = new List<string>();

      #endregion

      #region Constructors

      /// <summary> Remove public access to the default constructor</summary>
      protected PDFFieldCollection()
         : this( string.Empty, new List<PDFFieldType>(), null )
         {
         }

      /// <summary> Parses the PDF file </summary>
      /// <param name="pdfFile">Full path to the PDF file</param>
      /// <param name="escapedTypes"> A list of fields which should be ignored in this collection </param>
      /// <param name="password"> The pdf file password </param>
      public PDFFieldCollection( string pdfFile, List<PDFFieldType> escapedTypes, byte[] password = null )
         {
         // A missing file also yields an empty collection without any error.
         if ( !string.IsNullOrEmpty( pdfFile ) && File.Exists( pdfFile ) )
            {
            try
               {
               PdfReader pdfReader = new PdfReader( pdfFile, password );
               AcroFields form = pdfReader.AcroFields;

               foreach ( var entry in form.Fields )
                  {
                  string name = entry.Key;

                  PDFFieldType type = PDFFieldTypeConverter.ToWorkflowType( form.GetFieldType( name ) );

                  // Fields whose converted type is in escapedTypes are skipped, and so is a field
                  // for which the factory returns null.
                  if ( !escapedTypes.Contains( type ) )
                     {
                     PDFField field = PDFFieldFactory.CreatePDFField( name, form, entry.Value);

                     if ( field != null )
                        {
                        fields.Add( field );
                        fieldsName.Add( field.Name );
                        }
                     }
                  }
               }
            catch ( IOException ex )
               {
               // iTextSharp reports a file that is not a PDF through this exact message, which is
               // turned into a localized error. Any other IO error is rethrown as it is.
               if(ex.Message == "PDF header signature not found.")
                  {
                  throw new Exception(Resources.PDF_NotPDFError);
                  }
               else
                  {
                  throw;
                  }
               }
            }
         }

      #endregion

      #region IEnumerable<PDFField> Members

      /// <summary> Iterates through all the  PDF fields in this collection </summary>
      public IEnumerator<PDFField> GetEnumerator()
         {
         foreach ( PDFField field in fields )
            {
            yield return field;
            }
         }

      #endregion

      #region IEnumerable Members

      System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
         {
         return fields.GetEnumerator();
         }

      #endregion

      #region IDisposable Members

      /// <summary> Releases all resources used by this <see cref="PDFFieldCollection"/>. </summary>
      public void Dispose()
         {
         foreach ( PDFField field in fields )
            {
            field.Dispose();
            }

         // fieldsName is not cleared here, so FieldsName still lists the names after Dispose.
         fields.Clear();
         }

      #endregion
      }
   }
