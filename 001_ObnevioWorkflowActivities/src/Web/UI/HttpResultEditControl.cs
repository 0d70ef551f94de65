/*
 * Edits HTTP result options through a format combo box and a token text box that is shown only
 * while the Custom format is selected. OnLoadValue copies the bound options into both controls. A
 * change in either control calls Save, and OnSaveValue builds a fresh HttpResultOptions from them.
 * The visibility of the custom box also decides the panel height.
 */
using Obnevio.UI;
using Obnevio.Workflow;
using Obnevio.Workflow.Activities.Web;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Obnevio.Workflow.Activities.Web.UI
{
    /// <summary>
    /// Editor for the HTTP result options.
    /// </summary>
    public class HttpResultEditControl : ActivityEditPanelControl
    {
        private IContainer components;
        private TokenTextboxWithMenu uxFormatCustomTokenTextbox;
        private LfComboBox uxChooseFormatComboBox;

        /// <summary>
        /// Creates a new instance of the http result control.
        /// </summary>
        public HttpResultEditControl()
        {
            InitializeComponent();

            // Adds one combo entry per enum value, each pairing the value with its display name.
            foreach (var type in (WebRequestAcceptType[])Enum.GetValues(typeof(WebRequestAcceptType)))
            {
                this.uxChooseFormatComboBox.Items.Add(new Collections.Display<WebRequestAcceptType>(type, AttributeHelper.GetDisplayName(type)));
            }

            // Defaults the selection to the first entry so the custom box visibility below starts
            // consistent.
            if (uxChooseFormatComboBox.Items.Count > 0)
                uxChooseFormatComboBox.SelectedIndex = 0;

            var acceptType = ((Collections.Display<WebRequestAcceptType>)this.uxChooseFormatComboBox.SelectedItem).Value;
            this.uxFormatCustomTokenTextbox.Visible = (acceptType == WebRequestAcceptType.Custom);

            this.uxFormatCustomTokenTextbox.ValueChanged += uxFormatCustomTokenTextbox_OnTextChange;
        }

        private HttpResultOptions Options
        {
            get { return (HttpResultOptions)Value; }
        }

        /// <summary>
        /// Determines which control is the editable control and sets the focus on that control
        /// if that control is visible. This allows the user to quickly edit the property. What 
        /// control is selected will be based on what control was previously in focus and what
        /// control is the next visible control in the tabbing order.
        /// </summary>
        public override void EditValue()
        {
            // When focus is on the format list and the custom box is visible, focus moves to the
            // box instead of the next property.
            if (this.uxChooseFormatComboBox.ContainsFocus && this.uxFormatCustomTokenTextbox.Visible)
            {
                this.uxFormatCustomTokenTextbox.Focus();
                return;
            }

            SelectNextProperty();
        }

        /// <inheritdoc />
        public override void RefreshValue()
        {
            Load();
            base.RefreshValue();
        }

        /// <inheritdoc />
        protected override void OnLoadValue()
        {
            var options = Options;
            // Restores the custom text before the format, so the box already holds the saved text
            // when it is shown.
            this.uxFormatCustomTokenTextbox.Value = options.CustomFormat;
            this.uxChooseFormatComboBox.SelectedItem = new Collections.Display<WebRequestAcceptType>(options.Accept, AttributeHelper.GetDisplayName(options.Accept));
            this.uxFormatCustomTokenTextbox.Visible = options.Accept == WebRequestAcceptType.Custom;

            base.OnLoadValue();
        }

        /// <inheritdoc />
        protected override void OnReadOnlyChanged()
        {
            // Read-only disables the format list but leaves the token box readable and only stops
            // editing.
            this.uxChooseFormatComboBox.Enabled = !ReadOnly;
            this.uxFormatCustomTokenTextbox.ReadOnly = ReadOnly;
            base.OnReadOnlyChanged();
        }

        /// <inheritdoc />
        protected override void OnSaveValue()
        {
            // With no bound value there is nothing to compare against, so nothing is written.
            if (Value == null)
                return;

            var newOptions = new HttpResultOptions();
            newOptions.Accept = ((Collections.Display<WebRequestAcceptType>)this.uxChooseFormatComboBox.SelectedItem).Value;
            // The custom text is kept even when the format is not Custom, so switching back
            // restores it.
            newOptions.CustomFormat = this.uxFormatCustomTokenTextbox.Value.ToString();

            // Value is replaced only when the fields differ, so an unchanged edit leaves the same
            // options object bound.
            if (!newOptions.Equals(Options))
            {
                Value = newOptions;
            }

            base.OnSaveValue();
        }

        /// <summary>
        /// Initializes the state of the tokens.
        /// </summary>
        protected override void UpdateControlTokens()
        {
            // Clears the old proxy tokens and takes them again from the context activity.
            // Reparsing then makes text that is already typed pick up the new token set.
            this.uxFormatCustomTokenTextbox.ClearProxyTokens();
            this.uxFormatCustomTokenTextbox.SetProxyTokens(ContextActivity);
            this.uxFormatCustomTokenTextbox.TextBox.ReparseTokens();

            base.UpdateControlTokens();
        }

        /// <summary>
        /// Each new format choice toggles the custom box, resizes the panel and saves at once, so
        /// the options follow the selection without a separate commit.
        /// </summary>
        private void uxChooseFormatComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            var acceptType = ((Collections.Display<WebRequestAcceptType>)this.uxChooseFormatComboBox.SelectedItem).Value;
            this.uxFormatCustomTokenTextbox.Visible = acceptType == WebRequestAcceptType.Custom;
            this.UpdateHeight();
            Save();
        }

        /// <summary>
        /// The height ends at the lowest visible control. For example, with the custom box hidden
        /// the height equals the combo box's Bottom.
        /// </summary>
        private void UpdateHeight()
        {
            if (this.uxFormatCustomTokenTextbox.Visible)
            {
                this.Height = this.uxFormatCustomTokenTextbox.Bottom;
            }
            else
                this.Height = this.uxChooseFormatComboBox.Bottom;
        }

        /// <summary>
        /// Every text change saves immediately.
        /// </summary>
        private void uxFormatCustomTokenTextbox_OnTextChange(object sender, EventArgs e)
        {
            Save();
        }
        
        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            // The designer container is released only on an explicit dispose, not from a
            // finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the child controls, applies their layout from resources and wires the combo
        /// selection handler.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HttpResultEditControl));
            this.uxFormatCustomTokenTextbox = new Obnevio.Workflow.UI.TokenTextboxWithMenu();
            this.uxChooseFormatComboBox = new Obnevio.UI.LfComboBox();
            this.SuspendLayout();
            // 
            // uxFormatCustomTokenTextbox
            // 
            resources.ApplyResources(this.uxFormatCustomTokenTextbox, "uxFormatCustomTokenTextbox");
            this.uxFormatCustomTokenTextbox.ArrangeByTabOrder = true;
            this.uxFormatCustomTokenTextbox.BackColor = System.Drawing.Color.Transparent;
            this.uxFormatCustomTokenTextbox.CacheTokensForTextBox = false;
            this.uxFormatCustomTokenTextbox.IsValidationWarning = false;
            this.uxFormatCustomTokenTextbox.LoadChildrentActivityTokens = false;
            this.uxFormatCustomTokenTextbox.MaxLength = 7000;
            this.uxFormatCustomTokenTextbox.Name = "uxFormatCustomTokenTextbox";
            this.uxFormatCustomTokenTextbox.ResizeControlsToFitHorizontally = Obnevio.UI.FlowPanel.AutoResize.Height | Obnevio.UI.FlowPanel.AutoResize.Keep;
            this.uxFormatCustomTokenTextbox.ShowTokenDialogItem = true;
            this.uxFormatCustomTokenTextbox.SupportsGoToDefinition = false;
            this.uxFormatCustomTokenTextbox.SupportsTokenEditor = true;
            this.uxFormatCustomTokenTextbox.TokenMenuModifier = null;
            this.uxFormatCustomTokenTextbox.ValidationError = "";
            this.uxFormatCustomTokenTextbox.ValidationErrors = null;
            // 
            // uxChooseFormatComboBox
            // 
            this.uxChooseFormatComboBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.uxChooseFormatComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxChooseFormatComboBox.FormattingEnabled = true;
            resources.ApplyResources(this.uxChooseFormatComboBox, "uxChooseFormatComboBox");
            this.uxChooseFormatComboBox.Name = "uxChooseFormatComboBox";
            this.uxChooseFormatComboBox.SelectedIndexChanged += new System.EventHandler(this.uxChooseFormatComboBox_SelectedIndexChanged);
            // 
            // HttpResultEditControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxFormatCustomTokenTextbox);
            this.Controls.Add(this.uxChooseFormatComboBox);
            this.Name = "HttpResultEditControl";
            this.ResumeLayout(false);

        }
    }
}
