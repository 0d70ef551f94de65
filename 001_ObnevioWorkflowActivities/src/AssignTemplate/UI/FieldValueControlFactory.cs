/*
 * Builds the editor control for one template field from its definition and later tears it down.
 * CreateFieldControl picks a control class by FieldType: list fields get a combo box, the three
 * numeric types share a number control, pictures get a data control, and every other type gets a
 * text control. All but the picture control are wired to the caller's ResolveTokens and
 * ValidateToken handlers. DisposeFieldControl detaches those same handlers before disposing, so a
 * caller should keep the handler instances it passed at creation and hand them back here.
 */
using System;
using System.Collections.Generic;
using Obnevio.Workflow.ComponentModel;
using System.Windows.Forms;
using Obnevio.UI;

namespace Obnevio.Workflow.Activities.AssignTemplate.UI
{
    /// <summary>
    /// Factory class for creating field controls. 
    /// </summary>
    public static class FieldValueControlFactory
    {
        #region Public Methods

        /// <summary>
        /// Gets a field control based on the definition of the field. The event handlers are used to process the
        /// ResolveTokens and ValidateToken events. The field control returned is not automatically sized -- the 
        /// calling code should set the size of the control as desired.
        /// </summary>
        /// <param name="field"></param>
        /// <param name="resolveTokensHandler"></param>
        /// <param name="validateTokenHandler"></param>
        /// <returns>A control for editing the field value.</returns>
        public static Control CreateFieldControl(
            FieldDefinition field,
            EventHandler<Obnevio.UI.TokenTextBox.ResolveTokensEventArgs> resolveTokensHandler,
            EventHandler<Obnevio.UI.TokenTextBoxBase.ValidateTokenEventArgs> validateTokenHandler)
        {
            // A null definition yields a null control instead of an exception, so callers must
            // check the result before sizing or adding it.
            if (field == null)
            {
                return null;
            }
            Control fieldcontrol;
            if (field.FieldType == Obnevio.ComponentModel.FieldType.List)
            {
                ListFieldControl listFieldControl = new ListFieldControl();
                listFieldControl.SupportsGoToDefinition = false;
                listFieldControl.ResolveTokens += resolveTokensHandler;
                listFieldControl.ValidateToken += validateTokenHandler;
                // Fills the drop-down with the choices defined on the field.
                listFieldControl.Items.AddRange(field.ListValues);
                fieldcontrol = listFieldControl;
            }
            else if (field.FieldType == Obnevio.ComponentModel.FieldType.Number ||
                        field.FieldType == Obnevio.ComponentModel.FieldType.ShortInteger ||
                        field.FieldType == Obnevio.ComponentModel.FieldType.LongInteger)
            {
                // Number, ShortInteger and LongInteger share one control class, and the mode flags
                // set below tell them apart.
                NumberFieldControl numberFieldControl = new NumberFieldControl();
                numberFieldControl.SupportsGoToDefinition = false;
                numberFieldControl.ResolveTokens += resolveTokensHandler;
                numberFieldControl.ValidateToken += validateTokenHandler;

                fieldcontrol = numberFieldControl;

                // For example, ShortInteger sets only ShortIntegerMode, LongInteger sets only
                // LongIntegerMode, and plain Number leaves both flags at their defaults.
                if (field.FieldType == Obnevio.ComponentModel.FieldType.ShortInteger)
                {
                    numberFieldControl.ShortIntegerMode = true;
                }
                else if (field.FieldType == Obnevio.ComponentModel.FieldType.LongInteger)
                {
                    numberFieldControl.LongIntegerMode = true;
                }
            }
            else if (field.FieldType == Obnevio.ComponentModel.FieldType.Picture)
            {
                // Picture fields get no token handlers, and unlike the other branches this control
                // fills its parent and sizes itself.
                DataFieldControl picture = new DataFieldControl();
                picture.Dock = DockStyle.Fill;
                picture.AutoSize = true;
                fieldcontrol = picture;
            }
            else
            {
                // This is the fallback for every FieldType not matched above, including the date
                // and time types.
                TextFieldControl textControl = new TextFieldControl();
                textControl.SupportsGoToDefinition = false;
                textControl.IncludeSecondsIfTimeField = true;
                textControl.ResolveTokens +=resolveTokensHandler;
                textControl.ValidateToken += validateTokenHandler;

                textControl.FieldSize = field.FieldSize;
                textControl.FieldType = field.FieldType;
                textControl.RegEx = field.RegEx;
                textControl.ReadOnly = false;

                // The mask is generated only for the three picker types, and only after FieldSize,
                // FieldType and RegEx have been assigned.
                if (field.FieldType == Obnevio.ComponentModel.FieldType.DatePicker || field.FieldType == Obnevio.ComponentModel.FieldType.TimePicker || field.FieldType == Obnevio.ComponentModel.FieldType.DatePickerWithTime)
                {
                    textControl.GenerateMask();
                }

                fieldcontrol = textControl;
            }

            return fieldcontrol;
        }

        /// <summary>
        /// Disposes a field control. The event handlers should be the same ones that are passed when the field
        /// control is created.
        /// </summary>
        /// <param name="control"></param>
        /// <param name="resolveTokensHandler"></param>
        public static void DisposeFieldControl(Control control,
            EventHandler<Obnevio.UI.TokenTextBox.ResolveTokensEventArgs> resolveTokensHandler,
            EventHandler<Obnevio.UI.TokenTextBoxBase.ValidateTokenEventArgs> validateTokenHandler)
        {
            // The type checks mirror the creation branches. A DataFieldControl matches none of
            // them because it was never subscribed, so it goes straight to Dispose.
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
            // Every control passed in is disposed whatever its type, so a null control is not
            // accepted here.
            control.Dispose();
        }

        #endregion Public methods

    }
}
