/*
 * Turns a PDF field proxy into the grid cell that shows or edits its value. The public method
 * switches on the field type, casts to the matching proxy type and calls an overload. Text boxes
 * get a token-aware text cell. Check boxes, radio buttons and single-select list boxes get a
 * token-aware combo box built by CreateComboBoxCell. Drop-down lists get a combo box of their
 * option values, multi-select list boxes a checked list cell, and signatures a fixed text cell.
 * The disabled flag greys the text of combo-based cells, and forReader affects only check boxes.
 */
using Obnevio.ComponentModel;
using Obnevio.Workflow.Activities.PDF.Field;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.PDF.Field;
using Obnevio.Workflow.UI.DataGridView;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;
using Obnevio.UI;

namespace Obnevio.Workflow.Activities.PDF.UI
{
    public static class PDFFieldDataGridViewCellFactory
    {
        #region Public Methods

        public static DataGridViewCell CreateDataGridViewCellForField(PDFFieldProxy pdfField, IActivityProxyEx proxy, bool disabled, bool forReader)
        {
            DataGridViewCell cell = null;

            // Push buttons, unknown types and any other type get no cell, so callers receive null.
            switch (pdfField.Type)
            {
                case PDFFieldType.TextBox:
                    cell = CreateDataGridViewCellForFieldCore((PDFTextBoxFieldProxy)pdfField, proxy);
                    break;
                case PDFFieldType.CheckBox:
                    cell = CreateDataGridViewCellForFieldCore((PDFCheckBoxFieldProxy)pdfField, proxy, disabled, forReader);
                    break;
                case PDFFieldType.RadioButton:
                    cell = CreateDataGridViewCellForFieldCore((PDFRadioButtonsFieldProxy)pdfField, proxy, disabled);
                    break;
                case PDFFieldType.DropDownList:
                    cell = CreateDataGridViewCellForFieldCore((PDFDropDownListFieldProxy)pdfField, proxy, disabled);
                    break;
                case PDFFieldType.ListBox:
                    cell = CreateDataGridViewCellForFieldCore((PDFListBoxFieldProxy)pdfField, proxy, disabled);
                    break;
                case PDFFieldType.Signature:
                    cell = CreateDataGridViewCellForFieldCore((PDFSignatureFieldProxy)pdfField);
                    break;
                case PDFFieldType.PushButton:
                case PDFFieldType.Unknown:
                default:
                    break;
            }

            return cell;
        }
        #endregion Public Methods

        #region Private Methods
        private static DataGridViewCell CreateDataGridViewCellForFieldCore(PDFCheckBoxFieldProxy pdfField, IActivityProxyEx proxy, bool disabled, bool forReader)
        {
            if (forReader)
            {
                // For a reader grid, a check box field is shown as a real check box cell holding
                // FieldValue rather than as a combo box.
                return new DataGridViewLfCheckBoxCell() { Value = pdfField.FieldValue };
            }

            // Otherwise the choice is a two-item combo box of the localized checked and unchecked
            // captions.
            Collection<string> values = new Collection<string>();
            values.Add(Resources.PDFCheckBoxFieldValue_Checked);
            values.Add(Resources.PDFCheckBoxFieldValue_Unchecked);

            // A bool InternalValue picks one of the two captions; any other InternalValue shows
            // the FieldValue text instead.
            if (pdfField.InternalValue is bool)
            {
                if ((bool)pdfField.InternalValue)
                {
                    return CreateComboBoxCell(values, Resources.PDFCheckBoxFieldValue_Checked, proxy, disabled);
                }
                else
                {
                    return CreateComboBoxCell(values, Resources.PDFCheckBoxFieldValue_Unchecked, proxy, disabled);
                }
            }
            else
            {
                return CreateComboBoxCell(values, pdfField.FieldValue, proxy, disabled);
            }
        }

        private static DataGridViewCell CreateDataGridViewCellForFieldCore(PDFDropDownListFieldProxy pdfField, IActivityProxyEx proxy, bool disabled)
        {
            // IsEditable is passed to the cell. With no option values, the cell is returned with
            // no items, no value and no grey colouring.
            DataGridViewComboBoxWithTokensMenuCell cell = new DataGridViewComboBoxWithTokensMenuCell(pdfField.IsEditable, proxy);
            if (pdfField.FieldOptionValues.Count > 0)
            {
                if (disabled)
                {
                    cell.Style.ForeColor = Color.Gray;
                }

                String[] values = new string[pdfField.FieldOptionValues.Count];
                pdfField.FieldOptionValues.CopyTo(values, 0);
                cell.Items.AddRange(values);

                // FieldValue is looked up among the option keys, and the option value at the same
                // index is shown. For example, keys ["A","B"], values ["Alpha","Beta"] and
                // FieldValue "B" show "Beta". A FieldValue not among the keys is shown as it is.
                int index = pdfField.FieldOptionKeys.IndexOf(pdfField.FieldValue);
                if (index != -1)
                {
                    cell.Value = pdfField.FieldOptionValues[index];
                }
                else
                {
                    cell.Value = pdfField.FieldValue;
                }
            }

            return cell;
        }

        private static DataGridViewCell CreateDataGridViewCellForFieldCore(PDFListBoxFieldProxy pdfField, IActivityProxyEx proxy, bool disabled)
        {
            if (pdfField.MultiSelect)
            {
                // Multi-select list boxes use a checked list cell whose Value is a list of
                // strings.
                DataGridViewCheckedListWithTokensMenuCell cell = new DataGridViewCheckedListWithTokensMenuCell(proxy);
                cell.Style.Alignment = DataGridViewContentAlignment.TopLeft;

                if (pdfField.FieldOptionValues.Count > 0)
                {
                    String[] values = new string[pdfField.FieldOptionValues.Count];
                    pdfField.FieldOptionValues.CopyTo(values, 0);
                    cell.Items.AddRange(values);
                    // Make sure the value contained in the Value property is contained in the Items. 
                    // http://msdn.microsoft.com/en-us/library/system.windows.forms.datagridviewcomboboxcell(v=VS.85).aspx
                    List<String> validValues = new List<string>();
                    // Entry 0 of FieldValue is always kept, and later entries are kept only if
                    // they appear among the option values. For example, options ["x","y"] and
                    // FieldValue ["q","y","z"] give ["q","y"].
                    for (int i = 0; i < pdfField.FieldValue.Count; i++)
                    {
                        if (i == 0 || pdfField.FieldOptionValues.Contains(pdfField.FieldValue[i]))
                        {
                            validValues.Add(pdfField.FieldValue[i]);
                        }
                    }

                    // same reason as for Comboboxes, the checkedItem needs to be defaulted last
                    cell.Value = validValues;
                }

                return cell;
            }
            else
            {
                // Single-select list boxes use a combo box showing the first selected value, or an
                // empty string when FieldValue is empty.
                return CreateComboBoxCell(pdfField.FieldOptionValues, pdfField.FieldValue.Count > 0 ? pdfField.FieldValue[0] : string.Empty, proxy, disabled);
            }
        }

        private static DataGridViewCell CreateDataGridViewCellForFieldCore(PDFRadioButtonsFieldProxy pdfField, IActivityProxyEx proxy, bool disabled)
        {
            // Radio buttons become a combo box of their option values with FieldValue selected.
            return CreateComboBoxCell(pdfField.OptionValues, pdfField.FieldValue, proxy, disabled);
        }

        private static DataGridViewCell CreateComboBoxCell(Collection<string> values, string selectedValue, IActivityProxyEx proxy, bool disabled)
        {
            DataGridViewComboBoxWithTokensMenuCell cell = new DataGridViewComboBoxWithTokensMenuCell(false, proxy);
            cell.EnsureValueInList = false;

            // With null values, the cell gets no items and no value, and the disabled grey is not
            // applied.
            if (values != null)
            {

                // We need to add default selection to comboBox regardless if it is a defined option, otherwise it will not show
                String[] comboItems = new string[values.Count];
                values.CopyTo(comboItems, 0);
                cell.Items.AddRange(comboItems);

                if (disabled)
                {
                    cell.Style.ForeColor = Color.Gray;
                }

                cell.Value = selectedValue;
            }

            return cell;
        }

        private static DataGridViewCell CreateDataGridViewCellForFieldCore(PDFSignatureFieldProxy pdfField)
        {
            // Shows a fixed localized text whatever data the signature field holds.
            return new DataGridViewTextBoxCell() { Value = Resources.SignatureFieldData };
        }

        private static DataGridViewCell CreateDataGridViewCellForFieldCore(PDFTextBoxFieldProxy pdfField, IActivityProxyEx proxy)
        {
            DataGridViewTextWithTokensMenuCell cell = new DataGridViewTextWithTokensMenuCell(proxy);
            // The multiline setting follows the field, and the cell starts with the raw
            // FieldValue.
            cell.IsMultiLine = pdfField.IsMultiline;
            cell.Value = pdfField.FieldValue;

            return cell;
        }
        #endregion Private Methods
    }
}
