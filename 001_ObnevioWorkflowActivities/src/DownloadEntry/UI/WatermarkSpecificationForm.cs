/*
 * Shows a dialog for editing a watermark's export options. The constructor copies the given
 * WatermarkExportOptions into the header, footer and watermark text boxes, the scale, angle and
 * intensity inputs, and two combo boxes filled from the HorizontalPosition and VerticalPosition
 * enums. It then binds the three token text boxes to the activity. After the dialog closes, the
 * caller reads the edited values back as a new options object through CalcWatermarkExportOptions.
 * OK and Cancel set the dialog result, and Help opens the topic held in HelpTopic.
 */
namespace Obnevio.Workflow.Activities.DownloadEntry.UI
{
    using System;
    using System.Linq;
    using System.Windows.Forms;
    using Obnevio.Collections;
    using Obnevio.Project;
    using Obnevio.Workflow.ComponentModel;
    using Obnevio.Workflow.UI;

    /// <summary>
    /// The form to specify properties of the watermark.
    /// </summary>
    public partial class WatermarkSpecificationForm : Obnevio.UI.AbstractDialogForm
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WatermarkSpecificationForm" /> class.
        /// </summary>
        /// <param name="activity">The export watermark acitivity.</param>
        /// <param name="options">The watermark export options.</param>
        public WatermarkSpecificationForm(
            IActivityProxyEx activity, WatermarkExportOptions options)
        {
            this.HelpTopic = "Document Attachment Properties";

            // The designer controls must exist before InitComponent writes to them, so this call
            // has to come first.
            this.InitializeComponent();

            this.InitComponent(options);

            // Each of the three token text boxes is given the same activity proxy.
            this.uxWaterMarkText.SetProxyTokens(activity);
            this.uxHeaderText.SetProxyTokens(activity);
            this.uxFooterText.SetProxyTokens(activity);
        }

        /// <summary>
        /// Calculate watermark export options from form values.
        /// </summary>
        /// <returns>Watermark export options.</returns>
        public WatermarkExportOptions CalcWatermarkExportOptions()
        {
            // Builds a new options object on every call rather than changing the one passed to the
            // constructor. The position casts assume each combo has a selected item, which
            // InitComponent ensures whenever the enum has at least one value.
            var exportOptions = new WatermarkExportOptions();
            exportOptions.WatermarkText = this.uxWaterMarkText.Value;
            exportOptions.WatermarkScale = this.uxWaterMarkNumber.Value;
            exportOptions.HorizontalPosition =
                ((Display<HorizontalPosition>)this.uxHorizontalCombox.SelectedItem).Value;
            exportOptions.VerticalPosition = ((Display<VerticalPosition>)
                this.uxVerticalCombox.SelectedItem).Value;
            exportOptions.WatermarkRotation = this.uxAngleInput.Value;
            exportOptions.HeaderText = this.uxHeaderText.Value;
            exportOptions.HeaderScale = this.uxHeaderNumber.Value;
            exportOptions.FooterText = this.uxFooterText.Value;
            exportOptions.FooterScale = this.uxFooterNumber.Value;
            exportOptions.Intensity = this.uxIntensityInput.Value;
            return exportOptions;
        }

        private void InitComponent(WatermarkExportOptions options)
        {
            this.uxWaterMarkText.Value = options.WatermarkText;
            this.uxWaterMarkNumber.Value = options.WatermarkScale;
            this.uxAngleInput.Value = options.WatermarkRotation;
            this.uxHeaderText.Value = options.HeaderText;
            this.uxHeaderNumber.Value = options.HeaderScale;
            this.uxFooterText.Value = options.FooterText;
            this.uxFooterNumber.Value = options.FooterScale;
            this.uxIntensityInput.Value = options.Intensity;

            // Adds one Display item per enum value, in the order Enum.GetValues returns them (by
            // underlying value). Each item is labeled with its display name, or with the enum name
            // as a fallback. The loop also records the index whose value equals the stored option.
            var horizontalPositions =
                Enum.GetValues(typeof(HorizontalPosition)).Cast<HorizontalPosition>().ToList();
            int selectIndex = -1;
            for (int i = 0; i < horizontalPositions.Count(); i++)
            {
                var horizontalPosition = horizontalPositions[i];
                this.uxHorizontalCombox.Items.Add(new Display<HorizontalPosition>(
                    horizontalPosition,
                    AttributeHelper.GetDisplayName(horizontalPosition, horizontalPosition.ToString())));
                if (options.HorizontalPosition == horizontalPosition)
                {
                    selectIndex = i;
                }
            }

            if (this.uxHorizontalCombox.Items.Count > 0)
            {
                // When nothing matched, selectIndex stays -1 and the first item is chosen; a match
                // at index 0 also lands on 0. Example: a stored value at position 2 selects item
                // 2, and a stored value not in the enum selects item 0.
                this.uxHorizontalCombox.SelectedIndex = selectIndex > 0 ? selectIndex : 0;
            }

            // Repeats the fill-and-select steps for the vertical position. selectIndex is reset
            // first so a horizontal match cannot carry over.
            var verticalPositions =
                Enum.GetValues(typeof(VerticalPosition)).Cast<VerticalPosition>().ToList();
            selectIndex = -1;
            for (int i = 0; i < verticalPositions.Count; i++)
            {
                VerticalPosition verticalPosition = verticalPositions[i];
                this.uxVerticalCombox.Items.Add(new Display<VerticalPosition>(
                    verticalPosition,
                    AttributeHelper.GetDisplayName(verticalPosition, verticalPosition.ToString())));
                if (options.VerticalPosition == verticalPosition)
                {
                    selectIndex = i;
                }
            }

            if (this.uxVerticalCombox.Items.Count > 0)
            {
                this.uxVerticalCombox.SelectedIndex = selectIndex > 0 ? selectIndex : 0;
            }
        }

        private void UxHelpClick(object sender, EventArgs e)
        {
            this.ShowHelp(true);
        }

        /// <summary>
        /// fromButton decides whether the help request is reported as coming from the Help button
        /// or the F1 key. The topic is the one set in the constructor.
        /// </summary>
        private void ShowHelp(bool fromButton)
        {
            LfHelpProvider.ShowHelp(this, HelpNavigator.Topic, this.HelpTopic, true,
                fromButton ? HelpEventSource.HelpButton : HelpEventSource.F1Key, null);
        }
    }
}
