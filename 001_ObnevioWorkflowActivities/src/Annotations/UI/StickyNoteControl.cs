/*
 * A WinForms control for editing sticky note settings: a token-aware text box for the note text
 * and a color combo filled with the default colors. An edit in either child builds a new
 * AnnotationProperties and assigns it to Value, which raises ValueChanged and reloads the
 * children; assigning Value from outside loads the children the same way. The loading flag makes
 * the change handlers ignore the events that LoadCurrentValue itself causes while it pushes values
 * into the children, so a load never turns back into a save.
 */
using Obnevio.UI;
using Obnevio.Workflow.Activities.Annotations;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Obnevio.Workflow.Activities.Annotations.UI
{
    public partial class StickyNoteControl : Obnevio.UI.RtlUserControl
    {
        /// <summary>
        /// Raised with the old and new values each time Value is set to a different instance.
        /// </summary>
        public event EventHandler<ChangedEventArgs<AnnotationProperties>> ValueChanged;

        private AnnotationProperties currentValue;
        private IContainer components;
        private TokenTextboxWithMenu uxText;
        /// <summary>
        /// True only while LoadCurrentValue runs; SaveCurrentValue does nothing while it is set.
        /// </summary>
        private bool loading;
        private bool readOnly;
        private ColorCombo uxColor;
        private FlowPanelWithLabels uxColorFlowPanel;
        private Label uxColorLabel;

        public StickyNoteControl()
        {
            this.InitializeComponent();
            // The text handler is attached here, while the color combo's SelectedIndexChanged is
            // attached in InitializeComponent. AcceptsReturn lets Enter insert line breaks in the
            // note.
            this.uxText.ValueChanged += new EventHandler<ChangedEventArgs<string>>(this.HandleStickyTextChanged);
            this.uxColor.ResolveColorName += new EventHandler<Obnevio.RequestEventArgs<string, Color>>(this.HandleResolveColorName);
            this.uxText.TextBox.AcceptsReturn = true;
            this.SetDefaultColors();
        }

        /// <summary>
        /// Gets or sets the sticky note properties.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public AnnotationProperties Value
        {
            get
            {
                return this.currentValue;
            }
            set
            {
                AnnotationProperties oldValue = this.currentValue;
                // Change is detected by reference, not by content: an equal but distinct instance
                // still raises ValueChanged and reloads the children, while reassigning the same
                // instance does nothing. The event fires before the children are reloaded.
                if (!object.ReferenceEquals(this.currentValue, value))
                {
                    this.currentValue = value;
                    this.OnValueChanged(oldValue, this.currentValue);
                    this.LoadCurrentValue();
                }
            }
        }

        /// <summary>
        /// Gets or sets whether control is read only.
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                return this.readOnly;
            }
            set
            {
                if (this.readOnly != value)
                {
                    this.readOnly = value;
                    this.UpdateEnabledState();
                }
            }
        }

        

        protected Color SelectedColor
        {
            get
            {
                // No selection in the combo reads as Transparent.
                if (this.uxColor.SelectedItem == null)
                {
                    return Color.Transparent;
                }
                return (Color)this.uxColor.SelectedItem;
            }
            set
            {
                this.uxColor.SetToColor(value);
            }
        }

        /// <summary>
        /// Sets the tokens to show based on the proxy.
        /// </summary>
        /// <param name="proxy"></param>
        public void SetProxyTokens(IActivityProxyEx proxy)
        {
            this.uxText.SetProxyTokens(proxy);
            // The text is reparsed so that tokens already typed are checked against the newly
            // supplied ones.
            this.uxText.TextBox.ReparseTokens();
        }

        /// <summary>
        /// Removes the tokens shown in the menu
        /// </summary>
        public void ClearProxyTokens()
        {
            this.uxText.ClearProxyTokens();
        }

        /// <summary>
        /// Refreshes the token textbox.
        /// </summary>
        public void RefreshValue()
        {
            this.LoadCurrentValue();
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {  
            return base.ProcessDialogKey(keyData);
        }

        protected virtual void OnValueChanged(AnnotationProperties oldValue, AnnotationProperties newValue)
        {
            if (this.ValueChanged != null)
            {
                this.ValueChanged(this, new ChangedEventArgs<AnnotationProperties>(oldValue, newValue));
            }
        }

        private void LoadCurrentValue()
        {
            this.loading = true;
            try
            {
                // Each assignment may raise the child's change event, which SaveCurrentValue
                // ignores because loading is true. The finally block clears the flag even if a
                // child throws.
                this.SelectedColor = currentValue.Color;
                this.uxText.Value = this.currentValue.Text;
            }
            finally
            {
                this.loading = false;
            }
        }

        private void SaveCurrentValue()
        {
            if (!this.loading)
            {
                // A new instance is built each time, so the reference check in Value always sees a
                // change. Only Color and Text are set on it. The Value setter then reloads the
                // children with loading set, so saving does not recurse.
                AnnotationProperties newAnnotationProperites = new AnnotationProperties();
                newAnnotationProperites.Color = SelectedColor;
                newAnnotationProperites.Text = this.uxText.Value;
                this.Value = newAnnotationProperites;
            }
        }

        private void HandleResolveColorName(object sender, RequestEventArgs<string, Color> e)
        {
            // Supplies the display name the combo shows for each color.
            e.Value = ColorHelper.GetColorName(e.UserData);
        }

        private void HandleStickyTextChanged(object sender, ChangedEventArgs<string> e)
        {
            this.SaveCurrentValue();
        }
        private void HandleSelectedColorChanged(object sender, EventArgs e)
        {
            this.SaveCurrentValue();
        }
        private void UpdateEnabledState()
        {
            // Read-only mode makes the text box read-only and disables the color combo.
            this.uxText.ReadOnly = this.readOnly;
            this.uxColor.Enabled = !this.readOnly;
        }
        private void HandleKeyDownForTextBox(object sender, KeyEventArgs e)
        {
            if (Keys.Return == e.KeyCode)
            {
                // Swallows the Enter key press so it does not reach the text box.
                e.SuppressKeyPress = true;
            }
        }
        private void SetDefaultColors()
        {
            foreach (Color color in ColorHelper.GetDefaultColors(false))
            {
                this.uxColor.Colors.Add(color);
            }
        }
    }
}
