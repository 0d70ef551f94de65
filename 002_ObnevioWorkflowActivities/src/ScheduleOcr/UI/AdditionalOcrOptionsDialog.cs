/*
 * Edits the image cleanup options for OCR: rotation, deskew, despeckle and horizontal and vertical
 * line removal. SetOptions copies an AdditionalOcrOptions into the controls and GetOptions builds
 * a new one from them. UpdateEnabledState runs after every checkbox, radio or text change,
 * enabling the dependent inputs and allowing OK only while each checked option has a usable value.
 * The two rotation radios sit in different containers, so WinForms does not group them, and their
 * handlers keep them exclusive by hand.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Obnevio.UI;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Activities.ScheduleOcr.UI
{
    public partial class AdditionalOcrOptionsDialog : AbstractDialogForm
    {
        /// <summary>
        /// Set while one rotation radio handler changes the other radio, so the second handler
        /// returns at once instead of echoing the change back.
        /// </summary>
        private bool checkedStatusChanging;

        public AdditionalOcrOptionsDialog(IActivityProxyEx activityProxyEx)
        {
            InitializeComponent();

            uxDegrees.ComboBox.Items.Add(90);
            uxDegrees.ComboBox.Items.Add(180);
            uxDegrees.ComboBox.Items.Add(270);

            uxDegrees.SetProxyTokens(activityProxyEx);
            uxSpeckleSize.SetProxyTokens(activityProxyEx);

            // The designer wires only checkbox and radio events, so edits to either value are
            // hooked here so that OK is revalidated as the user types.
            uxDegrees.ComboBox.TextChanged += HandleOptionChanged;
            uxSpeckleSize.TextBox.TextChanged += HandleOptionChanged;
        }

        private void HandleOptionChanged(object sender, EventArgs e)
        {
            UpdateEnabledState();
        }

        private void UpdateEnabledState()
        {
            uxRotateByRadio.Enabled = uxRotate.Checked;
            uxAutomaticRotateRadio.Enabled = uxRotate.Checked;
            uxSpeckleSize.Enabled = uxDespeckle.Checked;
            uxDegrees.Enabled = uxRotateByRadio.Checked && uxRotate.Checked;
            int returnValue;
            // The parsed number is thrown away; only the success flag is used. For example "90"
            // parses, a token expression fails to parse but passes HasTokens below, and "abc"
            // fails both.
            bool validRotationAmount = int.TryParse(uxDegrees.Value, out returnValue);
            bool validSpeckleSize = int.TryParse(uxSpeckleSize.Value, out returnValue);
            // An unchecked option, or automatic rotation, is never validated; a checked one needs
            // a non-empty value that is an integer or contains tokens.
            uxOK.Enabled =
                !ReadOnly &&
                (!uxRotate.Checked || (!uxRotateByRadio.Checked || (!String.IsNullOrEmpty(uxDegrees.Value) && (validRotationAmount || TokenParser.HasTokens(uxDegrees.Value))))) &&
                (!uxDespeckle.Checked || ((!String.IsNullOrEmpty(uxSpeckleSize.Value) && (validSpeckleSize || TokenParser.HasTokens(uxSpeckleSize.Value)))));
        }

        public AdditionalOcrOptions GetOptions()
        {
            AdditionalOcrOptions options = new AdditionalOcrOptions();

            options.Rotate = uxRotate.Checked;
            // "0" stands for automatic rotation, and SetOptions reads it back that way.
            options.RotationAmountInDegrees = uxRotate.Checked && uxRotateByRadio.Checked == true ? uxDegrees.Value : "0";
            options.Deskew = uxDeskew.Checked;
            options.Despeckle = uxDespeckle.Checked;
            options.HorizontalLineRemoval = uxHorizontalLineRemoval.Checked;
            options.SpeckleSizeInPixels = uxSpeckleSize.Value;
            options.VerticalLineRemoval = uxVerticalLineRemoval.Checked;
            return options;
        }

        public void SetOptions(AdditionalOcrOptions options)
        {
            uxRotate.Checked = options.Rotate;
            // && binds tighter than ||, so an empty amount selects automatic even when Rotate is
            // false; Rotate true with "0" gives automatic, Rotate false with "90" does not.
            bool autoRotateChecked = options.Rotate && options.RotationAmountInDegrees == "0" || string.IsNullOrEmpty(options.RotationAmountInDegrees);
            // Gives the degrees box 180 as its starting value whenever no fixed angle was stored.
            uxDegrees.Value = autoRotateChecked || options.RotationAmountInDegrees == "0" ? "180" : options.RotationAmountInDegrees;
            uxAutomaticRotateRadio.Checked = autoRotateChecked;
            uxDeskew.Checked = options.Deskew;
            uxDespeckle.Checked = options.Despeckle;
            uxHorizontalLineRemoval.Checked = options.HorizontalLineRemoval;
            // With despeckle off, the size falls back to "1", the control's Minimum.
            uxSpeckleSize.Value = options.Despeckle ? options.SpeckleSizeInPixels : "1";
            uxVerticalLineRemoval.Checked = options.VerticalLineRemoval;
            UpdateEnabledState();
        }

        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();
            // Only follows ReadOnly here; the validation rule applies again on the next
            // UpdateEnabledState.
            uxOK.Enabled = !ReadOnly;
            uxRotate.Enabled = !ReadOnly;
            uxDegrees.ReadOnly = ReadOnly;
            uxDeskew.Enabled = !ReadOnly;
            uxDespeckle.Enabled = !ReadOnly;
            uxHorizontalLineRemoval.Enabled = !ReadOnly;
            uxSpeckleSize.ReadOnly = ReadOnly;
            uxVerticalLineRemoval.Enabled = !ReadOnly;
        }

        private void uxAutomaticRotateRadio_CheckedChanged(object sender, EventArgs e)
        {
            if (checkedStatusChanging == false)
            {
                checkedStatusChanging = true;
                uxRotateByRadio.Checked = !uxAutomaticRotateRadio.Checked;
                checkedStatusChanging = false;
                UpdateEnabledState();
            }
        }

        private void uxRotateByRadio_CheckedChanged(object sender, EventArgs e)
        {
            if (checkedStatusChanging == false)
            {
                checkedStatusChanging = true;
                uxAutomaticRotateRadio.Checked = !uxRotateByRadio.Checked;
                checkedStatusChanging = false;
                UpdateEnabledState();
            }
        }
    }
}
