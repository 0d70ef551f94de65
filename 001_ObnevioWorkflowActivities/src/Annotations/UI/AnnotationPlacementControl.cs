/*
 * Edits one AnnotationPlacement through four inputs: a page-range spinner, a location combo, X/Y
 * spinners that are shown only for the Custom location, and a merging-option combo. Any edit in
 * these controls goes to SaveCurrentValue, which builds a new AnnotationPlacement and assigns it
 * to Value. The Value setter raises ValueChanged and then writes the value back into the controls
 * through LoadCurrentValue. The loading flag keeps those control writes from saving again.
 * UpdateLayout sets this control's height from the stacked panels, and OnResize reports width and
 * height changes through their own events.
 */
using Obnevio.Collections;
using Obnevio.ComponentModel;
using Obnevio.UI;
using Obnevio.Workflow.Activities.UI;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Obnevio.Workflow.Activities.Annotations.UI
{
    public partial class AnnotationPlacementControl : RtlUserControl, IResizable, IResizableWidth, IResizableHeight
    {
        #region Fields
        /// <summary>
        /// The value last assigned through Value, which LoadCurrentValue copies into the controls.
        /// </summary>
        private AnnotationPlacement currentValue;
        /// <summary>
        /// True only while LoadCurrentValue writes into the controls. SaveCurrentValue does nothing
        /// while it is set, so the change events fired by loading don't build and assign a new
        /// Value in a loop.
        /// </summary>
        private bool loading;
        private bool readOnly;
        /// <summary>
        /// The sizes last reported. OnResize compares against them to raise WidthChanged and
        /// HeightChanged with old and new values.
        /// </summary>
        private int prevWidth;
        private int prevHeight;
        /// <summary>
        /// Starts true to match the DefaultValue attribute on AllowsTextMerging.
        /// </summary>
        private bool allowsTextMerge = true;
        #endregion

        #region Constructor

        public AnnotationPlacementControl()
        {
            InitializeComponent();
            // Overrides the designer's MinimumControlWidth of 0.
            uxPageAndLocationFlowPanel.MinimumControlWidth = 75;

            // The spinners are wired here; the designer wires only the two combos'
            // SelectedIndexChanged.
            uxX.ValueChanged += HandleXValueChanged;
            uxY.ValueChanged += HandleYValueChanged;
            uxPageRange.ValueChanged += HandlePageRangeValueChanged;

            //Load the enum options
            foreach (PagePart option in Enum.GetValues(typeof(PagePart)))
                uxLocationCombo.Items.Add(new Display<PagePart>(option, AttributeHelper.GetEnumDisplayName(option)));

            // Seeded after InitializeComponent, so the first OnResize reports only real size
            // changes.
            prevWidth = Width;
            prevHeight = Height;

            // Fills the merging combo and tooltip for the default allowsTextMerge of true.
            UpdateMergeOptions();
            
            uxMergingOptionLabelContainer.SuspendLayout();
            // ResumeLayout(true) runs a layout pass on the label container right away.
            uxMergingOptionLabelContainer.ResumeLayout(true);
            
            // No location is selected yet, so PagePart reads TopLeft, the points panel is hidden
            // and the height fits the remaining panels.
            UpdateLayout();
        }
        
        #endregion

        #region Events

        public event EventHandler<ChangedEventArgs<AnnotationPlacement>> ValueChanged;
        public event EventHandler<ChangedEventArgs<int>> HeightChanged;
        public event EventHandler<ChangedEventArgs<int>> WidthChanged;
        #endregion

        #region Properties

        /// <summary>
        /// If true, allows Merge Text option to show up in the dropdown.
        /// Otherwise only shows Replace Text, Cascade or None.
        /// </summary>
        [DefaultValue(true)]
        [Description("If true, allows Merge Text option to show up in the dropdown. Otherwise only shows Replace Text, Cascade or None.")]
        public bool AllowsTextMerging
        {
            get
            {
                return allowsTextMerge;
            }
            set
            {
                // Rebuilds the list only on a real change. Rebuilding clears the items, and this
                // setter doesn't restore the selection.
                if (allowsTextMerge != value)
                {
                    allowsTextMerge = value;
                    UpdateMergeOptions();
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public AnnotationPlacement Value
        {
            get { return currentValue; }
            set
            {
                // Goes on when either the != operator or AnnotationPlacement.Equals reports a
                // difference. A value that both treat as the same skips the event and the reload.
                if (currentValue != value || !AnnotationPlacement.Equals(currentValue, value))
                {
                    var oldValue = currentValue;
                    currentValue = value;
                    // The event is raised before the controls are reloaded.
                    OnValueChanged(oldValue, currentValue);
                    // When the change came from SaveCurrentValue, this writes the same values back
                    // into the controls, and the loading flag stops another save.
                    LoadCurrentValue();
                }
            }
        }

        public bool ReadOnly
        {
            get { return readOnly; }
            set
            {
                if (readOnly != value)
                {
                    readOnly = value;
                    UpdateEnabledState();
                }
            }
        }

        protected AnnotationMergingOption MergingOption
        {
            get
            {
                var option = uxMergingOption.SelectedItem as Display<AnnotationMergingOption>;
                // Reads None when nothing is selected, for example right after the item list is
                // rebuilt.
                if (option == null) return AnnotationMergingOption.None;
                return option.Value;
            }
            set
            {
                // Linear search over the items. If the value isn't listed, such as AppendText when
                // text merging is off, the selection stays as it was.
                for (int i = 0; i < uxMergingOption.Items.Count; i++)
                {
                    var option = (Display<AnnotationMergingOption>)uxMergingOption.Items[i];
                    if (option.Value == value)
                    {
                        uxMergingOption.SelectedIndex = i;
                        return;
                    }
                }
            }
        }

        protected PagePart PagePart
        {
            get
            {
                var option = uxLocationCombo.SelectedItem as Display<PagePart>;
                // Falls back to TopLeft when nothing is selected.
                return option != null ? option.Value : PagePart.TopLeft;
            }
            set
            {
                // As with MergingOption, a value that isn't listed leaves the selection unchanged.
                for (int i = 0; i < uxLocationCombo.Items.Count; i++)
                {
                    var optionDisp = (Display<PagePart>)uxLocationCombo.Items[i];
                    if (optionDisp.Value == value)
                    {
                        uxLocationCombo.SelectedIndex = i;
                        return;
                    }
                }
            }
        }
        #endregion

        #region Public methods

        public void SetProxyTokens(IActivityProxyEx proxy)
        {
            const TokenMetaTypes numbersAndText = TokenMetaTypes.Number | TokenMetaTypes.Text;

            // X and Y get NonText as the second token-type argument, while the page range gets
            // List.
            uxX.SetProxyTokens(proxy, numbersAndText | TokenMetaTypes.Custom, TokenMetaTypes.NonText);
            uxY.SetProxyTokens(proxy, numbersAndText | TokenMetaTypes.Custom, TokenMetaTypes.NonText);
            uxPageRange.SetProxyTokens(proxy, numbersAndText | TokenMetaTypes.Custom, TokenMetaTypes.List);

            // Each text box is reparsed only after every SetProxyTokens call, so its current text
            // is parsed with the proxy just set.
            uxX.TextBox.ReparseTokens();
            uxY.TextBox.ReparseTokens();
            uxPageRange.TextBox.ReparseTokens();
        }

        public void ClearProxyTokens()
        {
            uxX.ClearProxyTokens();
            uxY.ClearProxyTokens();
            uxPageRange.ClearProxyTokens();
        }

        public void RefreshValue()
        {
            // Reloads the controls from currentValue without raising ValueChanged.
            this.LoadCurrentValue();
        }

        public void HideTooltip()
        {
            uxMergingOptionHelpLink.HideToolTip();
        }
        #endregion

        #region Internal methods
        /// <summary>
        /// Starts editing the appropriate control in the group
        /// </summary>
        internal bool EditValue()
        {
            // Moves focus forward in this order: page range, location, X (only for Custom), Y,
            // merging. It returns false when the merging combo already has focus, so the caller
            // can leave the group, and it starts at the page range when no control here has focus.
            // For example, with the location focused and TopLeft selected, focus jumps straight to
            // the merging combo and skips the hidden X/Y.
            if (uxPageRange.ContainsFocus)
            {
                uxLocationCombo.Focus();
                return true;
            }

            if (uxLocationCombo.ContainsFocus)
            {
                if (this.PagePart == PagePart.Custom)
                {
                    uxX.SelectAll();
                    uxX.Focus();
                }
                else
                {
                    uxMergingOption.Focus();
                }
                return true;
            }

            if (uxX.ContainsFocus)
            {
                uxY.SelectAll();
                uxY.Focus();
                return true;
            }

            if (uxY.ContainsFocus)
            {
                uxMergingOption.Focus();
                return true;
            }

            if (uxMergingOption.ContainsFocus)
                return false;

            uxPageRange.SelectAll();
            uxPageRange.Focus();
            return true;
        }
        #endregion

        #region Protected methods

        protected virtual void OnValueChanged(AnnotationPlacement oldValue, AnnotationPlacement newValue)
        {
            // Nothing is built when no handler is attached.
            if (ValueChanged != null)
            {
                var e = new ChangedEventArgs<AnnotationPlacement>(oldValue, newValue);
                ValueChanged(this, e);
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            // Resizing from 200 to 250 wide raises WidthChanged with (200, 250) before prevWidth
            // becomes 250.
            if (prevWidth != this.Width)
            {
                if (WidthChanged != null)
                    WidthChanged(this, new ChangedEventArgs<int>(prevWidth, this.Width));

                prevWidth = this.Width;
            }

            if (prevHeight != this.Height)
            {
                if (HeightChanged != null)
                    HeightChanged(this, new ChangedEventArgs<int>(prevHeight, this.Height));

                prevHeight = this.Height;
            }
        }
        #endregion

        #region Private methods 

        private void LoadCurrentValue()
        {
            // The finally clears loading even if an assignment throws. Otherwise every later edit
            // would be ignored.
            loading = true;
            try
            {
                uxPageRange.Value = currentValue.PageRange;
                // Changing the combo selection fires HandleLocationOptionChanged, whose save is
                // blocked by the loading flag.
                this.PagePart = currentValue.PagePart;

                // Only the first custom point is shown. For other parts, or when there are no
                // points, the X/Y spinners keep their previous text.
                if (this.PagePart == PagePart.Custom && currentValue.CustomPoints.Count > 0)
                {
                    uxX.Value = currentValue.CustomPoints[0].X;
                    uxY.Value = currentValue.CustomPoints[0].Y;
                }

                MergingOption = currentValue.MergingOptions;
            }
            finally
            {
                loading = false;
            }

            // Runs after loading so the points panel's visibility follows the loaded part.
            UpdateLayout();
        }

        private void SaveCurrentValue()
        {
            if (!loading)
            {
                // A fresh instance is built instead of changing currentValue, so the oldValue
                // passed with ValueChanged stays as it was.
                var newValue = new AnnotationPlacement();
                newValue.PageRange = uxPageRange.Value;
                newValue.PagePart = this.PagePart;

                // X/Y are stored as one point only for Custom. Other parts drop them even if the
                // spinners still hold text.
                if (newValue.PagePart == PagePart.Custom)
                    newValue.CustomPoints.Add(uxX.Value, uxY.Value);

                newValue.MergingOptions = this.MergingOption;

                // Goes through the setter, so the event and the reload both happen.
                this.Value = newValue;
            }
        }

        private void UpdateMergeOptions()
        {
            //Load the enum options
            uxMergingOption.Items.Clear();
            foreach (AnnotationMergingOption option in Enum.GetValues(typeof(AnnotationMergingOption)))
            {
                // AppendText is left out when text merging is off. The other options keep the
                // enum's order.
                if (AllowsTextMerging || option != AnnotationMergingOption.AppendText)
                    uxMergingOption.Items.Add(new Display<AnnotationMergingOption>(option, AttributeHelper.GetEnumDisplayName(option)));
            }
            // The tooltip title copies the label text, and the tooltip text lists the options
            // shown: four lines with text merging, three without, and the replace line uses the
            // ReplaceAnnotation wording.
            uxMergingOptionHelpLink.ToolTipTitle = uxMergingOptionLabel.Text;
            if (AllowsTextMerging)
            {
                uxMergingOptionHelpLink.ToolTipText = string.Join(Environment.NewLine, Resources.MergingOptionsTooltip_None, Resources.MergingOptionsTooltip_Replace,
                                                         Resources.MergingOptionsTooltip_Append, Resources.MergingOptionsTooltip_Cascade);
            }
            else
            {
                uxMergingOptionHelpLink.ToolTipText = string.Join(Environment.NewLine, Resources.MergingOptionsTooltip_None, Resources.MergingOptionsTooltip_ReplaceAnnotation,
                                                         Resources.MergingOptionsTooltip_Cascade);
            }
        }

        private void HandlePageRangeValueChanged(object sender, ChangedEventArgs<string> e)
        {
            // All five handlers call SaveCurrentValue, so a single control edit produces a whole
            // new value.
            this.SaveCurrentValue();
        }

        private void HandleYValueChanged(object sender, ChangedEventArgs<string> e)
        {
            this.SaveCurrentValue();
        }

        private void HandleXValueChanged(object sender, ChangedEventArgs<string> e)
        {
            this.SaveCurrentValue();
        }

        private void HandleLocationOptionChanged(object sender, EventArgs e)
        {
            this.SaveCurrentValue();
        }

        private void HandleOptionChanged(object sender, EventArgs e)
        {
            this.SaveCurrentValue();
        }

        private void UpdateLayout()
        {
            // Only hides the panel. The X/Y text is kept.
            uxPointsPanel.Visible = this.PagePart == PagePart.Custom;

            // For example, a flow panel bottom of 60, a bottom margin of 3 and a container top
            // margin of 3 put the container's top at 66. Setting Height to the container's bottom
            // makes the control follow the auto-sized flow panel, and OnResize then raises
            // HeightChanged.
            uxMergingOptionContainer.Top = uxPageAndLocationFlowPanel.Bottom + uxPageAndLocationFlowPanel.Margin.Bottom + uxMergingOptionContainer.Margin.Top;
            Height = uxMergingOptionContainer.Bottom;
        }

        private void UpdateEnabledState()
        {
            // The spinners become read-only, while the combos further down are disabled instead.
            this.uxPageRange.ReadOnly = this.ReadOnly;
            this.uxX.ReadOnly = this.readOnly;
            this.uxY.ReadOnly = this.readOnly;
            this.uxLocationCombo.Enabled = !this.readOnly;
            this.uxMergingOption.Enabled = !this.readOnly;
        }
        #endregion

        #region IResizable Members

        /// <summary>
        /// Forwards to Control.Width, so a size set through the interface still runs OnResize and
        /// its change events.
        /// </summary>
        int IResizableWidth.Width
        {
            get { return Width; }
            set { Width = value; }
        }

        /// <summary>
        /// Forwards to Control.Height, with the same OnResize path.
        /// </summary>
        int IResizableHeight.Height
        {
            get { return Height; }
            set { Height = value; }
        }

        #endregion
    }
}
