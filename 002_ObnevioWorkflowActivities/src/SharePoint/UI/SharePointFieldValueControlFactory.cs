/*
 * Builds the WinForms editor control for one SharePoint field value and later tears it down.
 * CreateFieldControl tests the field's column type as choice, then people, then number, and sends
 * every other type to a text control that may become multiline or date-masked. Each branch
 * attaches the caller's token-resolve and token-validate handlers to the new control.
 * DisposeFieldControl takes the same two handlers so it can detach them before disposing, so
 * callers should keep the handler references they passed in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Obnevio.Workflow.Activities.SharePoint.UI;
using Obnevio.UI;

namespace Obnevio.Workflow.Activities.SharePoint.UI
{
    public static class SharePointFieldValueControlFactory
    {
        /// <summary>
        /// Returns null for a null field; otherwise returns one of four specialized controls, which
        /// the caller hands back to DisposeFieldControl with the same handlers.
        /// </summary>
        public static Control CreateFieldControl(SharePointFieldProxyData field,
                                                 EventHandler<TokenTextBox.ResolveTokensEventArgs> resolveTokensHandler,
                                                EventHandler<TokenTextBoxBase.ValidateTokenEventArgs> validateTokenHandler)
        {
            if (field == null)
            {
                return null;
            }

            // Choice and MultiChoice share one combo control. The field's Choices become its
            // items, and DropDown style keeps the text portion editable, so a typed value or token
            // is allowed as well as a listed one.
            var isChoice = (field.FieldType == SharePointColumnType.Choice || field.FieldType == SharePointColumnType.MultiChoice);
            if (isChoice)
            {
                var fieldControl = new Activities.SharePoint.UI.SharePointChoiceFieldControl();
                fieldControl.SupportsGoToDefinition = false;

                fieldControl.ResolveTokens += resolveTokensHandler;
                fieldControl.ValidateToken += validateTokenHandler;

                var choices = new List<String>(field.Choices);
                fieldControl.Items.AddRange(choices.ToArray());
                fieldControl.DropDownStyle = ComboBoxStyle.DropDown;

                return fieldControl;
            }
            else
            {
                var isPeople = (field.FieldType == SharePointColumnType.User || field.FieldType == SharePointColumnType.UserMulti);
                if (isPeople)
                {
                    // The PeopleOnly flag is passed to the constructor, so the restriction is
                    // fixed when the control is created. Unlike the other branches,
                    // SupportsGoToDefinition is left at the control's default.
                    var fieldControl = new SharePointTrusteeFieldControl(field.HasFlag(SharePointFieldValueFlags.PeopleOnly));
                    fieldControl.ResolveTokens += resolveTokensHandler;
                    fieldControl.ValidateToken += validateTokenHandler;

                    return fieldControl;
                }
                else
                {
                    // Number, Integer and Currency share the number control. Only Integer switches
                    // it to LongIntegerMode, so Number and Currency keep the default numeric mode.
                    var isNumber = (field.FieldType == SharePointColumnType.Number ||
                                    field.FieldType == SharePointColumnType.Integer ||
                                    field.FieldType == SharePointColumnType.Currency
                                    );
                    if (isNumber)
                    {
                        var fieldControl = new Activities.SharePoint.UI.SharePointNumberFieldControl();
                        fieldControl.SupportsGoToDefinition = false;

                        fieldControl.ResolveTokens += resolveTokensHandler;
                        fieldControl.ValidateToken += validateTokenHandler;

                        if (field.FieldType == SharePointColumnType.Integer)
                        {
                            fieldControl.LongIntegerMode = true;
                        }

                        return fieldControl;
                    }
                    else
                    {
                        // Every remaining column type falls through to the text control, including
                        // Note, DateTime and any type not named here.
                        var fieldControl = new Activities.SharePoint.UI.SharePointTextFieldControl();
                        fieldControl.SupportsGoToDefinition = false;
                        fieldControl.IncludeSecondsIfTimeField = true;

                        fieldControl.ResolveTokens += resolveTokensHandler;
                        fieldControl.ValidateToken += validateTokenHandler;

                        // controlAsObject is the same instance typed as Control. The Note height
                        // below is set through it.
                        Control controlAsObject = fieldControl;
                        fieldControl.FieldSize = field.FieldSize;
                        // Note columns get a 90-pixel-high multiline box with a vertical scroll
                        // bar, and Enter inserts a newline instead of being passed to the form.
                        if (field.FieldType == SharePointColumnType.Note)
                        {
                            fieldControl.Multiline = true;
                            fieldControl.ScrollBars = ScrollBars.Vertical;
                            fieldControl.AcceptsReturn = true;
                            controlAsObject.Height = 90;
                        }
                        // DateTime columns become Date when the IsDate flag is set and DateTime
                        // otherwise. Every other type, Note included, is edited as Text.
                        switch (field.FieldType)
                        {
                            case SharePointColumnType.DateTime:
                                if (field.HasFlag(SharePointFieldValueFlags.IsDate))
                                {
                                    fieldControl.FieldType = Obnevio.ComponentModel.FieldType.Date;
                                }
                                else
                                {
                                    fieldControl.FieldType = Obnevio.ComponentModel.FieldType.DateTime;
                                }
                                break;
                            default:
                                fieldControl.FieldType = Obnevio.ComponentModel.FieldType.Text;
                                break;
                        }
                        fieldControl.ReadOnly = false;


                        // Runs only after FieldType has been set to Date or DateTime in the switch
                        // above. Value is then reset to null.
                        if (field.FieldType == SharePointColumnType.DateTime)
                        {
                            fieldControl.GenerateMask();
                            fieldControl.Value = null;
                        }

                        return fieldControl; // not controlAsObject because it's actually a specialized field control
                    }
                }
            }
        }

        /// <summary>
        /// Handlers are removed only when the control is a choice, number or text control, tested
        /// in that order. Whatever its type, the control is disposed afterwards.
        /// </summary>
        public static void DisposeFieldControl(Control control, EventHandler<TokenTextBox.ResolveTokensEventArgs> resolveTokensHandler, EventHandler<TokenTextBoxBase.ValidateTokenEventArgs> validateTokenHandler)
        {
            if (control is SharePointChoiceFieldControl)
            {
                var choiceFieldControl = control as SharePointChoiceFieldControl;
                choiceFieldControl.ResolveTokens -= resolveTokensHandler;
                choiceFieldControl.ValidateToken -= validateTokenHandler;
            }
            else if (control is SharePointNumberFieldControl)
            {
                var numberFieldControl = control as SharePointNumberFieldControl;
                numberFieldControl.ResolveTokens -= resolveTokensHandler;
                numberFieldControl.ValidateToken -= validateTokenHandler;
            } else if (control is SharePointTextFieldControl)
            {
                var textFieldControl = control as SharePointTextFieldControl;
                textFieldControl.ResolveTokens -= resolveTokensHandler;
                textFieldControl.ValidateToken -= validateTokenHandler;
            }

            control.Dispose();
        }
    }
}
