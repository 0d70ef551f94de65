/*
 * A WinForms edit panel that edits a GeographyOptions value. It offers an assign/clear choice, an
 * input mode, and a description. Point mode uses latitude and longitude token text boxes; Custom
 * mode uses a preview editor. Load copies the current Value into the controls. Every control
 * change handler calls Save, which builds a new GeographyOptions from the controls and assigns it
 * back to Value. OnValueChanged calls Load, and the isLoading flag makes Save a no-op while Load
 * is filling the controls. Switching mode hides and shows table rows by setting their heights to
 * zero or back to the heights recorded in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

using Obnevio.Workflow.Activities;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;
using Obnevio.UI;
using Obnevio.UI.EditPanel;

namespace Obnevio.Workflow.Activities.Geolocation.UI
{
    public class GeolocationEditControl : EditPanelControlBase
    {
        /// <summary>
        /// Set only for the duration of Load. Control events fired while Load assigns field values
        /// reach Save, which then returns instead of writing half-loaded state back to Value.
        /// </summary>
        private bool isLoading = false;

        // The initial height of each row in the table layout.
        private List<float> rowHeights;

        /// <summary>
        /// The table rows holding the latitude label, latitude input, longitude label and longitude
        /// input (rows 0 to 3, per the Controls.Add calls in InitializeComponent). Row 4 below
        /// holds the preview editor.
        /// </summary>
        private static readonly int[] uxPointInputRowIndices = new int[] { 0, 1, 2, 3 };
        private static readonly int[] uxPreviewRowIndices = new int[] { 4 };

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.RadioButton uxClear;
        private System.Windows.Forms.RadioButton uxAssign;
        private LfWhiteComboBox uxInputModeSelector;
        private LfLabel uxDescription;
        private LfLabel uxLongitudeInputLabel;
        private PreviewEditControl uxPreview;
        private System.Windows.Forms.TableLayoutPanel uxTableLayoutPanel;
        private TokenTextboxWithMenu uxLongitudeInput;
        private TokenTextboxWithMenu uxDescriptionSelector;
        private TokenTextboxWithMenu uxLatitudeInput;
        private LfLabel uxLatitudeInputLabel;

        /// <summary>
        /// The getter falls back to Point when nothing is selected. The setter searches the combo
        /// items for a matching value; if none matches, the current selection is left unchanged.
        /// The cast assumes every item is a Display&lt;InputMode&gt;.
        /// </summary>
        public InputMode SelectedInputMode
        {
            get
            {
                Collections.Display<InputMode> selectedItem = uxInputModeSelector.SelectedItem as Collections.Display<InputMode>;
                if( selectedItem != null )
                    return selectedItem.Value;
                return InputMode.Point;
            }
            set
            {
                for( int i = 0; i < uxInputModeSelector.Items.Count; i++ )
                {
                    Collections.Display<InputMode> item = (Collections.Display<InputMode>)uxInputModeSelector.Items[i];
                    if( item.Value == value )
                    {
                        uxInputModeSelector.SelectedIndex = i;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// The designer wiring in InitializeComponent runs first, so its handlers are attached
        /// before the ones added here.
        /// </summary>
        public GeolocationEditControl()
        {
            InitializeComponent();

            // Init uxDescriptionSelector.
            uxDescriptionSelector.ValueChanged += new EventHandler<ChangedEventArgs<string>>(OnGeoTextChanged);
            uxDescriptionSelector.ShowTokenButton = true;
            uxDescriptionSelector.ShowTokenDialogItem = true;
            // Replaces the 7000 limit set by the designer.
            uxDescriptionSelector.MaxLength = 400;

            // Init uxLongitudeInput and uxLatitudeInput.
            uxInputModeSelector.SelectedValueChanged += new System.EventHandler( OnInputModeChanged );

            uxLongitudeInput.ShowTokenButton = true;
            uxLongitudeInput.ShowTokenDialogItem = true;
            uxLongitudeInput.ValueChanged += new EventHandler<ChangedEventArgs<string>>( OnPointInputChanged );

            uxLatitudeInput.ShowTokenButton = true;
            uxLatitudeInput.ShowTokenDialogItem = true;
            uxLatitudeInput.ValueChanged += new EventHandler<ChangedEventArgs<string>>( OnPointInputChanged );

            uxLongitudeInputLabel.UseCustomPainting = true;
            uxLongitudeInputLabel.CutDefaultPadding = true;

            uxLatitudeInputLabel.UseCustomPainting = true;
            uxLatitudeInputLabel.CutDefaultPadding = true;

            uxDescription.UseCustomPainting = true;
            uxDescription.CutDefaultPadding = true;

            // Save the initial height of each row.
            rowHeights = new List<float>( uxTableLayoutPanel.RowCount );
            for( int i = 0; i < uxTableLayoutPanel.RowCount; i++ )
            {
                rowHeights.Add( uxTableLayoutPanel.RowStyles[i].Height );
            }

            // Init the localized texts.
            uxClear.Text = Resources.GeolocationUxClear;
            uxAssign.Text = Resources.GeolocationUxAssign;
            uxLongitudeInputLabel.Text = Resources.GeolocationUxLongitudeInputInst;
            uxLatitudeInputLabel.Text = Resources.GeolocationUxLatitudeInputInst;
            uxDescription.Text = Resources.GeolocationUxDescription;
            // Point is added first (index 0) and Custom second (index 1). The SelectedInputMode
            // setter relies on these items being present.
            uxInputModeSelector.Items.Add( new Obnevio.Collections.Display<InputMode>( InputMode.Point, AttributeHelper.GetEnumDisplayName( InputMode.Point ) ) );
            uxInputModeSelector.Items.Add( new Obnevio.Collections.Display<InputMode>( InputMode.Custom, AttributeHelper.GetEnumDisplayName( InputMode.Custom ) ) );
            // Selecting Point fires SelectedValueChanged, which collapses the preview row and
            // resizes the control, so the initial layout matches Point mode.
            SelectedInputMode = InputMode.Point;
        }

        /// <summary>
        /// Reads Value as GeographyOptions and pushes each field into its control. An Action other
        /// than Assign or Remove leaves both radio buttons as they were.
        /// </summary>
        public override void Load()
        {
            isLoading = true;
            GeographyOptions geoOptions = this.Value as GeographyOptions;
            uxLongitudeInput.Value = geoOptions.PointLongitude;
            uxLatitudeInput.Value = geoOptions.PointLatitude;
            uxPreview.Value = geoOptions.Custom;
            uxDescriptionSelector.Value = geoOptions.GeoText;
            SelectedInputMode = geoOptions.InputMode;
            switch( geoOptions.Action )
            {
                case ActivityAction.Assign:
                    uxAssign.Checked = true;
                    break;
                case ActivityAction.Remove:
                    uxClear.Checked = true;
                    break;
            }
            isLoading = false;
        }

        /// <summary>
        /// Builds a fresh object each time, so any GeographyOptions member not set below takes its
        /// default rather than the previous value. GeoData and Custom both receive the preview's
        /// value, or null if that value is not a string. With neither radio button checked, Action
        /// is saved as Remove.
        /// </summary>
        public override void Save()
        {
            if( isLoading ) // Save() shouldn't do anything while we're in the middle of loading.
                return;
            GeographyOptions geoOptions = new GeographyOptions();
            geoOptions.GeoData = uxPreview.Value as string;
            geoOptions.PointLongitude = uxLongitudeInput.Value;
            geoOptions.PointLatitude = uxLatitudeInput.Value;
            geoOptions.Custom = uxPreview.Value as string;
            geoOptions.GeoText = uxDescriptionSelector.Value;
            geoOptions.Action = uxAssign.Checked ? ActivityAction.Assign : ActivityAction.Remove;
            geoOptions.InputMode = SelectedInputMode;
            this.Value = geoOptions;
        }

        /// <summary>
        /// Reloads the controls from the new value before base listeners are notified.
        /// </summary>
        protected override void OnValueChanged( Obnevio.ComponentModel.PropertyValueChangedEventArgs e )
        {
            Load();
            base.OnValueChanged( e );
        }

        /// <summary>
        /// The preview shares this control's context. The token text boxes get their tokens from
        /// the context instance; if that instance is not a GeolocationActivityProxy, the "as" cast
        /// passes null to SetProxyTokens.
        /// </summary>
        protected override void OnContextChanged()
        {
            base.OnContextChanged();
            RefreshContext();
            this.uxPreview.Context = this.Context;
            if( this.Context != null )
            {
                GeolocationActivityProxy activity = this.Context.Instance as GeolocationActivityProxy;

                // Set proxy tokens
                uxDescriptionSelector.SetProxyTokens( activity );
                uxLongitudeInput.SetProxyTokens( activity );
                uxLatitudeInput.SetProxyTokens( activity );
            }
        }

        public GeographyOptions GeoOptions { get; set; }



        /// <summary>
        /// Capture the events from Geo Text box and detect the user input
        /// </summary>
        /// <param name="sender">Geo Text box</param>
        /// <param name="e">Geo argument</param>
        private void OnGeoTextChanged( object sender, ChangedEventArgs<string> e )
        {
            Save();
        }

        private void OnPointInputChanged( object sender, ChangedEventArgs<string> e )
        {
            Save();
        }

        private void OnGeoDataChanged( object sender, Obnevio.ComponentModel.PropertyValueChangedEventArgs e )
        {
            Save();
        }

        private void OnInputModeChanged( object sender, EventArgs e )
        {
            Save();
        }

        /// <summary>
        /// capture event from clear radio button, detect whether the user choose to assign geo tags
        /// </summary>
        /// <param name="sender">clear radio button</param>
        /// <param name="e">cleat radio button argument</param>
        private void CheckedChanged_uxClear( object sender, EventArgs e )
        {
            // CheckedChanged fires both for the button being unchecked and for the newly checked
            // one. Acting only when checked means each toggle runs exactly one of the two
            // handlers.
            if( sender is System.Windows.Forms.RadioButton && ( (System.Windows.Forms.RadioButton)sender ).Checked )
            {
                // if the radio is checked, disable the input
                uxPreview.Enabled = false;
                uxLongitudeInput.ReadOnly = true;
                uxLatitudeInput.ReadOnly = true;
                uxInputModeSelector.Enabled = false;
                uxDescriptionSelector.ReadOnly = true;
                Save();
            }
        }

        /// <summary>
        /// The mirror of the Clear handler: it re-enables every input that Clear made read-only or
        /// disabled, then saves.
        /// </summary>
        private void CheckedChanged_uxAssign( object sender, EventArgs e )
        {
            if( sender is System.Windows.Forms.RadioButton && ( (System.Windows.Forms.RadioButton)sender ).Checked )
            {
                // if the radio is checked, enable the input
                uxPreview.Enabled = true;
                uxLongitudeInput.ReadOnly = false;
                uxLatitudeInput.ReadOnly = false;
                uxInputModeSelector.Enabled = true;
                uxDescriptionSelector.ReadOnly = false;
                Save();
            }
        }

        /// <summary>
        /// This handler and OnInputModeChanged are both attached to SelectedValueChanged. This one
        /// manages layout, while the other saves. Example: choosing Custom restores row 4 to its
        /// recorded height and sets rows 0 to 3 to zero.
        /// </summary>
        private void SelectedValueChanged_uxInputModeSelector( object sender, System.EventArgs e )
        {
            switch( SelectedInputMode )
            {
                case InputMode.Custom:
                    ShowCustomInput();
                    HidePointInput();
                    break;
                case InputMode.Point:
                    ShowPointInput();
                    HideCustomInput();
                    break;
            }

            // Adjust the height of the main control so that we don't have extra space.
            AdjustMainControlHeight();
        }

        private void ShowPointInput()
        {
            // Show the rows that will contain the controls.
            foreach( int row in uxPointInputRowIndices )
            {
                // Restores the height captured in the constructor rather than a fixed value, so
                // the designer's sizing is kept.
                uxTableLayoutPanel.RowStyles[row].Height = rowHeights[row];
            }

            // Show the controls.
            uxLongitudeInputLabel.Visible = true;
            uxLongitudeInput.Visible = true;
            uxLatitudeInputLabel.Visible = true;
            uxLatitudeInput.Visible = true;
        }

        private void HidePointInput()
        {
            // Hide the rows.
            foreach( int row in uxPointInputRowIndices )
            {
                // A zero height collapses the row. The controls are also hidden so they cannot
                // take focus or be tabbed into while their row is collapsed.
                uxTableLayoutPanel.RowStyles[row].Height = 0;
            }

            // Hide the controls.
            uxLongitudeInputLabel.Visible = false;
            uxLongitudeInput.Visible = false;
            uxLatitudeInputLabel.Visible = false;
            uxLatitudeInput.Visible = false;
        }

        private void ShowCustomInput()
        {
            // Show the rows that will contain the controls.
            foreach( int row in uxPreviewRowIndices )
            {
                // Uses the same recorded-height restore as ShowPointInput, for the preview row.
                uxTableLayoutPanel.RowStyles[row].Height = rowHeights[row];
            }

            // Show the controls.
            uxPreview.Visible = true;
        }

        private void HideCustomInput()
        {
            // Hide the rows.
            foreach( int row in uxPreviewRowIndices )
            {
                uxTableLayoutPanel.RowStyles[row].Height = 0;
            }

            // Hide the controls.
            uxPreview.Visible = false;
        }

        private void AdjustMainControlHeight()
        {
            // Shrinks or grows the whole control to end at the table's bottom edge. This relies on
            // the table having already relaid out after its row heights changed.
            this.Height = uxTableLayoutPanel.Bottom;
        }

        /// <summary>
        /// Opens the preview's dialog only when focus is inside the preview. The move to the next
        /// property happens in both cases.
        /// </summary>
        public override void EditValue()
        {
            if( this.uxPreview.ContainsFocus )
            {
                this.uxPreview.ShowDialog();
            }
            base.SelectNextProperty();
        }

        protected override void Dispose( bool disposing )
        {
            // Releases designer-created components before the base control disposes itself.
            if( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Designer layout. Table rows from top to bottom are: latitude label, latitude input,
        /// longitude label, longitude input, preview, description label, description input. The
        /// radio buttons and mode combo sit outside the table. Resource files supply the sizes and
        /// row styles that the constructor records.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( GeolocationEditControl ) );
            this.uxClear = new System.Windows.Forms.RadioButton();
            this.uxAssign = new System.Windows.Forms.RadioButton();
            this.uxInputModeSelector = new LfWhiteComboBox();
            this.uxDescription = new LfLabel();
            this.uxLongitudeInputLabel = new LfLabel();
            this.uxPreview = new PreviewEditControl();
            this.uxTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.uxLongitudeInput = new TokenTextboxWithMenu();
            this.uxDescriptionSelector = new TokenTextboxWithMenu();
            this.uxLatitudeInput = new TokenTextboxWithMenu();
            this.uxLatitudeInputLabel = new LfLabel();
            this.uxTableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxClear
            // 
            resources.ApplyResources( this.uxClear, "uxClear" );
            this.uxClear.Name = "uxClear";
            this.uxClear.TabStop = true;
            this.uxClear.UseVisualStyleBackColor = true;
            this.uxClear.CheckedChanged += new System.EventHandler( this.CheckedChanged_uxClear );
            // 
            // uxAssign
            // 
            resources.ApplyResources( this.uxAssign, "uxAssign" );
            this.uxAssign.Name = "uxAssign";
            this.uxAssign.TabStop = true;
            this.uxAssign.UseVisualStyleBackColor = true;
            this.uxAssign.CheckedChanged += new System.EventHandler( this.CheckedChanged_uxAssign );
            // 
            // uxInputModeSelector
            // 
            resources.ApplyResources( this.uxInputModeSelector, "uxInputModeSelector" );
            this.uxInputModeSelector.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.uxInputModeSelector.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxInputModeSelector.FormattingEnabled = true;
            this.uxInputModeSelector.Name = "uxInputModeSelector";
            this.uxInputModeSelector.SelectedValueChanged += new System.EventHandler( this.SelectedValueChanged_uxInputModeSelector );
            // 
            // uxDescription
            // 
            resources.ApplyResources( this.uxDescription, "uxDescription" );
            this.uxDescription.Name = "uxDescription";
            // 
            // uxLongitudeInputLabel
            // 
            resources.ApplyResources( this.uxLongitudeInputLabel, "uxLongitudeInputLabel" );
            this.uxLongitudeInputLabel.Name = "uxLongitudeInputLabel";
            // 
            // uxPreview
            // 
            resources.ApplyResources( this.uxPreview, "uxPreview" );
            this.uxPreview.Context = null;
            this.uxPreview.IsValid = true;
            this.uxPreview.Name = "uxPreview";
            this.uxPreview.Provider = null;
            this.uxPreview.ReadOnly = false;
            this.uxPreview.RightToLeftLayout = false;
            this.uxPreview.Theme = null;
            this.uxPreview.TypeConverter = null;
            this.uxPreview.UITypeEditor = null;
            this.uxPreview.ValidationMessage = null;
            this.uxPreview.Value = null;
            this.uxPreview.ValueChanged += new System.EventHandler<Obnevio.ComponentModel.PropertyValueChangedEventArgs>( this.OnGeoDataChanged );
            // 
            // uxTableLayoutPanel
            // 
            resources.ApplyResources( this.uxTableLayoutPanel, "uxTableLayoutPanel" );
            this.uxTableLayoutPanel.Controls.Add( this.uxLongitudeInput, 0, 3 );
            this.uxTableLayoutPanel.Controls.Add( this.uxPreview, 0, 4 );
            this.uxTableLayoutPanel.Controls.Add( this.uxDescriptionSelector, 0, 6 );
            this.uxTableLayoutPanel.Controls.Add( this.uxLongitudeInputLabel, 0, 2 );
            this.uxTableLayoutPanel.Controls.Add( this.uxDescription, 0, 5 );
            this.uxTableLayoutPanel.Controls.Add( this.uxLatitudeInput, 0, 1 );
            this.uxTableLayoutPanel.Controls.Add( this.uxLatitudeInputLabel, 0, 0 );
            this.uxTableLayoutPanel.Name = "uxTableLayoutPanel";
            // 
            // uxLongitudeInput
            // 
            resources.ApplyResources( this.uxLongitudeInput, "uxLongitudeInput" );
            this.uxLongitudeInput.ArrangeByTabOrder = true;
            this.uxLongitudeInput.BackColor = System.Drawing.Color.Transparent;
            this.uxLongitudeInput.CacheTokensForTextBox = false;
            this.uxLongitudeInput.IsValidationWarning = false;
            this.uxLongitudeInput.LoadChildrentActivityTokens = false;
            this.uxLongitudeInput.MaxLength = 7000;
            this.uxLongitudeInput.Name = "uxLongitudeInput";
            this.uxLongitudeInput.ResizeControlsToFitHorizontally = (FlowPanel.AutoResize)17;
            this.uxLongitudeInput.SupportsGoToDefinition = false;
            this.uxLongitudeInput.SupportsTokenEditor = true;
            this.uxLongitudeInput.TokenMenuModifier = null;
            this.uxLongitudeInput.ValidationError = "";
            this.uxLongitudeInput.ValidationErrors = null;
            // 
            // uxDescriptionSelector
            // 
            resources.ApplyResources( this.uxDescriptionSelector, "uxDescriptionSelector" );
            this.uxDescriptionSelector.ArrangeByTabOrder = true;
            this.uxDescriptionSelector.BackColor = System.Drawing.Color.Transparent;
            this.uxDescriptionSelector.CacheTokensForTextBox = false;
            this.uxDescriptionSelector.IsValidationWarning = false;
            this.uxDescriptionSelector.LoadChildrentActivityTokens = false;
            this.uxDescriptionSelector.MaxLength = 7000;
            this.uxDescriptionSelector.MultilineCount = 5;
            this.uxDescriptionSelector.Name = "uxDescriptionSelector";
            this.uxDescriptionSelector.ResizeControlsToFitHorizontally = (FlowPanel.AutoResize)17;
            this.uxDescriptionSelector.SupportsGoToDefinition = false;
            this.uxDescriptionSelector.SupportsTokenEditor = true;
            this.uxDescriptionSelector.TokenMenuModifier = null;
            this.uxDescriptionSelector.ValidationError = "";
            this.uxDescriptionSelector.ValidationErrors = null;
            // 
            // uxLatitudeInput
            // 
            resources.ApplyResources( this.uxLatitudeInput, "uxLatitudeInput" );
            this.uxLatitudeInput.ArrangeByTabOrder = true;
            this.uxLatitudeInput.BackColor = System.Drawing.Color.Transparent;
            this.uxLatitudeInput.CacheTokensForTextBox = false;
            this.uxLatitudeInput.IsValidationWarning = false;
            this.uxLatitudeInput.LoadChildrentActivityTokens = false;
            this.uxLatitudeInput.MaxLength = 7000;
            this.uxLatitudeInput.Name = "uxLatitudeInput";
            this.uxLatitudeInput.ResizeControlsToFitHorizontally = (FlowPanel.AutoResize)17;
            this.uxLatitudeInput.SupportsGoToDefinition = false;
            this.uxLatitudeInput.SupportsTokenEditor = true;
            this.uxLatitudeInput.TokenMenuModifier = null;
            this.uxLatitudeInput.ValidationError = "";
            this.uxLatitudeInput.ValidationErrors = null;
            // 
            // uxLatitudeInputLabel
            // 
            resources.ApplyResources( this.uxLatitudeInputLabel, "uxLatitudeInputLabel" );
            this.uxLatitudeInputLabel.Name = "uxLatitudeInputLabel";
            // 
            // GeolocationEditControl
            // 
            resources.ApplyResources( this, "$this" );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add( this.uxTableLayoutPanel );
            this.Controls.Add( this.uxInputModeSelector );
            this.Controls.Add( this.uxAssign );
            this.Controls.Add( this.uxClear );
            this.Name = "GeolocationEditControl";
            this.uxTableLayoutPanel.ResumeLayout( false );
            this.uxTableLayoutPanel.PerformLayout();
            this.ResumeLayout( false );
            this.PerformLayout();
        }
    }
}
