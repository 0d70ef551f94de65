using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using Obnevio.Connection.Lfso;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;
using Obnevio.ComponentModel;
using Obnevio.UI.EditPanel;
using Obnevio.UI;


namespace Obnevio.Workflow.Activities.Annotations.UI {
    /// <summary>
    /// Textbox edit control for the <see cref="AddAnnotation">Add Annotation</see> action.
    /// </summary>
    public partial class AddTextboxEditControl : EditPanelControlBase {
        /// <summary>
        /// Set while Load pushes values into the child controls. Their change events call Save,
        /// which would otherwise build options from half-loaded controls and write them back.
        /// </summary>
        private bool isLoading = false;

        /// <summary>
        /// Contstructor for the control.
        /// </summary>
        public AddTextboxEditControl() {
            InitializeComponent();
            // Overrides the designer's minimum width of 0 so the property controls in the flow
            // panel keep at least 75 pixels.
            uxTextboxPropsFlowPanel.MinimumControlWidth = 75;

            uxTextboxTextbox.ValueChanged += HandlePropertyValueChanged;
            uxBackColor.ResolveColorName += HandleResolveColorName;
            uxBorderColor.ResolveColorName += HandleResolveColorName;
            uxPlacementControl.ValueChanged += HandlePropertyValueChanged;

            // Resize when the height of the placement control changes
            uxPlacementControl.HeightChanged += HandleLocationPropertiesHeightChanged;

            // Verify value of numeric up down controls are not empty when control loses focus
            uxBorderThickness.LostFocus += uxBorderThickness_LostFocus;
            uxBackOpacity.LostFocus += uxBackOpacity_LostFocus;
            uxTextSize.LostFocus += uxTextSize_LostFocus;
        }

        /// <summary>
        /// The current properties being configured.
        /// </summary>
        public AnnotationOptions Options {
            get { return (AnnotationOptions)(object)this.Value; }
        }

        /// <summary>
        /// Set focus to the text control.
        /// </summary>
        public override void EditProperty() {
            // Select all text in field
            uxTextboxTextbox.TextBox.Focus();
            uxTextboxTextbox.TextBox.SelectAll();
        }

        /// <summary>
        /// Select the next value for editing.
        /// </summary>
        public override void EditValue() {
            // Steps focus through the controls in order: text box, then each property in the flow
            // panel, then the placement control. When the placement control has nothing more to
            // edit, focus moves to the next property.
            if (!uxTextboxTextbox.ContainsFocus && !uxPlacementControl.ContainsFocus && !uxTextboxPropsFlowPanel.ContainsFocus) {
                // Select text in box
                uxTextboxTextbox.SelectAll();
                uxTextboxTextbox.Focus();
            } else if (uxTextboxTextbox.ContainsFocus && !uxTextboxPropsFlowPanel.ContainsFocus && !uxPlacementControl.ContainsFocus) {
                // Select first item in flow panel
                uxTextboxPropsFlowPanel.Focus();
                uxTextSize.Focus();
            } else if (uxTextSize.ContainsFocus) {
                // Select the background color
                uxBackColor.Focus();
            } else if (uxBackColor.ContainsFocus) {
                // Select the background opacity
                uxBackOpacity.Focus();
            } else if (uxBackOpacity.ContainsFocus) {
                // Select rotation
                uxRotation.Focus();
            } else if (uxRotation.ContainsFocus) {
                // Select the border color
                uxBorderColor.Focus();
            } else if (uxBorderColor.ContainsFocus) {
                // Select the border thickness
                uxBorderThickness.Focus();
            } else if (uxBorderThickness.ContainsFocus) {
                // Select the border style
                uxBorderStyle.Focus();
            } else if (uxBorderStyle.ContainsFocus) {
                // Select location properties
                uxPlacementControl.EditValue();
            } else if (uxPlacementControl.ContainsFocus) {
                // Cannot go any further within the above so select next property
                if (!uxPlacementControl.EditValue())
                    SelectNextProperty();
            }
        }

        /// <summary>
        /// Loads the control based on the value.
        /// </summary>
        public override void Load() {
            isLoading = true;
            try {
                uxRotation.Text = Options.Properties.Rotation.ToString();
                uxPlacementControl.Value = Options.Placement;
                uxTextboxTextbox.Value = Options.Properties.Text;
                uxTextSize.Value = Options.Properties.TextSize;
                uxBackOpacity.Value = Options.Properties.Opacity;
                // Assumes the border style items are listed in the same order as the BorderStyle
                // enum values, since the index and the enum are cast directly to each other.
                uxBorderStyle.SelectedIndex = (int)Options.Properties.BorderStyle;
                uxBorderThickness.Value = Options.Properties.BorderThickness;
                // The colour lists must be refilled before the selected colours are set. Clearing
                // them afterwards would drop the selection, and SetToColor can only match a colour
                // that is in the list.
                SetDefaultColors();
                SelectedBackColor = Options.Properties.Color;
                SelectedBorderColor = Options.Properties.BorderColor;
            } finally {
                isLoading = false;
            }
        }



        /// <summary>
        /// Saves the control to the value.
        /// </summary>
        public override void Save() {
            // Do not save changes if in load mode.
            if (!isLoading) {
                // A new options object is built on every save so it can be compared with the
                // current value rather than changing it in place.
                AnnotationOptions newValue = new AnnotationOptions();

                // Update values
                newValue.Type = AnnotationType.Textbox;
                newValue.Placement = uxPlacementControl.Value;
                newValue.Properties.Text = uxTextboxTextbox.Value;
                int rotation = 0;
                // If nothing is selected the cast gives null, and a non-numeric item also fails to
                // parse. In both cases TryParse leaves rotation at 0.
                int.TryParse((string)uxRotation.SelectedItem, out rotation);
                newValue.Properties.Rotation = rotation;
                // The decimal values are truncated to int. The designer limits text size to
                // 1..999, border thickness to 0..255, and opacity to a minimum of 1.
                newValue.Properties.TextSize = (int)uxTextSize.Value;
                newValue.Properties.Opacity = (int)uxBackOpacity.Value;
                newValue.Properties.BorderStyle = (Obnevio.Connection.Lfso.BorderStyle)uxBorderStyle.SelectedIndex;
                newValue.Properties.BorderThickness = (int)uxBorderThickness.Value;
                newValue.Properties.Color = SelectedBackColor;
                newValue.Properties.BorderColor = SelectedBorderColor;

                AnnotationOptions thisValue = (AnnotationOptions)this.Value;
                // No field on this panel edits SecurityType, so it is copied from the current
                // value. Without this, every save would reset it, and the Equals check below would
                // always see a change.
                newValue.Properties.SecurityType = thisValue.Properties.SecurityType;

                // Set value of control, if value has changed
                if (!newValue.Equals((AnnotationOptions)Value)) {
                    this.Value = newValue;
                }
            }
        }

        /// <summary>
        /// Gets or sets the currently selected background color.
        /// </summary>
        protected Color SelectedBackColor {
            get {
                // When no colour is selected, Transparent is returned, even though the combo
                // itself does not offer a transparent choice.
                if (uxBackColor.SelectedItem == null) {
                    return Color.Transparent;
                }

                return (Color)uxBackColor.SelectedItem;
            }
            set {
                uxBackColor.SetToColor(value);
            }
        }

        /// <summary>
        /// Gets or sets the currently selected border color.
        /// </summary>
        protected Color SelectedBorderColor {
            get {
                if (uxBorderColor.SelectedItem == null) {
                    return Color.Transparent;
                }
                return (Color)uxBorderColor.SelectedItem;
            }
            set {
                uxBorderColor.SetToColor(value);
            }
        }

        /// <include file="../../../WorkflowActionDocCommon.xml" path="docs/doc[@for='EditPanelControlBase.RefreshValue()']/*" />
        public override void RefreshValue() {
            uxPlacementControl.RefreshValue();
            // The placement control is refreshed before Load reassigns its value, and the base
            // refresh runs last.
            Load();
            base.RefreshValue();
        }

        /// <summary>
        /// Refreshes the context when it changes.
        /// </summary>
        /// <exclude/>
        protected override void OnContextChanged() {
            base.OnContextChanged();
            this.RefreshContext();
        }

        /// <include file="../../../WorkflowActionDocCommon.xml" path="docs/doc[@for='EditPanelControlBase.RefreshContext()']/*" />
        public override void RefreshContext() {
            base.RefreshContext();
            // Tokens are cleared first, so they stay empty when the context is missing or is not
            // an IActivityProxyEx.
            uxPlacementControl.ClearProxyTokens();
            uxTextboxTextbox.ClearProxyTokens();
            if (Context != null && Context.Instance is IActivityProxyEx) {
                this.SetProxyTokens((IActivityProxyEx)Context.Instance);
            }
        }

        /// <summary>
        /// Sets the proxy tokens.
        /// </summary>
        /// <param name="proxy"></param>
        private void SetProxyTokens(IActivityProxyEx proxy) {
            uxTextboxTextbox.SetProxyTokens(proxy);
            // Need to re-parse the tokens so that the control is validated
            uxTextboxTextbox.TextBox.ReparseTokens();
            uxPlacementControl.SetProxyTokens(proxy);
        }

        #region PropertyGridEditor Overrides

        /// <summary>
        /// Called when the Value property is changed.
        /// </summary>
        /// <param name="e"><see cref="PropertyValueChangedEventArgs"/>.</param>
        /// <exclude/>
        protected override void OnValueChanged(Obnevio.ComponentModel.PropertyValueChangedEventArgs e) {
            base.OnValueChanged(e);
            // Any outside change to Value is shown again in the controls. Load guards against the
            // change events it causes.
            this.Load();
        }

        #endregion

        #region Control Event Handlers
        /// <summary>
        /// Called when any property has been changed.
        /// </summary>
        /// <exclude/>
        void HandlePropertyValueChanged(object sender, EventArgs e) {
            this.Save();
        }

        /// <summary>
        /// Handles delegation of request for color name to be resolved.
        /// </summary>
        /// <exclude/>
        void HandleResolveColorName(object sender, RequestEventArgs<string, Color> e) {
            // Both colour combos share this handler. The name shown for a colour comes from
            // ColorHelper.
            e.Value = ColorHelper.GetColorName(e.UserData);
        }

        private void SetDefaultColors() {

            uxBorderColor.Colors.Clear();
            uxBackColor.Colors.Clear();

            // add basic colors to the background list
            foreach (Color color in ColorHelper.GetDefaultColors(true)) {
                uxBackColor.Colors.Add(color);
            }

            // add all colors available to border list
            foreach (Color color in ColorHelper.GetBorderColors()) {
                uxBorderColor.Colors.Add(color);
            }
        }

        /// <include file="../../../WorkflowActionDocCommon.xml" path="docs/doc[@for='EditPanelControlBase.ReadOnlyChanged()']/*" />
        protected override void OnReadOnlyChanged() {
            base.OnReadOnlyChanged();
            uxPlacementControl.ReadOnly = this.ReadOnly;
            uxTextboxTextbox.ReadOnly = this.ReadOnly;
            // Combo boxes have no read-only mode, so they are disabled instead. The numeric fields
            // are made read-only and their spin buttons are disabled.
            this.uxBorderStyle.Enabled = !this.ReadOnly;
            this.uxBorderThickness.ReadOnly = this.ReadOnly;
            this.uxBorderThickness.UpDownButtons.Enabled = !this.ReadOnly;
            this.uxBorderColor.Enabled = !this.ReadOnly;
            this.uxBackOpacity.ReadOnly = this.ReadOnly;
            this.uxBackOpacity.UpDownButtons.Enabled = !this.ReadOnly;
            this.uxBackColor.Enabled = !this.ReadOnly;
            this.uxTextSize.ReadOnly = this.ReadOnly;
            this.uxTextSize.UpDownButtons.Enabled = !this.ReadOnly;
            this.uxRotation.Enabled = !this.ReadOnly;
        }

        #endregion

        #region LocationProperties Control Event Handlers
        /// <summary>
        /// Handles a change of the placement control's height.
        /// </summary>
        void HandleLocationPropertiesHeightChanged(object sender, ChangedEventArgs<int> e) {
            // The panel's height follows the bottom edge of the placement control, so the whole
            // panel grows or shrinks with it.
            Height = uxPlacementControl.Bottom;
        }
        #endregion

        private void uxBackOpacity_LostFocus(object sender, EventArgs e) {
            // A cleared numeric field would otherwise stay blank. The last valid Value is written
            // back into the text before saving.
            if (string.IsNullOrEmpty(uxBackOpacity.Text)) {
                uxBackOpacity.Text = uxBackOpacity.Value.ToString();
            }
            Save();
        }

        private void uxBorderThickness_LostFocus(object sender, EventArgs e) {
            if (string.IsNullOrEmpty(uxBorderThickness.Text)) {
                uxBorderThickness.Text = uxBorderThickness.Value.ToString();
            }
            Save();
        }

        private void uxTextSize_LostFocus(object sender, EventArgs e) {
            if (string.IsNullOrEmpty(uxTextSize.Text)) {
                uxTextSize.Text = uxTextSize.Value.ToString();
            }
            Save();
        }
    }
}
