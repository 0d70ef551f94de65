using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Xml;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Obnevio.Serialization;
using Obnevio.Workflow.Activities.PDF.Field;
using Obnevio.Workflow.ComponentModel.PDF.Field;
using Rectangle = System.Drawing.Rectangle;

namespace Obnevio.Workflow.Activities.PDF
{
    /// <summary>
    /// PDF Utility class.
    /// </summary>
    public static class PDFUtility
    {
        #region Constants

        /// <summary>
        /// Image resolution values in dots per inch.
        /// </summary>
        internal const int DefaultImgDpi = 96;

        internal const int MinimumImgDpi = 72;

        /// <summary>
        /// The single capture group takes the whole last run of digits, since the optional
        /// prefix must end on a non-digit; for "Group12" it captures "12".
        /// </summary>
        public static string DefaultGroupRegex = "(?:.*\\D)?(\\d+)";

        /// <summary>
        /// The default pattern before it captured whole numbers; groups saved with it still hold it.
        /// </summary>
        public static string LegacyGroupRegex = ".*(\\d+)";

        /// <summary>
        /// Written to a checkbox as its unchecked state when the field has no unchecked export
        /// value of its own.
        /// </summary>
        public static string CheckboxUncheckedValue = "Off";

        #endregion Constants

        #region Field Related Methods

        #region GetFieldDisplayValue

        /// <summary>
        /// Gets the field display value.
        /// </summary>
        /// <param name="pdfField">The PDF field.</param>
        /// <param name="forReader">Get the value for Obnevio PDF Reader or not</param>
        /// <returns>The display value</returns>
        public static string GetFieldDisplayValue(PDFFieldProxy pdfField, bool forReader)
        {
            string displayValue = string.Empty;

            // Push buttons and unknown types fall through and give an empty string, never null.
            switch (pdfField.Type)
            {
                case PDFFieldType.TextBox:
                    displayValue = GetFieldDisplayValueCore((PDFTextBoxFieldProxy)pdfField);
                    break;
                case PDFFieldType.CheckBox:
                    displayValue = GetFieldDisplayValueCore((PDFCheckBoxFieldProxy)pdfField, forReader);
                    break;
                case PDFFieldType.RadioButton:
                    displayValue = GetFieldDisplayValueCore((PDFRadioButtonsFieldProxy)pdfField);
                    break;
                case PDFFieldType.DropDownList:
                    displayValue = GetFieldDisplayValueCore((PDFDropDownListFieldProxy)pdfField);
                    break;
                case PDFFieldType.ListBox:
                    displayValue = GetFieldDisplayValueCore((PDFListBoxFieldProxy)pdfField);
                    break;
                case PDFFieldType.Signature:
                    displayValue = GetFieldDisplayValueCore((PDFSignatureFieldProxy)pdfField);
                    break;
                case PDFFieldType.PushButton:
                    break;
                case PDFFieldType.Unknown:
                default:
                    break;
            }

            return displayValue;
        }

        /// <summary>
        /// Gets the field display value.
        /// </summary>
        /// <param name="pdfField">The PDF field.</param>
        /// <param name="forReader">Get the value for Obnevio PDF Reader or not</param>
        /// <returns>The display value</returns>
        private static string GetFieldDisplayValueCore(PDFCheckBoxFieldProxy pdfField, bool forReader)
        {
            if (forReader)
            {
                // The PDF Reader always gets the not-applicable text, whatever the checkbox state.
                return Resources.NotApplicable;
            }
            else
            {
                // InternalValue can hold a bool or a raw string, depending on how SetFieldValue
                // was called.
                if (pdfField.InternalValue is bool)
                {
                    PDFCheckBoxField.PDFCheckBoxFieldValueType fieldValue = (bool)pdfField.InternalValue ? PDFCheckBoxField.PDFCheckBoxFieldValueType.Checked : PDFCheckBoxField.PDFCheckBoxFieldValueType.Unchecked;
                    return Obnevio.AttributeHelper.GetDisplayName<PDFCheckBoxField.PDFCheckBoxFieldValueType>(fieldValue);
                }
                else if (pdfField.FieldValue != null)
                {
                    return pdfField.FieldValue;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Gets the field display value.
        /// </summary>
        /// <param name="pdfField">The PDF field.</param>
        /// <returns>The display value</returns>
        private static string GetFieldDisplayValueCore(PDFDropDownListFieldProxy pdfField)
        {
            // Maps an export key to its display text by position; the key and value collections
            // must stay the same length and order.
            int index = pdfField.FieldOptionKeys.IndexOf(pdfField.FieldValue);
            if (index != -1)
            {
                return pdfField.FieldOptionValues[index];
            }
            else
            {
                return pdfField.FieldValue;
            }
        }

        /// <summary>
        /// Gets the field display value.
        /// </summary>
        /// <param name="pdfField">The PDF field.</param>
        /// <returns>The display value</returns>
        private static string GetFieldDisplayValueCore(PDFListBoxFieldProxy pdfField)
        {
            if (pdfField.MultiSelect)
            {
                Collection<string> values = new Collection<string>();
                int index = 0;
                // Each selected key is shown by its display text when found in the options, and by
                // the raw key when not.
                foreach (string listKey in pdfField.FieldValue)
                {
                    index = pdfField.FieldOptionKeys.IndexOf(listKey);
                    if (index == -1)
                    {
                        values.Add(listKey);
                    }
                    else
                    {
                        values.Add(pdfField.FieldOptionValues[index]);
                    }
                }

                string listValue = string.Empty;
                foreach (string value in values)
                {
                    listValue += value + "; ";
                }

                if (!string.IsNullOrEmpty(listValue))
                {
                    // Cuts off the final "; " separator. Example: "A; B; " becomes "A; B".
                    listValue = listValue.Substring(0, listValue.LastIndexOf(";"));
                }

                return listValue;
            }
            else if (pdfField.FieldOptionValues.Count > 0 && pdfField.FieldValue.Count > 0)
            {
                return pdfField.FieldValue[0];
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the field display value.
        /// </summary>
        /// <param name="pdfField">The PDF field.</param>
        /// <returns>The display value</returns>
        private static string GetFieldDisplayValueCore(PDFRadioButtonsFieldProxy pdfField)
        {
            return pdfField.FieldValue;
        }

        /// <summary>
        /// Gets the field display value.
        /// </summary>
        /// <param name="pdfField">The PDF field.</param>
        /// <returns>The display value</returns>
        private static string GetFieldDisplayValueCore(PDFSignatureFieldProxy pdfField)
        {
            return Resources.SignatureFieldData;
        }

        /// <summary>
        /// Gets the field display value.
        /// </summary>
        /// <param name="pdfField">The PDF field.</param>
        /// <returns>The display value</returns>
        private static string GetFieldDisplayValueCore(PDFTextBoxFieldProxy pdfField)
        {
            return pdfField.FieldValue;
        }

        #endregion GetFieldDisplayValue

        #region SetFieldValue

        /// <summary>
        /// Sets the field value.
        /// </summary>
        /// <param name="pdfField">The PDF Field.</param>
        /// <param name="fieldValue">The value to set the field to.</param>
        public static void SetFieldValue(PDFFieldProxy pdfField, object fieldValue)
        {
            switch (pdfField.Type)
            {
                case PDFFieldType.TextBox:
                    SetFieldValueCore((PDFTextBoxFieldProxy)pdfField, fieldValue);
                    break;
                case PDFFieldType.CheckBox:
                    SetFieldValueCore((PDFCheckBoxFieldProxy)pdfField, fieldValue);
                    break;
                case PDFFieldType.RadioButton:
                    SetFieldValueCore((PDFRadioButtonsFieldProxy)pdfField, fieldValue);
                    break;
                case PDFFieldType.DropDownList:
                    SetFieldValueCore((PDFDropDownListFieldProxy)pdfField, fieldValue);
                    break;
                case PDFFieldType.ListBox:
                    SetFieldValueCore((PDFListBoxFieldProxy)pdfField, fieldValue);
                    break;
                case PDFFieldType.Signature:
                    SetFieldValueCore((PDFSignatureFieldProxy)pdfField);
                    break;
                case PDFFieldType.PushButton:
                case PDFFieldType.Unknown:
                default:
                    break;
            }
        }

        /// <summary>
        /// Sets the field value.
        /// </summary>
        /// <param name="pdfField">The PDF Field.</param>
        /// <param name="fieldValue">The value to set the radio button to.</param>
        private static void SetFieldValueCore(PDFCheckBoxFieldProxy pdfField, object fieldValue)
        {
            // Values that are neither bool nor string are ignored and the old value stays.
            if (fieldValue is bool)
            {
                pdfField.InternalValue = (bool)fieldValue;
            }
            else if (fieldValue is string)
            {
                string stringValue = fieldValue as string;
                // Only the exact localized Checked and Unchecked texts become bools; any other
                // string is stored as is and later skipped when writing to the PDF.
                if (stringValue == Resources.PDFCheckBoxFieldValue_Checked)
                {
                    pdfField.InternalValue = true;
                }
                else if (stringValue == Resources.PDFCheckBoxFieldValue_Unchecked)
                {
                    pdfField.InternalValue = false;
                }
                else
                {
                    pdfField.InternalValue = stringValue;
                }
            }
        }

        /// <summary>
        /// Sets the field value.
        /// </summary>
        /// <param name="pdfField">The PDF Field.</param>
        /// <param name="fieldValue">The value to set the drop down list to.</param>
        private static void SetFieldValueCore(PDFDropDownListFieldProxy pdfField, object fieldValue)
        {
            if (fieldValue is string)
            {
                pdfField.FieldValue = fieldValue as string;
            }
        }

        /// <summary>
        /// Sets the field value.
        /// </summary>
        /// <param name="pdfField">The PDF Field.</param>
        /// <param name="fieldValue">The value to set the list box to.</param>
        private static void SetFieldValueCore(PDFListBoxFieldProxy pdfField, object fieldValue)
        {
            // Checks for List<string> specifically; any other collection type is ignored.
            if (fieldValue is List<string>)
            {
                // The list is copied into a new collection, so later changes to the caller's list
                // do not reach the field.
                pdfField.FieldValue = new Collection<string>(fieldValue as List<string>);
            }
            else if (fieldValue is string)
            {
                pdfField.FieldValue = new Collection<string>();
                pdfField.FieldValue.Add((string)fieldValue);
            }
        }

        /// <summary>
        /// Sets the field value.
        /// </summary>
        /// <param name="pdfField">The PDF Field.</param>
        /// <param name="fieldValue">The value to set the radio button group to.</param>
        private static void SetFieldValueCore(PDFRadioButtonsFieldProxy pdfField, object fieldValue)
        {
            if (fieldValue is string)
            {
                pdfField.FieldValue = (string)fieldValue;
            }
        }

        /// <summary>
        /// Sets the field value.
        /// </summary>
        /// <param name="pdfField">The PDF Field.</param>
        private static void SetFieldValueCore(PDFSignatureFieldProxy pdfField)
        {
            // do nothing.
        }

        /// <summary>
        /// Sets the field value.
        /// </summary>
        /// <param name="pdfField">The PDF Field.</param>
        /// <param name="fieldValue">The value to set the text box to.</param>
        private static void SetFieldValueCore(PDFTextBoxFieldProxy pdfField, object fieldValue)
        {
            if (fieldValue is string)
            {
                pdfField.FieldValue = (string)fieldValue;
            }
        }

        #endregion SetFieldValue

        #region WriteFieldValueToPDF

        /// <summary>
        /// Maps the field value from PDFFieldProxy to iTextStamper AcroField.
        /// </summary>
        /// <param name="stamperAcroFields">iTextStamper AcroFields in PDF.</param>
        /// <param name="pdfField">The PDF field.</param>
        /// <returns>A collection of possible errors that occured while trying to set the field.</returns>
        public static List<PDFFieldError> WriteFieldValueToPDF(AcroFields stamperAcroFields, PDFFieldProxy pdfField)
        {
            // Unselected fields are never written and always give an empty error list.
            if (pdfField.Selected)
            {
                switch (pdfField.Type)
                {
                    case PDFFieldType.TextBox:
                        WriteFieldValueToPDFCore(stamperAcroFields, (PDFTextBoxFieldProxy)pdfField);
                        break;
                    case PDFFieldType.CheckBox:
                        WriteFieldValueToPDFCore(stamperAcroFields, (PDFCheckBoxFieldProxy)pdfField);                        
                        break;
                    case PDFFieldType.RadioButton:
                        // Only choice fields can report invalid values; text and checkbox writes
                        // never add errors.
                        return WriteFieldValueToPDFCore(stamperAcroFields, (PDFRadioButtonsFieldProxy)pdfField);                        
                        
                    case PDFFieldType.DropDownList: // Combo Box
                        return WriteFieldValueToPDFCore(stamperAcroFields, (PDFDropDownListFieldProxy)pdfField);
                       
                    case PDFFieldType.ListBox:
                        return WriteFieldValueToPDFCore(stamperAcroFields, (PDFListBoxFieldProxy)pdfField);                        
                        
                    case PDFFieldType.Signature:
                    case PDFFieldType.PushButton:
                    case PDFFieldType.Unknown:
                    default:
                        break;
                }
            }

            return new List<PDFFieldError>();
        }

        /// <summary>
        /// Writes the field value to the PDF.
        /// </summary>
        /// <param name="stamperAcroFields">Form fields for itextStamper.</param>
        /// <param name="pdfField">The check box field.</param>
        private static void WriteFieldValueToPDFCore(AcroFields stamperAcroFields, PDFCheckBoxFieldProxy pdfField)
        {
            if (pdfField.InternalValue is bool)
            {
                // Checked writes the checked export value. Unchecked writes the field's own
                // unchecked value, or "Off" when that value is empty.
                stamperAcroFields.SetField(pdfField.Name, (bool)pdfField.InternalValue ? pdfField.CheckedValue : string.IsNullOrEmpty(pdfField.UncheckedValue) ? CheckboxUncheckedValue : pdfField.UncheckedValue);
            }
        }

        /// <summary>
        /// Writes the field value to the PDF.
        /// </summary>
        /// <param name="stamperAcroFields">Form fields for itextStamper.</param>
        /// <param name="pdfField">The drop down list field.</param>
        /// <returns>A collection of possible errors that occured while trying to set the field.</returns>
        private static List<PDFFieldError> WriteFieldValueToPDFCore(AcroFields stamperAcroFields, PDFDropDownListFieldProxy pdfField)
        {
            List<PDFFieldError> errors = new List<PDFFieldError>();

            // Editable combo boxes accept any text, and so does a list with no known options;
            // otherwise the value must match one of the option values exactly.
            if (pdfField.IsEditable || pdfField.FieldOptionValues.Contains(pdfField.FieldValue) || pdfField.FieldOptionValues.Count == 0)
            {
                stamperAcroFields.SetField(pdfField.Name, pdfField.FieldValue);
            }
            else
            {
                PDFFieldError error = new PDFFieldError(pdfField.Name, pdfField.TokenName, pdfField.FieldValue, PDFFieldResult.InvalidListValue, true);
                errors.Add(error);
            }

            return errors;
        }

        /// <summary>
        /// Writes the field value to the PDF.
        /// </summary>
        /// <param name="stamperAcroFields">Form fields for itextStamper.</param>
        /// <param name="pdfField">The list box field.</param>
        /// <returns>A collection of possible errors that occured while trying to set the field.</returns>
        private static List<PDFFieldError> WriteFieldValueToPDFCore(AcroFields stamperAcroFields, PDFListBoxFieldProxy pdfField)
        {
            List<PDFFieldError> errors = new List<PDFFieldError>();
           
            // only write when list length is great than zero.
            if (pdfField.FieldValue.Count > 0)
            {
                // A single-select list with more than one value is skipped without writing
                // anything or reporting an error.
                if (pdfField.MultiSelect || pdfField.FieldValue.Count == 1)
                {
                    // Refresh the listOptionKeys if needed.
                    if (pdfField.FieldOptionKeys.Count == 0 || pdfField.FieldOptionValues.Count == 0)
                    {
                        // Options are reloaded from the PDF when either collection is empty, so
                        // keys and display texts come from the same source and line up by index.
                        pdfField.FieldOptionKeys = new Collection<string>(stamperAcroFields.GetListOptionExport(pdfField.Name));
                        pdfField.FieldOptionValues = new Collection<string>(stamperAcroFields.GetListOptionDisplay(pdfField.Name));
                    }

                    // iTextStamper did not check whether values exist in optionKeys.
                    List<string> selectedList = new List<string>();
                    int index;
                    foreach (string listValue in pdfField.FieldValue)
                    {
                        // A value that matches an export key is used as it is. Otherwise a
                        // matching display text is turned into its key at the same index.
                        if (pdfField.FieldOptionKeys.Contains(listValue))
                        {
                            selectedList.Add(listValue);
                        }
                        else
                        {
                            index = pdfField.FieldOptionValues.IndexOf(listValue);
                            if (index > -1)
                            {
                                // the listValue is option values in PDF.
                                selectedList.Add(pdfField.FieldOptionKeys[index]);
                            }
                            else if (pdfField.FieldOptionKeys.Count > 0)
                            {
                                PDFFieldError error = new PDFFieldError(pdfField.Name, pdfField.TokenName, listValue, PDFFieldResult.InvalidListValue, true);
                                errors.Add(error);
                            }
                        }
                    }

                    string[] selectedValues = new string[selectedList.Count];
                    selectedList.CopyTo(selectedValues, 0);
                    // Only the matched keys are selected, so when every value is invalid the
                    // selection is set to an empty array.
                    stamperAcroFields.SetListSelection(pdfField.Name, selectedValues);
                }                
            }

            return errors;
        }

        /// <summary>
        /// Writes the field value to the PDF.
        /// </summary>
        /// <param name="stamperAcroFields">Form fields for itextStamper.</param>
        /// <param name="pdfField">The radio button group field.</param>
        /// <returns>A collection of possible errors that occured while trying to set the field.</returns>
        private static List<PDFFieldError> WriteFieldValueToPDFCore(AcroFields stamperAcroFields, PDFRadioButtonsFieldProxy pdfField)
        {
            List<PDFFieldError> errors = new List<PDFFieldError>();

            // Matched against the option values exactly; a value that does not match is reported
            // and nothing is written.
            if (pdfField.OptionValues.Contains(pdfField.FieldValue))
            {
                stamperAcroFields.SetField(pdfField.Name, pdfField.FieldValue);
            }
            else
            {
                PDFFieldError error = new PDFFieldError(pdfField.Name, pdfField.TokenName, pdfField.FieldValue, PDFFieldResult.InvalidListValue, true);
                errors.Add(error);
            }

            return errors;
        }

        /// <summary>
        /// Writes the field value to the PDF.
        /// </summary>
        /// <param name="stamperAcroFields">Form field collection for itextStamper.</param>
        /// <param name="pdfField">The text box field.</param>
        private static void WriteFieldValueToPDFCore(AcroFields stamperAcroFields, PDFTextBoxFieldProxy pdfField)
        {
            stamperAcroFields.SetField(pdfField.Name, pdfField.FieldValue);
        }

        #endregion WriteFieldValueToPDF   

        #region ReadXml

        internal static PDFFieldProxy ReadProxyFromXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            const string fieldElementTypeAttribute = "Type";

            // The field class is chosen from the Type attribute through the designer type named on
            // that enum value.
            PDFFieldType fieldType = reader.GetAttributeAsEnum<PDFFieldType>(fieldElementTypeAttribute, PDFFieldType.Unknown);
            bool isRead = true;
            if (fieldType != PDFFieldType.Unknown)
            {
                Obnevio.ComponentModel.EnumDesignerAttribute designerAttr = AttributeHelper.GetEnumValueAttribute<Obnevio.ComponentModel.EnumDesignerAttribute>(fieldType);
                if (designerAttr != null)
                {
                    Type designerType = TypeGetter.GetType(designerAttr.DesignerTypeName);
                    if (designerType != null)
                    {
                        // If the designer type does not derive from PDFFieldProxy, the element is
                        // not consumed here and null is returned.
                        PDFFieldProxy fieldProxy = Activator.CreateInstance(designerType) as PDFFieldProxy;
                        if (fieldProxy != null)
                        {
                            isRead = false;
                            fieldProxy.ReadXml(reader, version, provider);
                        }

                        return fieldProxy;
                    }
                }
            }

            // Skips the unreadable element so the reader moves on to the next Field sibling.
            if (isRead)
            {
                reader.ReadToNextSibling("Field");
            }

            return null;
        }
        #endregion ReadXml

        #endregion Field Related Methods
    }
}
