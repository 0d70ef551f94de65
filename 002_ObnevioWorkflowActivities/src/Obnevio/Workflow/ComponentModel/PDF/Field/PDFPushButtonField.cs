/*
 * Represents a PDF push button, which carries no value: FillFieldValueCore reads nothing and sets
 * no FieldData.
 */
using System;
using Obnevio.DocumentServices;
using iTextSharp.text.pdf;

namespace Obnevio.Workflow.ComponentModel.PDF.Field
{
    [Serializable]
    public class PDFPushButtonField : PDFField
    {
        #region Constructors

        public PDFPushButtonField(string fieldName, float[] fieldPositions, AcroFields.Item item) :
            base(fieldName, fieldPositions, item)
        {
            this.Type = PDFFieldType.PushButton;
        } // End Constructor

        #endregion 

        #region Inherited methods

        protected override bool FillFieldValueCore(iTextSharp.text.pdf.AcroFields acroFields)
        {
            // Reports success so the button is kept even though it has no data to read;
            // CreatePDFField drops fields whose FillFieldData returns false.
            return true;
        } // End method FillFieldValueCore

        #endregion
    } // End class PDFPushButtonField
} // End namespace Obnevio.Workflow.ComponentModel.PDF.Field
