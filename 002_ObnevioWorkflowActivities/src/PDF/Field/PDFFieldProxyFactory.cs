using System;
using Obnevio.Workflow.ComponentModel.PDF.Field;

namespace Obnevio.Workflow.Activities.PDF.Field
{
    /// <summary>
    /// Creates a PDFFieldProxy instance based on another PDFField instance.
    /// </summary>
    public static class PDFFieldProxyFactory
    {
        /// <summary>
        /// This method creates a PDFFieldProxy based on a PDFFieldType.
        /// </summary>
        /// <param name="fieldName">The name of the field.</param>
        /// <param name="caption">The caption associated with the field.</param>
        /// <param name="fieldType">A PDFFieldType indicating the type of the field to create.</param>
        /// <param name="page">The page index of the field.</param>
        /// <param name="tabOrder">The Tab Order of this field.</param>
        /// <returns>A PDFFieldProxy of the same "derived" type.</returns>
        public static PDFFieldProxy CreatePDFFieldProxy(string fieldName, string caption, PDFFieldType fieldType, int page, int tabOrder)
        {
            // Each new proxy gets a new Guid as its token id; use the other overload to keep an
            // existing id.
            return CreatePDFFieldProxy(fieldName, caption, fieldType, page, tabOrder, Guid.NewGuid());
        }

        /// <summary>
        /// This method creates a PDFFieldProxy based on a PDFFieldType with the specified Guid.
        /// </summary>
        /// <param name="fieldName">The name of the field.</param>
        /// <param name="caption">The caption associated with the field.</param>
        /// <param name="fieldType">A PDFFieldType indicating the type of the field to create.</param>
        /// <param name="page">The page index of the field.</param>
        /// <param name="tabOrder">The Tab Order of this field.</param>
        /// <param name="fieldId">The field's Guid.</param>
        /// <returns>A PDFFieldProxy of the same "derived" type and with the specified Guid.</returns>
        public static PDFFieldProxy CreatePDFFieldProxy(string fieldName, string caption, PDFFieldType fieldType, int page, int tabOrder, Guid fieldId)
        {
            PDFFieldProxy proxy = null;
            // A type not listed here returns null, which callers use to skip the field.
            switch (fieldType)
            {
                case PDFFieldType.TextBox:
                    proxy = new PDFTextBoxFieldProxy(fieldName, caption, page, tabOrder);
                    break;
                case PDFFieldType.CheckBox:
                    proxy = new PDFCheckBoxFieldProxy(fieldName, caption, page, tabOrder);
                    break;
                case PDFFieldType.RadioButton:
                    proxy = new PDFRadioButtonsFieldProxy(fieldName, caption, page, tabOrder);
                    break;
                case PDFFieldType.DropDownList:
                    proxy = new PDFDropDownListFieldProxy(fieldName, caption, page, tabOrder);
                    break;
                case PDFFieldType.ListBox:
                    proxy = new PDFListBoxFieldProxy(fieldName, caption, page, tabOrder);
                    break;
                case PDFFieldType.Signature:
                    proxy = new PDFSignatureFieldProxy(fieldName, caption, page, tabOrder);
                    break;
            }

            if (proxy != null)
            {
                // The id is set after construction because the proxy constructors do not take one.
                proxy.TokenId = fieldId;
            }

            return proxy;
        }
    }
}
