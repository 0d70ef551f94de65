namespace Obnevio.Workflow.ComponentModel.PDF.Field
{
    /// <summary>
    /// The kinds of PDF form field the activities read and write (PDFFieldTypeConverter maps iTextSharp's codes to them).
    /// </summary>
    public enum PDFFieldType
    {
        Unknown,
        TextBox,
        CheckBox,
        RadioButton,
        DropDownList,
        ListBox,
        PushButton,
        Signature
    }
}
