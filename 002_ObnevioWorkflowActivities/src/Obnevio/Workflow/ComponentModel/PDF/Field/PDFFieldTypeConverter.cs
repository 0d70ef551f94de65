/*
 * Translates iTextSharp's integer AcroFields field-type codes into the workflow's PDFFieldType
 * values, which PDFFieldFactory.CreatePDFField uses to pick the field class to build.
 */
using iTextSharp.text.pdf;

namespace Obnevio.Workflow.ComponentModel.PDF.Field
{
    internal class PDFFieldTypeConverter
    {
        #region Methods

        public static PDFFieldType ToWorkflowType(int pdfFieldType)
        {
            switch (pdfFieldType)
            {
                // Checkboxes map one to one here, but CreatePDFField may later turn a multi-state
                // checkbox into a RadioButton.
                case AcroFields.FIELD_TYPE_CHECKBOX:
                    return PDFFieldType.CheckBox;
                case AcroFields.FIELD_TYPE_COMBO:
                    return PDFFieldType.DropDownList;
                case AcroFields.FIELD_TYPE_LIST:
                    return PDFFieldType.ListBox;
                case AcroFields.FIELD_TYPE_PUSHBUTTON:
                    return PDFFieldType.PushButton;
                case AcroFields.FIELD_TYPE_RADIOBUTTON:
                    return PDFFieldType.RadioButton;
                case AcroFields.FIELD_TYPE_SIGNATURE:
                    return PDFFieldType.Signature;
                case AcroFields.FIELD_TYPE_TEXT:
                    return PDFFieldType.TextBox;
                default:
                    // Any code not listed becomes Unknown, for which CreatePDFField builds no
                    // field and returns null.
                    return PDFFieldType.Unknown;
            }
        }

        #endregion
    } // End class PDFFieldTypeConverter
} // End namespace Obnevio.Workflow.ComponentModel.PDF.Field
