/*
 * Maps an exchange item field type to an editor control and later tears that control down again.
 * Choice, StaticChoice, TimeZone and MultipleServerAttachments get a list control filled from the
 * field's choices. Number gets a number control, Address an address control, and every other type
 * a text control set up for multiline or date input. CreateFieldControl attaches the caller's
 * token handlers to the list, number and text controls. DisposeFieldControl removes them from the
 * same three types before disposing, so callers pass the same two handlers to both methods.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using Obnevio.Collections;
using Obnevio.RepositoryAccess;
using Obnevio.Workflow.UI;
using Obnevio.Workflow.UI.FieldControls;
using Obnevio.ComponentModel;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Activities.Exchange.UI;
using Obnevio.Workflow.Activities.AssignTemplate.UI;

namespace Obnevio.Workflow.Activities.Exchange.UI
{
    public static class ExchangeItemFieldValueControlFactory
    {
        /// <summary>
        /// Creates the relevant inner control for editing the specified field.
        /// </summary>
        /// <param name="field"></param>
        /// <param name="resolveTokensHandler"></param>
        /// <returns></returns>
        public static Control CreateFieldControl(ExchangeItemFieldData field,
                                                 EventHandler<Obnevio.UI.TokenTextBox.ResolveTokensEventArgs> resolveTokensHandler,
                                                 EventHandler<Obnevio.UI.TokenTextBoxBase.ValidateTokenEventArgs> validateTokenHandler)
        {
            // A null field yields a null control; EditExchangeItemFieldValueControl only calls
            // this for a non-null field.
            if (field == null)
            {
                return null;
            }
            else
            {
                Control valueControl;
                
                if (field.FieldType == ExchangeItemFieldType.Choice || field.FieldType == ExchangeItemFieldType.StaticChoice || field.FieldType == ExchangeItemFieldType.TimeZone || field.FieldType == ExchangeItemFieldType.MultipleServerAttachments)
                {
                    var ctrlChoiceField = new ListFieldControl();
                    // StaticChoice and MultipleServerAttachments limit input to the listed items
                    // (DropDownList); Choice and TimeZone also accept typed text (DropDown).
                    ctrlChoiceField.DropDownStyle = field.FieldType == ExchangeItemFieldType.StaticChoice || field.FieldType == ExchangeItemFieldType.MultipleServerAttachments ? ComboBoxStyle.DropDownList : ComboBoxStyle.DropDown;
                    ctrlChoiceField.SupportsGoToDefinition = false;
                    ctrlChoiceField.ResolveTokens += resolveTokensHandler;
                    ctrlChoiceField.ValidateToken += validateTokenHandler;
                    var choices = new List<Display<string>>();
                    // If GetChoices throws, the error is shown in a dialog and an empty list
                    // control is still returned, so the caller always gets a control.
                    try
                    {
                        choices.AddRange(field.GetChoices());
                    }
                    catch (Exception ex)
                    {
                        Obnevio.Workflow.ShortErrorDialog.ShowDialog(ex);
                    }
                    foreach (var choice in choices)
                    {
                        // Only each choice's display text goes into the items, so the control's
                        // value is that display text.
                        ctrlChoiceField.Items.Add(choice.DisplayValue);
                    }
                    valueControl = ctrlChoiceField;
                }
                else if (field.FieldType == ExchangeItemFieldType.Number)
                {
                    var ctrlNumberField = new NumberFieldControl();
                    ctrlNumberField.SupportsGoToDefinition = false;
                    ctrlNumberField.ResolveTokens += resolveTokensHandler;
                    ctrlNumberField.ValidateToken += validateTokenHandler;
                    valueControl = ctrlNumberField;
                }
                else if (field.FieldType == ExchangeItemFieldType.Address)
                {
                    // The address control is created without token handlers or any further setup.
                    var ctrlAddressField = new AddressFieldControl();
                
                    valueControl = ctrlAddressField;
                }
                else
                {
                    var ctrlTextField = new TextFieldControl();
                    ctrlTextField.SupportsGoToDefinition = false;
                    ctrlTextField.ResolveTokens += resolveTokensHandler;
                    ctrlTextField.ValidateToken += validateTokenHandler;
                    // Multiline applies to any field type that falls through to the text control,
                    // including the date types, whenever IsMultiLine is true.
                    if (field.IsMultiLine)
                    {
                        // generic multiline control
                        ctrlTextField.Multiline = true;
                        ctrlTextField.ScrollBars = ScrollBars.Vertical;
                        ctrlTextField.AcceptsReturn = true;
                        ctrlTextField.Height = 90;
                    }

                    // DateTime maps to the Date field type and Date maps to DayMonthYear; every
                    // other type is plain text.
                    switch (field.FieldType)
                    {
                        case ExchangeItemFieldType.DateTime:
                            ctrlTextField.FieldType = Obnevio.ComponentModel.FieldType.Date;
                            break;

                        case ExchangeItemFieldType.Date:
                            ctrlTextField.FieldType = Obnevio.ComponentModel.FieldType.DayMonthYear;
                            break;

                        default:
                            ctrlTextField.FieldType = Obnevio.ComponentModel.FieldType.Text;
                            break;
                    }

                    ctrlTextField.ReadOnly = false;

                    // The mask is generated after FieldType is set, since the mask depends on it;
                    // the value is then cleared so the control starts empty under the new mask.
                    if (field.FieldType == ExchangeItemFieldType.DateTime || field.FieldType == ExchangeItemFieldType.Date)
                    {
                        ctrlTextField.GenerateMask();
                        ctrlTextField.Value = null;
                    }

                    valueControl = ctrlTextField;
                }
                return valueControl;
            }
        }

        /// <summary>
        /// Disposes of a field control, being sure to unregister any event handlers.
        /// </summary>
        /// <param name="control"></param>
        /// <param name="resolveTokensHandler"></param>
        /// <param name="validateTokenHandler"></param>
        public static void DisposeFieldControl(Control control,
                                               EventHandler<Obnevio.UI.TokenTextBox.ResolveTokensEventArgs> resolveTokensHandler,
                                               EventHandler<Obnevio.UI.TokenTextBoxBase.ValidateTokenEventArgs> validateTokenHandler)
        {
            // Each branch removes both token handlers from the matching control type; any other
            // control type is only disposed.
            if (control is ListFieldControl)
            {
                ((ListFieldControl)control).ResolveTokens -= resolveTokensHandler;
                ((ListFieldControl)control).ValidateToken -= validateTokenHandler;
            }
            else if (control is NumberFieldControl)
            {
                ((NumberFieldControl)control).ResolveTokens -= resolveTokensHandler;
                ((NumberFieldControl)control).ValidateToken -= validateTokenHandler;
            }
            else if (control is TextFieldControl)
            {
                ((TextFieldControl)control).ResolveTokens -= resolveTokensHandler;
                ((TextFieldControl)control).ValidateToken -= validateTokenHandler;
            }
            // Called unconditionally, so control must not be null.
            control.Dispose();
        }
    }
}
