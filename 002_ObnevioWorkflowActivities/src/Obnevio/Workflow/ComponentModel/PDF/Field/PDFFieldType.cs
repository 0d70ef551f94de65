/*
 * Lists the kinds of PDF form field, and pairs each kind that has one with the proxy type named in
 * its EnumDesigner attribute.
 */
namespace Obnevio.Workflow.ComponentModel.PDF.Field
{
    /// <summary>
    /// The kinds of PDF form field the activities read and write (PDFFieldTypeConverter maps iTextSharp's codes to them).
    /// </summary>
    public enum PDFFieldType
    {
        /// <summary>
        /// Unknown comes first, so it is this enum's default value 0, which an unset field of this
        /// type holds.
        /// </summary>
        Unknown,
        [Obnevio.ComponentModel.EnumDesigner("Obnevio.Workflow.Activities.PDF.Field.PDFTextBoxFieldProxy")]
        TextBox,
        [Obnevio.ComponentModel.EnumDesigner("Obnevio.Workflow.Activities.PDF.Field.PDFCheckBoxFieldProxy")]
        CheckBox,
        [Obnevio.ComponentModel.EnumDesigner("Obnevio.Workflow.Activities.PDF.Field.PDFRadioButtonsFieldProxy")]
        RadioButton,
        [Obnevio.ComponentModel.EnumDesigner("Obnevio.Workflow.Activities.PDF.Field.PDFDropDownListFieldProxy")]
        DropDownList,
        [Obnevio.ComponentModel.EnumDesigner("Obnevio.Workflow.Activities.PDF.Field.PDFListBoxFieldProxy")]
        ListBox,
        /// <summary>
        /// PushButton names no proxy type, unlike the kinds around it.
        /// </summary>
        PushButton,
        [Obnevio.ComponentModel.EnumDesigner("Obnevio.Workflow.Activities.PDF.Field.PDFSignatureFieldProxy")]
        Signature
    }
}
