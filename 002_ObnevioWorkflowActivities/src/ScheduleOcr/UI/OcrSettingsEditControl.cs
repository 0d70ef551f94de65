/*
 * Edits the OCR settings of an activity: a language drop-down, two option checkboxes and three
 * radio buttons for the optimization mode. The constructor fills the language list once from the
 * supported-language dictionary. OnLoadValue copies the current OcrSettingOptions into the
 * controls. Every change to a control calls Save, which reaches OnSaveValue. OnSaveValue builds a
 * new options object from the controls and assigns it to Value only when it differs from the
 * current one. The language dictionary is shared by loading, saving and list building, so it must
 * be filled before any of them runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Obnevio.Collections;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Activities.ScheduleOcr.UI
{
    /// <summary>
    /// Edit panel for OCR settings.
    /// </summary>
    public class OcrSettingsEditControl : ActivityEditPanelControl
    {
        /// <summary>
        /// Text of the separator row. Its item carries a null key, so picking it saves a null
        /// Language, the same as having no selection.
        /// </summary>
        private const string Divider = "--------------------------------------------------";
        /// <summary>
        /// Key of the language listed first. It must be a key of languageDict, or the dictionary
        /// indexer throws KeyNotFoundException while the list is built.
        /// </summary>
        private const string PrimaryLanguageKey = "English";

        /// <summary>
        /// Maps each language key to its display text. The keys are what is stored in Language; the
        /// values are what the combobox shows.
        /// </summary>
        private Dictionary<string, string> languageDict;
        private IContainer components;
        private Obnevio.UI.FlowPanelWithLabels uxFlowPanel;
        private Obnevio.UI.ComboBoxEx uxLanguageCombobox;
        private System.Windows.Forms.Label uxLanguageLabel;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Label uxOptimizationLabel;
        private Obnevio.UI.RtlPanel uxRadioPanel;
        private System.Windows.Forms.RadioButton uxAccuracyRadioButton;
        private System.Windows.Forms.RadioButton uxStandardRadioButton;
        private System.Windows.Forms.RadioButton uxSpeedRadioButton;
        private System.Windows.Forms.CheckBox uxAutoRotateCheckbox;
        private System.Windows.Forms.CheckBox uxDecolumizeCheckbox;
        private System.Windows.Forms.Label uxOptionsLabel;
        private Obnevio.UI.RtlPanel uxOptionsPanel;

        /// <summary>
        /// Languages listed right after the primary one and above the divider. Each must also be a
        /// key of languageDict.
        /// </summary>
        private List<string> CommonLanguageKeys = new List<string>()
        {
            "Chinese Simplified",
            "Chinese Traditional",
            "French",
            "Italian",
            "Portuguese(Brazil)",
            "Spanish"
        };

        /// <summary>
        /// Default constructor
        /// </summary>
        public OcrSettingsEditControl()
        {
            InitializeComponent();
            uxLanguageCombobox.DropDownHeight = 200;
            // Must come before SetLanguageItems, which reads every entry through this dictionary.
            languageDict = OcrSettingOptions.ReadSupportedLanguages();
            SetLanguageItems();
        }

        private OcrSettingOptions Options
        {
            // Casts the base Value. A null Value gives null; a value of another type throws
            // InvalidCastException.
            get { return (OcrSettingOptions)this.Value; }
        }

        /// <summary>
        /// Moves the focus to the next control of the panel.
        /// </summary>
        public override void EditValue()
        {
            // Focus moves from the combobox to Decolumnize, then to Auto-rotate, then to the radio
            // panel. From any other control, including the radio panel, the base moves on to the
            // next property.
            if (uxLanguageCombobox.ContainsFocus)
            {
                uxDecolumizeCheckbox.Focus();
                return;
            }

            if (uxDecolumizeCheckbox.ContainsFocus)
            {
                uxAutoRotateCheckbox.Focus();
                return;
            }

            if (uxAutoRotateCheckbox.ContainsFocus)
            {
                uxRadioPanel.Focus();
                return;
            }

            base.SelectNextProperty();
        }

        /// <summary>
        /// Reloads the value into the controls.
        /// </summary>
        public override void RefreshValue()
        {
            this.Load();
            base.RefreshValue();
        }

        /// <summary>
        /// Shows the options in the controls.
        /// </summary>
        protected override void OnLoadValue()
        {
            OcrSettingOptions options = Options;
            // A null or empty language clears both SelectedItem and SelectedIndex, so no row stays
            // selected.
            if (string.IsNullOrEmpty(options.Language))
            {
                uxLanguageCombobox.SelectedItem = null;
                uxLanguageCombobox.SelectedIndex = -1;
            }
            else
            {
                // ComboBox finds the item to select among its items by Equals. A language key
                // missing from languageDict throws KeyNotFoundException here.
                uxLanguageCombobox.SelectedItem = new Display<string>(options.Language, languageDict[options.Language]);
            }

            uxDecolumizeCheckbox.Checked = options.Decolumnize;
            uxAutoRotateCheckbox.Checked = options.RotateImage;
            // Only the button matching Optimization is checked. Any other enum value leaves all
            // three unchecked.
            uxAccuracyRadioButton.Checked = options.Optimization == OmniPageOcrOptimization.Accuracy;
            uxSpeedRadioButton.Checked = options.Optimization == OmniPageOcrOptimization.Speed;
            uxStandardRadioButton.Checked = options.Optimization == OmniPageOcrOptimization.Balanced;
            base.OnLoadValue();
        }

        /// <summary>
        /// Enables or disables the controls.
        /// </summary>
        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();
            uxLanguageCombobox.Enabled = !this.ReadOnly;
            uxDecolumizeCheckbox.Enabled = !this.ReadOnly;
            uxAutoRotateCheckbox.Enabled = !this.ReadOnly;
            uxAccuracyRadioButton.Enabled = !this.ReadOnly;
            uxStandardRadioButton.Enabled = !this.ReadOnly;
            uxSpeedRadioButton.Enabled = !this.ReadOnly;
        }

        /// <summary>
        /// Stores the options shown in the controls.
        /// </summary>
        protected override void OnSaveValue()
        {
            if (this.Value != null)
            {
                Display<string> selectedLanguage = (Display<string>)uxLanguageCombobox.SelectedItem;
                // A fresh object is built, so the current Value is replaced rather than changed in
                // place.
                OcrSettingOptions options = new OcrSettingOptions();
                options.Language = selectedLanguage != null ? selectedLanguage.Value : null;
                options.Decolumnize = uxDecolumizeCheckbox.Checked;
                options.RotateImage = uxAutoRotateCheckbox.Checked;

                // If no radio button is checked, Optimization keeps whatever the OcrSettingOptions
                // constructor gives it.
                if (uxAccuracyRadioButton.Checked)
                {
                    options.Optimization = OmniPageOcrOptimization.Accuracy;
                }
                else if (uxSpeedRadioButton.Checked)
                {
                    options.Optimization = OmniPageOcrOptimization.Speed;
                }
                else if (uxStandardRadioButton.Checked)
                {
                    options.Optimization = OmniPageOcrOptimization.Balanced;
                }

                // Value is replaced only when the new options differ by Equals, so repeated Save
                // calls with unchanged controls leave it as it is.
                if (!options.Equals(Options))
                {
                    this.Value = options;
                }

                base.OnSaveValue();
            }
        }

        private void SetLanguageItems()
        {
            // The list order is the primary language, then the common ones sorted by display text,
            // then the divider, then all remaining keys sorted by display text.
            uxLanguageCombobox.Items.Add(new Display<string>(PrimaryLanguageKey, languageDict[PrimaryLanguageKey]));

            IEnumerable<string> commonLanguages = CommonLanguageKeys.OrderBy(key => languageDict[key]);
            foreach (string key in commonLanguages)
            {
                uxLanguageCombobox.Items.Add(new Display<string>(key, languageDict[key]));
            }

            // The null key marks this row as a separator rather than a language.
            uxLanguageCombobox.Items.Add(new Display<string>(null, Divider));

            // For example, with keys English, French and German, English is already first and
            // French is in the common block, so only German is added below the divider.
            IEnumerable<string> otherLanguages = languageDict.Keys
                .Where(key => !CommonLanguageKeys.Contains(key) && key != PrimaryLanguageKey)
                .OrderBy(key => languageDict[key]);
            foreach (string key in otherLanguages)
            {
                uxLanguageCombobox.Items.Add(new Display<string>(key, languageDict[key]));
            }
        }

        /// <summary>
        /// Each handler saves on every change, so the value follows the controls at once. Switching
        /// radio buttons raises CheckedChanged on two buttons, so Save can run twice; the Equals
        /// check in OnSaveValue keeps the repeat from replacing Value.
        /// </summary>
        private void uxAccuracyRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            this.Save();
        }

        private void uxAutoRotateCheckbox_CheckedChanged(object sender, EventArgs e)
        {
            this.Save();
        }

        private void uxDecolumizeCheckbox_CheckedChanged(object sender, EventArgs e)
        {
            this.Save();
        }

        private void uxLanguageCombobox_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.Save();
        }

        private void uxSpeedRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            this.Save();
        }

        private void uxStandardRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            this.Save();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components owns the tooltip created in InitializeComponent.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// FlowPanelWithLabels pairs Label1–3 with Control1–3: the combobox, the panel with the two
        /// checkboxes, and the radio panel. DropDownList limits the combobox to listed items. Each
        /// input's change event is wired here to the handler that calls Save.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(OcrSettingsEditControl));
            this.uxFlowPanel = new Obnevio.UI.FlowPanelWithLabels();
            this.uxLanguageCombobox = new Obnevio.UI.ComboBoxEx();
            this.uxOptionsPanel = new Obnevio.UI.RtlPanel();
            this.uxDecolumizeCheckbox = new System.Windows.Forms.CheckBox();
            this.uxAutoRotateCheckbox = new System.Windows.Forms.CheckBox();
            this.uxRadioPanel = new Obnevio.UI.RtlPanel();
            this.uxAccuracyRadioButton = new System.Windows.Forms.RadioButton();
            this.uxStandardRadioButton = new System.Windows.Forms.RadioButton();
            this.uxSpeedRadioButton = new System.Windows.Forms.RadioButton();
            this.uxLanguageLabel = new System.Windows.Forms.Label();
            this.uxOptionsLabel = new System.Windows.Forms.Label();
            this.uxOptimizationLabel = new System.Windows.Forms.Label();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.uxFlowPanel.SuspendLayout();
            this.uxOptionsPanel.SuspendLayout();
            this.uxRadioPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxFlowPanel
            // 
            resources.ApplyResources(this.uxFlowPanel, "uxFlowPanel");
            this.uxFlowPanel.Control1 = this.uxLanguageCombobox;
            this.uxFlowPanel.Control2 = this.uxOptionsPanel;
            this.uxFlowPanel.Control3 = this.uxRadioPanel;
            this.uxFlowPanel.Controls.Add(this.uxLanguageCombobox);
            this.uxFlowPanel.Controls.Add(this.uxRadioPanel);
            this.uxFlowPanel.Controls.Add(this.uxOptionsPanel);
            this.uxFlowPanel.Controls.Add(this.uxLanguageLabel);
            this.uxFlowPanel.Controls.Add(this.uxOptionsLabel);
            this.uxFlowPanel.Controls.Add(this.uxOptimizationLabel);
            this.uxFlowPanel.Label1 = this.uxLanguageLabel;
            this.uxFlowPanel.Label2 = this.uxOptionsLabel;
            this.uxFlowPanel.Label3 = this.uxOptimizationLabel;
            this.uxFlowPanel.MinimumControlWidth = 0;
            this.uxFlowPanel.Name = "uxFlowPanel";
            // 
            // uxLanguageCombobox
            // 
            resources.ApplyResources(this.uxLanguageCombobox, "uxLanguageCombobox");
            this.uxLanguageCombobox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.uxLanguageCombobox.DropDownWidth = 190;
            this.uxLanguageCombobox.FormattingEnabled = true;
            this.uxLanguageCombobox.InstructionText = Resources.StoredProcedureActivity_Desc;
            this.uxLanguageCombobox.InstructionTextColor = SystemColors.GrayText;
            this.uxLanguageCombobox.IsDataLoaded = false;
            this.uxLanguageCombobox.Name = "uxLanguageCombobox";
            this.uxLanguageCombobox.UserDelayLoadData = null;
            this.uxLanguageCombobox.SelectedIndexChanged += new EventHandler(this.uxLanguageCombobox_SelectedIndexChanged);
            // 
            // uxOptionsPanel
            // 
            resources.ApplyResources(this.uxOptionsPanel, "uxOptionsPanel");
            this.uxOptionsPanel.Controls.Add(this.uxDecolumizeCheckbox);
            this.uxOptionsPanel.Controls.Add(this.uxAutoRotateCheckbox);
            this.uxOptionsPanel.Name = "uxOptionsPanel";
            this.uxOptionsPanel.RightToLeftLayout = false;
            // 
            // uxDecolumizeCheckbox
            // 
            resources.ApplyResources(this.uxDecolumizeCheckbox, "uxDecolumizeCheckbox");
            this.uxDecolumizeCheckbox.AutoEllipsis = true;
            this.uxDecolumizeCheckbox.Name = "uxDecolumizeCheckbox";
            this.uxDecolumizeCheckbox.UseVisualStyleBackColor = true;
            this.uxDecolumizeCheckbox.CheckedChanged += new EventHandler(this.uxDecolumizeCheckbox_CheckedChanged);
            // 
            // uxAutoRotateCheckbox
            // 
            resources.ApplyResources(this.uxAutoRotateCheckbox, "uxAutoRotateCheckbox");
            this.uxAutoRotateCheckbox.AutoEllipsis = true;
            this.uxAutoRotateCheckbox.Name = "uxAutoRotateCheckbox";
            this.uxAutoRotateCheckbox.UseVisualStyleBackColor = true;
            this.uxAutoRotateCheckbox.CheckedChanged += new EventHandler(this.uxAutoRotateCheckbox_CheckedChanged);
            // 
            // uxRadioPanel
            // 
            resources.ApplyResources(this.uxRadioPanel, "uxRadioPanel");
            this.uxRadioPanel.Controls.Add(this.uxAccuracyRadioButton);
            this.uxRadioPanel.Controls.Add(this.uxStandardRadioButton);
            this.uxRadioPanel.Controls.Add(this.uxSpeedRadioButton);
            this.uxRadioPanel.Name = "uxRadioPanel";
            this.uxRadioPanel.RightToLeftLayout = false;
            // 
            // uxAccuracyRadioButton
            // 
            resources.ApplyResources(this.uxAccuracyRadioButton, "uxAccuracyRadioButton");
            this.uxAccuracyRadioButton.AutoEllipsis = true;
            this.uxAccuracyRadioButton.Name = "uxAccuracyRadioButton";
            this.uxAccuracyRadioButton.TabStop = true;
            this.uxAccuracyRadioButton.UseVisualStyleBackColor = true;
            this.uxAccuracyRadioButton.CheckedChanged += new EventHandler(this.uxAccuracyRadioButton_CheckedChanged);
            // 
            // uxStandardRadioButton
            // 
            resources.ApplyResources(this.uxStandardRadioButton, "uxStandardRadioButton");
            this.uxStandardRadioButton.AutoEllipsis = true;
            this.uxStandardRadioButton.Name = "uxStandardRadioButton";
            this.uxStandardRadioButton.TabStop = true;
            this.uxStandardRadioButton.UseVisualStyleBackColor = true;
            this.uxStandardRadioButton.CheckedChanged += new EventHandler(this.uxStandardRadioButton_CheckedChanged);
            // 
            // uxSpeedRadioButton
            // 
            resources.ApplyResources(this.uxSpeedRadioButton, "uxSpeedRadioButton");
            this.uxSpeedRadioButton.AutoEllipsis = true;
            this.uxSpeedRadioButton.Name = "uxSpeedRadioButton";
            this.uxSpeedRadioButton.TabStop = true;
            this.uxSpeedRadioButton.UseVisualStyleBackColor = true;
            this.uxSpeedRadioButton.CheckedChanged += new EventHandler(this.uxSpeedRadioButton_CheckedChanged);
            // 
            // uxLanguageLabel
            // 
            resources.ApplyResources(this.uxLanguageLabel, "uxLanguageLabel");
            this.uxLanguageLabel.Name = "uxLanguageLabel";
            // 
            // uxOptionsLabel
            // 
            resources.ApplyResources(this.uxOptionsLabel, "uxOptionsLabel");
            this.uxOptionsLabel.Name = "uxOptionsLabel";
            // 
            // uxOptimizationLabel
            // 
            resources.ApplyResources(this.uxOptimizationLabel, "uxOptimizationLabel");
            this.uxOptimizationLabel.Name = "uxOptimizationLabel";
            // 
            // OcrSettingsEditControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.uxFlowPanel);
            this.Name = "OcrSettingsEditControl";
            this.uxFlowPanel.ResumeLayout(false);
            this.uxFlowPanel.PerformLayout();
            this.uxOptionsPanel.ResumeLayout(false);
            this.uxRadioPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
