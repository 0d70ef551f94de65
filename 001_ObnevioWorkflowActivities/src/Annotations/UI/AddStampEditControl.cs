/*
 * Edits a stamp annotation's options in an edit panel. Load fills the stamp name, placement,
 * color, opacity and rotation controls from the bound AnnotationOptions value. Save reads those
 * controls back into a new options object and assigns it to Value only when it differs. Control
 * events all funnel into Save: name and placement changes, color and rotation selection, opacity
 * losing focus, and the browse dialog. OnValueChanged calls Load, and the isLoading flag stops
 * Load's own control updates from writing a half-loaded value back. Context changes reapply proxy
 * tokens to the name and placement controls.
 */
using Obnevio.RepositoryAccess;
using Obnevio.UI.EditPanel;
using Obnevio.ComponentModel;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace Obnevio.Workflow.Activities.Annotations.UI
{
   
    public class AddStampEditControl : EditPanelControlBase
    {
        #region Private Fields
        /// <summary>
        /// True only while Load runs, so Save calls raised by control change events during loading
        /// do nothing; it is reset in a finally block so an exception in Load cannot leave Save
        /// disabled.
        /// </summary>
        private bool isLoading;
        private System.ComponentModel.IContainer components;
        private TokenTextboxWithMenu uxStampName;
        private System.Windows.Forms.Label uxStampNameLabel;
        private AnnotationPlacementControl uxPlacementControl;
        private Obnevio.UI.ColorCombo uxColor;
        private Obnevio.UI.FlowPanelWithLabels uxFlowPanel2;
        private System.Windows.Forms.Label uxColorLabel;
        private System.Windows.Forms.Label uxOpacityLabel;
        private System.Windows.Forms.Label uxRotationLabel;
        private Obnevio.UI.LfNumericUpDown uxOpacity;
        private Obnevio.UI.LfWhiteComboBox uxRotation;
        private System.Windows.Forms.Button uxBrowseButton;
        private System.Windows.Forms.Label uxAppearanceLabel;
        private System.Windows.Forms.Label uxPlacementLabel;
        #endregion

        #region Constructors
        public AddStampEditControl()
        {
            InitializeComponent();

            //Set MinimumControlWidth to non-zero so that uxOpacityLabel does not become cutoff when translated.
            this.uxFlowPanel2.MinimumControlWidth = 75;
           
            // Name and placement edits save at once. Color and rotation selections are wired to
            // HandleValueChanged in InitializeComponent, and opacity saves when it loses focus
            // rather than on each change.
            this.uxStampName.ValueChanged += HandleStampNameChanged;
            this.uxPlacementControl.ValueChanged += HandleStampInfoChanged;
            this.uxColor.ResolveColorName += HandleResolveColorName;
           
            // The control's height follows the bottom of the placement control, whose height can
            // change.
            this.uxPlacementControl.HeightChanged += HandleLocationPropertiesHeightChanged;
            uxOpacity.LostFocus += uxOpacity_LostFocus;
        }


        #endregion Constructors

        #region Protected Properties

        /// <summary>
        /// Transparent stands for no color. The getter returns it when nothing is selected or the
        /// selected item is a string (such as the resource item added in InitializeComponent), and
        /// the setter maps it back to index 0.
        /// </summary>
        protected Color SelectedColor
        {
            get 
            {
                if (uxColor.SelectedItem == null || uxColor.SelectedItem is string)
                    return Color.Transparent;

                return (Color)uxColor.SelectedItem; 
            }
            set 
            {
                if (value == Color.Transparent)
                    uxColor.SelectedIndex = 0;
                else
                    uxColor.SetToColor(value); 
            }
        }

        #endregion Protected Properties

        #region Public Methods

        /// <summary>
        /// With no stamp name typed, this opens the selection dialog; otherwise it moves focus to
        /// the name box.
        /// </summary>
        public override void EditProperty()
        {
            if (string.IsNullOrEmpty(this.uxStampName.TextBox.Text))
            {
                ShowStampSelectDialog();
            }
            else
            {
                this.uxStampName.Focus();
            }
        }

        /// <summary>
        /// Edit the current value of focused control.
        /// </summary>
        public override void EditValue()
        {
            // Each call moves focus one step along name, color, opacity, rotation, then placement.
            // When the placement control's EditValue returns false, this moves on to the next
            // property. With none of the fields focused, it starts at the name with its text
            // selected.
            if (!this.uxStampName.ContainsFocus && !this.uxFlowPanel2.ContainsFocus && !this.uxPlacementControl.ContainsFocus)
            {
               
                this.uxStampName.SelectAll();
                this.uxStampName.Focus();
            }
            else if (this.uxStampName.ContainsFocus && !this.uxPlacementControl.ContainsFocus)
            {
                this.uxFlowPanel2.Focus();
                this.uxColor.Focus();
            }
            else if (this.uxColor.ContainsFocus)
            {
                this.uxOpacity.Focus();
            }
            else if (this.uxOpacity.ContainsFocus)
            {
                this.uxRotation.Focus();
            }
            else if (this.uxRotation.ContainsFocus)
            {
                this.uxPlacementControl.EditValue();
            }
            else if (this.uxPlacementControl.ContainsFocus)
            {
                if (!this.uxPlacementControl.EditValue())
                {
                    this.SelectNextProperty(); 
                }
            }
        }

        public override void RefreshContext()
        {
            base.RefreshContext();


            // Tokens are cleared first so that a context that is not an IActivityProxyEx keeps
            // none from the previous context.
            this.uxStampName.ClearProxyTokens();

            if (Context != null && (Context.Instance is IActivityProxyEx))
            {
                SetProxyTokens((IActivityProxyEx)Context.Instance);
            }
        }

        #endregion Public Methods

        #region Public Properties
        public AnnotationOptions Options
        {
            get { return (AnnotationOptions)this.Value; }
        }
        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// The color list is rebuilt before SelectedColor is assigned. Rotation is written as text,
        /// for example 90 becomes "90", to match a combo item.
        /// </summary>
        public override void Load()
        {
            this.isLoading = true;
            try
            {
                this.uxStampName.Value = this.Options.Properties.Name;
                this.uxPlacementControl.Value = Options.Placement;
                this.uxOpacity.Value = this.Options.Properties.Opacity;
                this.uxRotation.Text = this.Options.Properties.Rotation.ToString();
                SetDefaultColors();
                this.SelectedColor = this.Options.Properties.Color;
            }
            finally
            {
                this.isLoading = false;
            }
        }

        /// <summary>
        /// Builds a fresh options object rather than changing the current Value, so the Equals
        /// check below compares old against new. For example, reselecting the same color leaves
        /// Value unassigned.
        /// </summary>
        public override void Save()
        {
            if (!this.isLoading)
            {
                AnnotationOptions newValue = new AnnotationOptions();
                newValue.Type = AnnotationType.Stamp;
                newValue.Placement = this.uxPlacementControl.Value;
                newValue.Properties.Name = this.uxStampName.Value;
                int parsedRotationValue = 0;
                // If nothing is selected or the item is not a number, TryParse fails and rotation
                // stays 0; "180" gives 180.
                int.TryParse((string)this.uxRotation.SelectedItem, out parsedRotationValue);
                newValue.Properties.Rotation = parsedRotationValue;
                newValue.Properties.Color = this.SelectedColor;
                // The decimal is truncated to int. The designer sets the minimum to 1, the step to
                // 10 and the start value to 100.
                newValue.Properties.Opacity = (int)this.uxOpacity.Value;

                // doesn't matter because property is hidden.
                AnnotationOptions oldOptions = (AnnotationOptions)this.Value;
                // This is carried over unchanged, so a field this control never edits does not
                // make the comparison below differ.
                newValue.Properties.SecurityType = oldOptions.Properties.SecurityType;


                if (!newValue.Equals((AnnotationOptions)this.Value))
                {
                    this.Value = newValue;
                }
            }
        }
       
        /// <summary>
        /// The placement control refreshes its own value first, then Load repopulates every field
        /// from Value.
        /// </summary>
        public override void RefreshValue()
        {
            this.uxPlacementControl.RefreshValue();
            this.Load();
            base.RefreshValue();
        }



        #endregion Public Methods

        #region Protected Methods
        protected override void OnContextChanged()
        {
            base.OnContextChanged();
            this.RefreshContext();
        }

        /// <summary>
        /// Any new Value, including one set by Save, reloads the controls; isLoading keeps that
        /// reload from saving again.
        /// </summary>
        protected override void OnValueChanged(Obnevio.ComponentModel.PropertyValueChangedEventArgs e)
        {
            base.OnValueChanged(e);
            this.Load();
        }
        

        private void HandleValueChanged(object sender, EventArgs e)
        {
            Save();
        }
       
        private void HandleStampNameChanged(object sender, ChangedEventArgs<string> e)
        {
            Save();
        }

        private void HandleStampInfoChanged(object sender, ChangedEventArgs<AnnotationPlacement> e)
        {
            Save();
        }

        private void SetProxyTokens(IActivityProxyEx proxy)
        {
            this.uxStampName.SetProxyTokens(proxy);
            this.uxStampName.TextBox.ReparseTokens();

            this.uxPlacementControl.SetProxyTokens(proxy);
        }

        private void BrowseClicked(object sender, EventArgs e)
        {
            ShowStampSelectDialog();
        }

        /// <summary>
        /// Does nothing unless the context instance is an IConnectionProfile. The dialog is seeded
        /// with the current name, and any exception is caught and shown in a short error dialog so
        /// it stays inside the click or EditProperty call.
        /// </summary>
        private void ShowStampSelectDialog()
        {
            try
            {
                IConnectionProfile instance = Context != null ? Context.Instance as IConnectionProfile : null;
                if (instance != null)
                {
                    using (StampSelectionDialog dialog = new StampSelectionDialog(instance, this.uxStampName.TextBox.Text))
                    {
                        if (dialog.ShowDialogRtl(this) == DialogResult.OK)
                        {
                            string selectedItem = dialog.SelectedItem;
                            if (!string.IsNullOrEmpty(selectedItem))
                            {
                                this.uxStampName.TextBox.Text = selectedItem;
                                Save(); // Setting the text directly does not fire the ValueChanged event
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ShortErrorDialog.ShowDialog(ex, this);
            }
        }

        /// <summary>
        /// Read-only makes the text-bearing controls read-only and disables the browse button,
        /// opacity spin buttons, rotation and color.
        /// </summary>
        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();
            this.uxPlacementControl.ReadOnly = this.ReadOnly;
            this.uxStampName.ReadOnly = this.ReadOnly;
            this.uxBrowseButton.Enabled = !this.ReadOnly;
            this.uxOpacity.ReadOnly = this.ReadOnly;
            this.uxOpacity.UpDownButtons.Enabled = !this.ReadOnly;   
            this.uxRotation.Enabled = !this.ReadOnly;
            this.uxColor.Enabled = !this.ReadOnly;
        }
        #endregion Protected Methods

        /// <summary>
        /// Supplies the display name the color combo asks for when showing a color.
        /// </summary>
        private void HandleResolveColorName(object sender, RequestEventArgs<string, Color> e)
        {
            e.Value = ColorHelper.GetColorName(e.UserData);
        }

        private void SetDefaultColors()
        {
            uxColor.Colors.Clear();
            foreach (Color c in ColorHelper.GetBorderColors())
            {
                this.uxColor.Colors.Add(c);
            }
        }

        private void HandleLocationPropertiesHeightChanged(object sender, ChangedEventArgs<int> e)
        {
            this.Height = uxPlacementControl.Bottom;
        }

        /// <summary>
        /// An emptied opacity box is refilled with the control's current numeric value before
        /// saving, so the field is not left blank.
        /// </summary>
        void uxOpacity_LostFocus(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(this.uxOpacity.Text))
            {
                this.uxOpacity.Text = this.uxOpacity.Value.ToString();
            }
            this.Save();
        }

        /// <summary>
        /// Disposes the designer container only when disposing and it exists, then defers to the
        /// base.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
       
        /// <summary>
        /// Designer layout. The MinimumControlWidth of 0 set here is overridden with 75 in the
        /// constructor, which runs after this.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddStampEditControl));
            this.uxStampName = new Obnevio.Workflow.UI.TokenTextboxWithMenu();
            this.uxStampNameLabel = new System.Windows.Forms.Label();
            this.uxPlacementControl = new Obnevio.Workflow.Activities.Annotations.UI.AnnotationPlacementControl();
            this.uxFlowPanel2 = new Obnevio.UI.FlowPanelWithLabels();
            this.uxColor = new Obnevio.UI.ColorCombo();
            this.uxOpacity = new Obnevio.UI.LfNumericUpDown();
            this.uxRotation = new Obnevio.UI.LfWhiteComboBox();
            this.uxColorLabel = new System.Windows.Forms.Label();
            this.uxOpacityLabel = new System.Windows.Forms.Label();
            this.uxRotationLabel = new System.Windows.Forms.Label();
            this.uxBrowseButton = new System.Windows.Forms.Button();
            this.uxAppearanceLabel = new System.Windows.Forms.Label();
            this.uxPlacementLabel = new System.Windows.Forms.Label();
            this.uxFlowPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uxOpacity)).BeginInit();
            this.SuspendLayout();
            // 
            // uxStampName
            // 
            resources.ApplyResources(this.uxStampName, "uxStampName");
            this.uxStampName.ArrangeByTabOrder = true;
            this.uxStampName.BackColor = System.Drawing.Color.Transparent;
            this.uxStampName.CacheTokensForTextBox = false;
            this.uxStampName.IsValidationWarning = false;
            this.uxStampName.LoadChildrentActivityTokens = false;
            this.uxStampName.MaxLength = 7000;
            this.uxStampName.Name = "uxStampName";
            this.uxStampName.ResizeControlsToFitHorizontally = ((Obnevio.UI.FlowPanel.AutoResize)((((Obnevio.UI.FlowPanel.AutoResize.AutoSizeOnAlignment | Obnevio.UI.FlowPanel.AutoResize.ResizeWidth) 
            | Obnevio.UI.FlowPanel.AutoResize.ResizeLeft) 
            | Obnevio.UI.FlowPanel.AutoResize.ResizeRight)));
            this.uxStampName.ShowTokenDialogItem = true;
            this.uxStampName.SupportsGoToDefinition = false;
            this.uxStampName.SupportsTokenEditor = true;
            this.uxStampName.TokenMenuModifier = null;
            this.uxStampName.ValidationError = "";
            this.uxStampName.ValidationErrors = null;
            // 
            // uxStampNameLabel
            // 
            resources.ApplyResources(this.uxStampNameLabel, "uxStampNameLabel");
            this.uxStampNameLabel.Name = "uxStampNameLabel";
            // 
            // uxPlacementControl
            // 
            this.uxPlacementControl.AllowsTextMerging = false;
            resources.ApplyResources(this.uxPlacementControl, "uxPlacementControl");
            this.uxPlacementControl.Name = "uxPlacementControl";
            this.uxPlacementControl.ReadOnly = false;
            this.uxPlacementControl.RightToLeftLayout = false;
            // 
            // uxFlowPanel2
            // 
            resources.ApplyResources(this.uxFlowPanel2, "uxFlowPanel2");
            this.uxFlowPanel2.Control1 = this.uxColor;
            this.uxFlowPanel2.Control2 = this.uxOpacity;
            this.uxFlowPanel2.Control3 = this.uxRotation;
            this.uxFlowPanel2.Controls.Add(this.uxColor);
            this.uxFlowPanel2.Controls.Add(this.uxOpacity);
            this.uxFlowPanel2.Controls.Add(this.uxRotation);
            this.uxFlowPanel2.Controls.Add(this.uxColorLabel);
            this.uxFlowPanel2.Controls.Add(this.uxOpacityLabel);
            this.uxFlowPanel2.Controls.Add(this.uxRotationLabel);
            this.uxFlowPanel2.Label1 = this.uxColorLabel;
            this.uxFlowPanel2.Label2 = this.uxOpacityLabel;
            this.uxFlowPanel2.Label3 = this.uxRotationLabel;
            this.uxFlowPanel2.MinimumControlWidth = 0;
            this.uxFlowPanel2.Name = "uxFlowPanel2";
            // 
            // uxColor
            // 
            this.uxColor.AllowChooseAnyColor = true;
            this.uxColor.AllowChooseTransparent = false;
            resources.ApplyResources(this.uxColor, "uxColor");
            this.uxColor.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.uxColor.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxColor.FormattingEnabled = true;
            this.uxColor.Items.AddRange(new object[] {
            resources.GetString("uxColor.Items")});
            this.uxColor.Name = "uxColor";
            this.uxColor.TransparentItemLabel = "";
            this.uxColor.SelectedIndexChanged += new System.EventHandler(this.HandleValueChanged);
            // 
            // uxOpacity
            // 
            resources.ApplyResources(this.uxOpacity, "uxOpacity");
            this.uxOpacity.Increment = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.uxOpacity.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.uxOpacity.Name = "uxOpacity";
            this.uxOpacity.UseCustomContextMenu = true;
            this.uxOpacity.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
            // 
            // uxRotation
            // 
            resources.ApplyResources(this.uxRotation, "uxRotation");
            this.uxRotation.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.uxRotation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxRotation.FormattingEnabled = true;
            this.uxRotation.Items.AddRange(new object[] {
            resources.GetString("uxRotation.Items"),
            resources.GetString("uxRotation.Items1"),
            resources.GetString("uxRotation.Items2"),
            resources.GetString("uxRotation.Items3")});
            this.uxRotation.Name = "uxRotation";
            this.uxRotation.SelectedIndexChanged += new System.EventHandler(this.HandleValueChanged);
            // 
            // uxColorLabel
            // 
            resources.ApplyResources(this.uxColorLabel, "uxColorLabel");
            this.uxColorLabel.Name = "uxColorLabel";
            // 
            // uxOpacityLabel
            // 
            resources.ApplyResources(this.uxOpacityLabel, "uxOpacityLabel");
            this.uxOpacityLabel.Name = "uxOpacityLabel";
            // 
            // uxRotationLabel
            // 
            resources.ApplyResources(this.uxRotationLabel, "uxRotationLabel");
            this.uxRotationLabel.Name = "uxRotationLabel";
            // 
            // uxBrowseButton
            // 
            resources.ApplyResources(this.uxBrowseButton, "uxBrowseButton");
            this.uxBrowseButton.Name = "uxBrowseButton";
            this.uxBrowseButton.UseVisualStyleBackColor = true;
            this.uxBrowseButton.Click += new System.EventHandler(this.BrowseClicked);
            // 
            // uxAppearanceLabel
            // 
            resources.ApplyResources(this.uxAppearanceLabel, "uxAppearanceLabel");
            this.uxAppearanceLabel.Name = "uxAppearanceLabel";
            // 
            // uxPlacementLabel
            // 
            resources.ApplyResources(this.uxPlacementLabel, "uxPlacementLabel");
            this.uxPlacementLabel.Name = "uxPlacementLabel";
            // 
            // AddStampEditControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxPlacementLabel);
            this.Controls.Add(this.uxAppearanceLabel);
            this.Controls.Add(this.uxBrowseButton);
            this.Controls.Add(this.uxStampName);
            this.Controls.Add(this.uxFlowPanel2);
            this.Controls.Add(this.uxStampNameLabel);
            this.Controls.Add(this.uxPlacementControl);
            this.Name = "AddStampEditControl";
            this.uxFlowPanel2.ResumeLayout(false);
            this.uxFlowPanel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uxOpacity)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
