/*
 * Edits a TextAnnotationProperties value through three drop-downs: annotation type, redaction
 * reason and color. Load copies the value into the controls, and Save builds a new properties
 * object from them and assigns it to Value. Save runs when the color index changes or a redaction
 * reason is committed, and the isLoading flag stops those events from saving while Load is still
 * filling the controls. Choosing a type swaps the color palette and shows the reason drop-down
 * only for redactions, growing or shrinking the control by heightOffset. Redaction reasons are
 * fetched lazily from the repository through the connection profile of the edited instance.
 */
using Obnevio.UI;
using Obnevio.Workflow.ComponentModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Obnevio.Workflow.Activities.Annotations.TextAnnotation.UI
{
    public class TextAnnotationTypeEditControl : Obnevio.UI.EditPanel.EditPanelControlBase
    {
        private Obnevio.UI.ColorCombo uxColor;
        private Label uxLabelColor;
        private Label uxLabelType;
        private LfWhiteComboBox uxType;
        private Label uxLabelRedactionReason;
        private ComboBoxEx uxRedactionReason;
        /// <summary>
        /// Pixels added to Height when the redaction-reason row is shown, and removed again when it
        /// is hidden.
        /// </summary>
        private int heightOffset = 22;
        /// <summary>
        /// Fixed palettes, one per annotation type; SetColors copies the matching list into the
        /// color combo, and index 0 of each list becomes the default after a type change.
        /// </summary>
        private static readonly List<Color> redactionColor = new List<Color>() { Color.Black, Color.White };
        private static readonly List<Color> highlightColor = new List<Color>() { Color.FromArgb(255,255,0), Color.FromArgb(255,128,0), Color.FromArgb(255,128,255), Color.FromArgb(255,0,0), Color.FromArgb(0,255,0), Color.FromArgb(128,255,255), Color.FromArgb(0,128,255), Color.FromArgb(128,64,255) };
        private static readonly List<Color> strikethroughColor = new List<Color>() { Color.Black, Color.Red, Color.Green, Color.Blue, Color.Yellow, Color.Gray };
        private List<Color> underlineColor = new List<Color>() { Color.Black, Color.Red, Color.Green, Color.Blue, Color.Yellow, Color.Gray };
        /// <summary>
        /// True only while Load runs, so the SelectedIndexChanged events that Load itself causes do
        /// not call Save with half-filled controls.
        /// </summary>
        private bool isLoading;
        /// <summary>
        /// Starts at 0, which is Redaction by the item order, so the type handler can detect a move
        /// into or out of Redaction.
        /// </summary>
        private int previouslySelectedTypeIndex;
        /// <summary>
        /// Remembered reason position, reapplied after the delay-loaded reason list is filled,
        /// because the list is only populated when the drop-down loads.
        /// </summary>
        private int previouslySelectedRedactionReasonIndex;

        public TextAnnotationTypeEditControl() : base()
        {
            this.InitializeComponent();
            this.uxColor.ResolveColorName += new EventHandler<RequestEventArgs<string, Color>>(HandleResolveColorName);
            // Items follow Enum.GetValues order, so index 0..3 is taken to mean Redaction,
            // Highlight, Strikethrough, Underline by Load and the type handler.
            this.populateAnnotationTypeOptions();
        }

        /// <summary>
        /// Delay-load handler for the reason combo: it adds one RedactionReason per repository
        /// annotation reason, then restores the remembered selection.
        /// </summary>
        private void loadRedactionReasons(object sender, ComboBoxEx.DelayLoadEventArgs e)
        {
            // Without a connection-profile instance, no reasons are added and only the selection
            // restore below runs.
            ComponentModel.IConnectionProfile profileObj = (Context != null && Context.Instance != null) ? (Context.Instance as ComponentModel.IConnectionProfile) : null;
            if (profileObj != null)
            {
                Obnevio.Connection.ConnectionProfile profile = profileObj.ConnectionProfile;
                if (profile != null)
                {
                    try
                    {
                        Obnevio.Connection.ConnectionInfo info = profile.ToConnectionInfo();
                        // The connection is opened only for this lookup and is disposed when the
                        // using block ends.
                        using (Obnevio.Connection.Lfso.LFConnection connection = Obnevio.Connection.Lfso.LFConnection.OpenConnection(info, info.Version))
                        {
                            RepositoryAccess.Session session = (RepositoryAccess.Session)connection.Connection.BackingObject;
                            ICollection<RepositoryAccess.AnnotationReason> redactionReasons = RepositoryAccess.Annotation.GetAnnotationReasons(session);
                            foreach (RepositoryAccess.AnnotationReason redactionReason in redactionReasons)
                            {
                                e.Add(new RedactionReason(redactionReason.Text, redactionReason.Id));
                            }
                        }
                    }
                    catch (RepositoryAccess.ObnevioRepositoryException)
                    {
                        // A repository failure while reading reasons is rethrown as the exception
                        // built from WFErr.RequiresLFS103OrHigher; the combo is set to show
                        // delay-load errors in a message box.
                        throw WER.NewNotSupportedException(WFErr.RequiresLFS103OrHigher);
                    }
                }
            }
            // Range check: a remembered index of 2 with five loaded reasons is reselected, but
            // with no reasons loaded it is skipped and the current index (such as -1) is stored
            // instead.
            if (this.previouslySelectedRedactionReasonIndex < this.uxRedactionReason.Items.Count)
            {
                this.uxRedactionReason.SelectedIndex = this.previouslySelectedRedactionReasonIndex;
            }
            this.previouslySelectedRedactionReasonIndex = this.uxRedactionReason.SelectedIndex;
        }
    
        public TextAnnotationProperties Properties
        {
            get { return (TextAnnotationProperties)Value; }
            set { Value = value; }
        }

        /// <summary>
        /// The first call puts focus on the type combo; a later call while the type or color combo
        /// has focus moves on to the next property.
        /// </summary>
        public override void EditValue()
        {
            if (!this.uxType.Focused && !this.uxColor.Focused)
            {
                this.uxType.Focus();
                return;
            }
            SelectNextProperty();
        }

        private void populateAnnotationTypeOptions()
        {
            foreach (TextAnnotationType annotationType in Enum.GetValues(typeof(TextAnnotationType)))
            {
                Collections.Display<TextAnnotationType> typeInfo = new Collections.Display<TextAnnotationType>(annotationType, AttributeHelper.GetEnumDisplayName(annotationType));
                this.uxType.Items.Add(typeInfo);
            }
        }

        public override void Load()
        {
            isLoading = true;
            try
            {
                // Selects the type by fixed position and blocks free color choice only for
                // redactions, so they stay within the black/white palette.
                switch (this.Properties.AnnotationType)
                {
                    case TextAnnotationType.Redaction:
                        this.uxType.SelectedItem = this.uxType.Items[0];
                        this.uxColor.AllowChooseAnyColor = false;
                        break;
                    case TextAnnotationType.Highlight:
                        this.uxType.SelectedItem = this.uxType.Items[1];
                        this.uxColor.AllowChooseAnyColor = true;
                        break;
                    case TextAnnotationType.Strikethrough:
                        this.uxType.SelectedItem = this.uxType.Items[2];
                        this.uxColor.AllowChooseAnyColor = true;
                        break;
                    case TextAnnotationType.Underline:
                        this.uxType.SelectedItem = this.uxType.Items[3];
                        this.uxColor.AllowChooseAnyColor = true;
                        break;
                }
                if (this.Properties.AnnotationType == TextAnnotationType.Redaction)
                {
                    showRedactionReasonDropdown();
                }
                else
                {
                    hideRedactionReasonDropdown();
                }

                // Selects the stored reason even when the row is hidden, so switching back to
                // Redaction keeps it.
                this.uxRedactionReason.SelectItem(this.Properties.RedactionReason, true);
        
                // With no selection or the first entry selected, the palette is rebuilt for the
                // stored type before the saved index is applied.
                if (this.uxColor.SelectedIndex == 0 || this.uxColor.SelectedIndex == -1)
                {
                    // Set the color to list of default colors.
                    SetColors(Properties.AnnotationType);
                    this.uxColor.SelectedIndex = 0;

                }
                // When the saved index points at the combo's last entry, the stored Color is first
                // pushed in with SetToColor so that entry carries the saved color.
                if (this.Properties.ColorIndex == this.uxColor.Items.Count - 1)
                {
                    this.uxColor.SetToColor(this.Properties.Color);
                }

                
                // Applied last; any SelectedIndexChanged this raises is ignored by Save because
                // isLoading is still set.
                this.uxColor.SelectedIndex = this.Properties.ColorIndex;
            }
            finally
            {
                isLoading = false;
            }
        }

        public override void Save()
        {
            if(!isLoading)
            {
                TextAnnotationProperties properties = new TextAnnotationProperties();
                // Any item other than Highlight, Strikethrough or Underline is saved as Redaction.
                if (((Collections.Display<TextAnnotationType>)this.uxType.SelectedItem).Value == TextAnnotationType.Highlight)
                {
                    properties.AnnotationType = TextAnnotationType.Highlight;
                }
                else if (((Collections.Display<TextAnnotationType>)this.uxType.SelectedItem).Value == TextAnnotationType.Strikethrough)
                {
                    properties.AnnotationType = TextAnnotationType.Strikethrough;
                }
                else if (((Collections.Display<TextAnnotationType>)this.uxType.SelectedItem).Value == TextAnnotationType.Underline)
                {
                    properties.AnnotationType = TextAnnotationType.Underline;
                }
                else
                {
                    properties.AnnotationType = TextAnnotationType.Redaction;
                }

                // A fresh RedactionReason is stored when nothing is selected, so RedactionReason
                // is never null after Save.
                if (this.uxRedactionReason.SelectedItem == null)
                {
                    properties.RedactionReason = new RedactionReason();
                }
                else
                {
                    properties.RedactionReason = (RedactionReason)this.uxRedactionReason.SelectedItem;
                }
                 
                properties.Color = (Color)this.uxColor.SelectedItem;
                // ColorIndex is saved next to Color so Load can reselect the same position and
                // detect the last-entry case.
                properties.ColorIndex = this.uxColor.SelectedIndex;

                Value = properties;
            }
        }

        /// <summary>
        /// Reloads the controls from Value before the base refresh runs.
        /// </summary>
        public override void RefreshValue()
        {
            Load();
            base.RefreshValue();
        }

        protected override void OnValueChanged(Obnevio.ComponentModel.PropertyValueChangedEventArgs e)
        {
            base.OnValueChanged(e);
            Load();
        }

        protected override void OnContextChanged()
        {
            base.OnContextChanged();

            RefreshContext();
        }

        public override void RefreshContext()
        {
            base.RefreshContext();
        }

        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();
        }

        /// <summary>
        /// Color changes, including those caused by a type change, are what save the edited value.
        /// </summary>
        private void uxColor_SelectedIndexChanged(object sender, EventArgs e)
        {
            Save();
        }

        private void HandleResolveColorName(object sender, Obnevio.RequestEventArgs<string, Color> e)
        {
            // Supplies the combo with the display name ColorHelper gives for the color in
            // UserData.
            e.Value = ColorHelper.GetColorName(e.UserData);
        }

        /// <summary>
        /// Replaces the palette; a type not listed leaves the combo with no colors.
        /// </summary>
        private void SetColors(TextAnnotationType type)
        {
            this.uxColor.Colors.Clear();

            switch (type)
            {
                case TextAnnotationType.Redaction:
                    this.uxColor.Colors.AddRange(redactionColor);
                    break;
                case TextAnnotationType.Highlight:
                    this.uxColor.Colors.AddRange(highlightColor);
                    break;
                case TextAnnotationType.Strikethrough:
                    this.uxColor.Colors.AddRange(strikethroughColor);
                    break;
                case TextAnnotationType.Underline:
                    this.uxColor.Colors.AddRange(underlineColor);
                    break;
            }
        }

        /// <summary>
        /// Handles only user-committed type changes: it swaps the palette, resets the color and
        /// toggles the reason row and free color choice when crossing to or from Redaction.
        /// </summary>
        private void uxTypeDropdown_SelectionChangeCommited(object sender, EventArgs e)
        {
            int currentlySelectedIndex = ((ComboBox)sender).SelectedIndex;

            switch(currentlySelectedIndex)
            {
                case 0:
                    SetColors(TextAnnotationType.Redaction);
                    break;
                case 1:
                    SetColors(TextAnnotationType.Highlight);
                    break;
                case 2:
                    SetColors(TextAnnotationType.Strikethrough);
                    break;
                case 3:
                    SetColors(TextAnnotationType.Underline);
                    break;
            }

            // Resets to the first color of the new palette; when this changes the index,
            // SelectedIndexChanged runs Save with the new type.
            this.uxColor.SelectedIndex = 0;
            // Checked against the previous index so the row is shown or hidden only on an actual
            // transition, for example 0 to 2 hides it and 2 to 1 leaves it hidden.
            if (this.previouslySelectedTypeIndex == 0 && currentlySelectedIndex != 0)
            {
                hideRedactionReasonDropdown();
                uxColor.AllowChooseAnyColor = true;
            }   
            if (this.previouslySelectedTypeIndex != 0 && currentlySelectedIndex == 0)
            {
                showRedactionReasonDropdown(); 
                uxColor.AllowChooseAnyColor = false;
            }
            this.previouslySelectedTypeIndex = currentlySelectedIndex;
        }

        private void uxRedactionReasonsDropdown_SelectionChangeCommited(object sender, EventArgs e)
        {
            // Stored before saving so a later delay load can restore this choice.
            previouslySelectedRedactionReasonIndex = ((ComboBox)sender).SelectedIndex;
            Save();
        }

        private void hideRedactionReasonDropdown()
        {
            // The Visible check keeps Height from shrinking twice when hide is called on a row
            // that is already hidden; show uses the same guard.
            if (this.uxRedactionReason.Visible)
            {
                this.uxRedactionReason.Visible = false;
                this.uxLabelRedactionReason.Visible = false;
                this.Height -= heightOffset;
            }
        }

        private void showRedactionReasonDropdown()
        {
            if(this.uxRedactionReason.Visible == false)
            {
                this.uxRedactionReason.Visible = true;
                this.uxLabelRedactionReason.Visible = true;
                this.Height += heightOffset;
            }
        }

        #region Component Designer generated code

        /// <summary>
        /// Lays out the type, reason and color controls with their labels as three paired rows.
        /// </summary>
        private FlowPanelWithLabels mainPanelWithLabels;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TextAnnotationTypeEditControl));
            this.uxLabelColor = new System.Windows.Forms.Label();
            this.uxColor = new Obnevio.UI.ColorCombo();
            this.uxLabelType = new System.Windows.Forms.Label();
            this.uxType = new Obnevio.UI.LfWhiteComboBox();
            this.uxLabelRedactionReason = new System.Windows.Forms.Label();
            this.uxRedactionReason = new Obnevio.UI.ComboBoxEx();
            this.mainPanelWithLabels = new Obnevio.UI.FlowPanelWithLabels();
            this.mainPanelWithLabels.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxLabelColor
            // 
            resources.ApplyResources(this.uxLabelColor, "uxLabelColor");
            this.uxLabelColor.Name = "uxLabelColor";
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
            this.uxColor.SelectedIndexChanged += new System.EventHandler(this.uxColor_SelectedIndexChanged);
            // 
            // uxLabelType
            // 
            resources.ApplyResources(this.uxLabelType, "uxLabelType");
            this.uxLabelType.Name = "uxLabelType";
            // 
            // uxType
            // 
            resources.ApplyResources(this.uxType, "uxType");
            this.uxType.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.uxType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxType.FormattingEnabled = true;
            this.uxType.Name = "uxType";
            this.uxType.SelectionChangeCommitted += new System.EventHandler(this.uxTypeDropdown_SelectionChangeCommited);
            // 
            // uxLabelRedactionReason
            // 
            resources.ApplyResources(this.uxLabelRedactionReason, "uxLabelRedactionReason");
            this.uxLabelRedactionReason.Name = "uxLabelRedactionReason";
            // 
            // uxRedactionReason
            // 
            this.uxRedactionReason.AlwaysDelayLoad = true;
            resources.ApplyResources(this.uxRedactionReason, "uxRedactionReason");
            this.uxRedactionReason.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxRedactionReason.DropDownWidth = 201;
            this.uxRedactionReason.DropDownWidthAutoSize = false;
            this.uxRedactionReason.FormattingEnabled = true;
            this.uxRedactionReason.InstructionTextColor = System.Drawing.SystemColors.GrayText;
            this.uxRedactionReason.IsDataLoaded = false;
            this.uxRedactionReason.Name = "uxRedactionReason";
            this.uxRedactionReason.ShouldDelayLoad = true;
            this.uxRedactionReason.ShowMessageBoxOnDelayLoadError = true;
            this.uxRedactionReason.UseDisplayNameAttributeToDisplay = false;
            this.uxRedactionReason.UserDelayLoadData = null;
            this.uxRedactionReason.UseSCR149144Fix = false;
            this.uxRedactionReason.ValueChangedTimerTick = 1000;
            this.uxRedactionReason.DelayLoadData += new System.EventHandler<Obnevio.UI.ComboBoxEx.DelayLoadEventArgs>(this.loadRedactionReasons);
            this.uxRedactionReason.SelectionChangeCommitted += new System.EventHandler(this.uxRedactionReasonsDropdown_SelectionChangeCommited);
            // 
            // mainPanelWithLabels
            //             
            resources.ApplyResources(this.mainPanelWithLabels, "mainPanelWithLabels");
            this.mainPanelWithLabels.Control1 = this.uxType;
            this.mainPanelWithLabels.Control2 = this.uxRedactionReason;
            this.mainPanelWithLabels.Control3 = this.uxColor;
            this.mainPanelWithLabels.Controls.Add(this.uxType);
            this.mainPanelWithLabels.Controls.Add(this.uxRedactionReason);
            this.mainPanelWithLabels.Controls.Add(this.uxColor);
            this.mainPanelWithLabels.Controls.Add(this.uxLabelType);
            this.mainPanelWithLabels.Controls.Add(this.uxLabelRedactionReason);
            this.mainPanelWithLabels.Controls.Add(this.uxLabelColor);
            this.mainPanelWithLabels.Label1 = this.uxLabelType;
            this.mainPanelWithLabels.Label2 = this.uxLabelRedactionReason;
            this.mainPanelWithLabels.Label3 = this.uxLabelColor;
            this.mainPanelWithLabels.MinimumControlWidth = 0;
            this.mainPanelWithLabels.Name = "mainPanelWithLabels";
            // 
            // TextAnnotationTypeEditControl
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.mainPanelWithLabels);
            this.Name = "TextAnnotationTypeEditControl";
            this.mainPanelWithLabels.ResumeLayout(false);
            this.mainPanelWithLabels.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
