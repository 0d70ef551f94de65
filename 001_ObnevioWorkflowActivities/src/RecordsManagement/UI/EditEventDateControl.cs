using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Obnevio.ComponentModel;
using Obnevio.UI;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Activities.RecordsManagement.UI
{
    /// <summary>
    /// Provides a text box UI to edit a a date field to trigger an Event in the Event-Based Retention activity.
    /// </summary>
    public class EditEventDateControl : RtlUserControl, IReadOnly
    {
        private IActivityProxyEx activity;
        private bool readOnly = false;
        private bool isValid;

        private IContainer components;
        private TokenTextboxWithMenu uxContainer;
        private FlatButton uxShowError;
        private ToolStripMenuItem uxErrorItem;
        private ThemedContextMenuStrip uxErrorMenu;

        /// <summary>
        /// Raised when the Show Token Dialog is requested.
        /// </summary>
        public event HandledEventHandler ShowTokenDialog
        {
            // Handlers are attached straight to the inner text box, so the sender they receive is
            // that box, not this control.
            add { uxContainer.ShowTokenDialogEvent += value; }
            remove { uxContainer.ShowTokenDialogEvent -= value; }
        }

        /// <summary>
        /// The value represented by this control. It could be a token.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string Value
        {
            get { return uxContainer.Value; }
            set { uxContainer.Value = value; }
        }

        /// <summary>
        /// The activity to use when editing tokens
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IActivityProxyEx Activity
        {
            get { return activity; }
            set
            {
                if (activity != value)
                {
                    activity = value;
                    // Tokens are reloaded only when a different activity is assigned.
                    uxContainer.SetProxyTokens(activity);
                }
            }
        }

        /// <summary>
        /// Returns if this control is read only.
        /// </summary>
        public bool ReadOnly
        {
            get { return readOnly; }
            set
            {
                if (readOnly != value)
                {
                    readOnly = value;
                    uxContainer.ReadOnly = readOnly;
                }
            }
        }

        /// <summary>
        /// Whether the value is valid. When it is not, the error button is shown beside the text box.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsValid
        {
            get { return isValid; }
            set
            {
                if (isValid != value)
                {
                    isValid = value;

                    // When invalid, the text box gives up the button's width plus the gap between
                    // them (button left margin and box right margin); when valid it spans the full
                    // control width.
                    int extraWidth = isValid ? 0 : uxShowError.Width + uxShowError.Margin.Left + uxContainer.Margin.Right;
                    // In left-to-right layout the box stays at x = 0 and the button sits to its
                    // right; in right-to-left layout the box moves right by the same extra width
                    // so the button sits on its left. For example, a 200 wide control with a 16
                    // wide button and margins of 3 and 3 gives a 178 wide box at x = 22 in
                    // right-to-left.
                    int containerAnchorX = RightToLeft == RightToLeft.No ? 0 : extraWidth;
                    uxContainer.Bounds = new Rectangle(containerAnchorX, uxContainer.Top, Width - extraWidth, uxContainer.Height);
                    uxShowError.Visible = !isValid;
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of EditEventDateControl.
        /// </summary>
        public EditEventDateControl()
        {
            InitializeComponent();

            uxContainer.TextBox.ToggleTokenEditorEnabled = true;
            uxShowError.Image = Obnevio.Workflow.Resources.ValidationErrorMini;
            // Since isValid starts false, setting true here runs the setter, which lays the box
            // out at full width and hides the error button.
            IsValid = true;

            uxContainer.ValueChanged += new EventHandler<ChangedEventArgs<string>>(EditEventDateValueControl_ValueCommitted);
            uxContainer.TextBox.KeyPress += new KeyPressEventHandler(uxContainer_KeyPress);
        }

        /// <summary>
        /// Raises the ValueModified event.
        /// </summary>
        protected void OnValueModified()
        {
            if (ValueModified != null)
                ValueModified(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raises the ValueCommitted event.
        /// </summary>
        /// <param name="e"></param>
        protected void OnValueCommitted(ChangedEventArgs<string> e)
        {
            if (ValueCommitted != null)
                ValueCommitted(this, e);
        }

        // Trap text changed.
        private void EditEventDateValueControl_ValueCommitted(object sender, ChangedEventArgs<string> e)
        {
            OnValueCommitted(e);
            // Validation runs after subscribers have seen the committed value.
            Validate();
        }

        /// <summary>
        /// Prepare and show the error. 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShowError_Click(object sender, EventArgs e)
        {
            // The menu drops below the button, aligned to its left edge in left-to-right layout
            // and to its right edge in right-to-left layout.
            uxErrorMenu.Show(uxShowError, RightToLeft == RightToLeft.No ? 0 : uxShowError.Width, uxShowError.Height);
        }

        private void uxContainer_ShowingMenu(object sender, CancelEventArgs e)
        {
            // Selecting all text before the menu opens means a chosen menu entry applies to the
            // whole value.
            uxContainer.SelectAll();
        }

        private void uxContainer_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Only backspace (character 8) passes through; every other typed character is
            // swallowed, so the value changes through the token menu or deletion only.
            if (e.KeyChar != 8) e.Handled = true;
        }

        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(EditEventDateControl));
            uxContainer = new TokenTextboxWithMenu();
            uxShowError = new FlatButton();
            uxErrorMenu = new ThemedContextMenuStrip(components);
            uxErrorItem = new ToolStripMenuItem();
            uxErrorMenu.SuspendLayout();
            SuspendLayout();
            // 
            // uxContainer
            // 
            resources.ApplyResources(uxContainer, "uxContainer");
            uxContainer.ArrangeByTabOrder = true;
            uxContainer.BackColor = Color.Transparent;
            uxContainer.CacheTokensForTextBox = false;
            uxContainer.IsValidationWarning = false;
            uxContainer.LoadChildrentActivityTokens = false;
            uxContainer.MaxLength = 7000;
            uxContainer.Name = "uxContainer";
            uxContainer.ResizeControlsToFitHorizontally = FlowPanel.AutoResize.First | FlowPanel.AutoResize.Last;
            uxContainer.ShowTokenDialogItem = true;
            uxContainer.SupportsGoToDefinition = false;
            uxContainer.SupportsTokenEditor = true;
            uxContainer.TokenMenuModifier = null;
            uxContainer.ValidationError = "";
            uxContainer.ValidationErrors = null;
            uxContainer.ShowingMenu += new CancelEventHandler(uxContainer_ShowingMenu);
            // 
            // uxShowError
            // 
            resources.ApplyResources(uxShowError, "uxShowError");
            uxShowError.DisabledAlpha = 200;
            uxShowError.Name = "uxShowError";
            uxShowError.RightToLeftLayout = false;
            uxShowError.Click += new EventHandler(ShowError_Click);
            // 
            // uxErrorMenu
            // 
            uxErrorMenu.Items.AddRange(new ToolStripItem[] { uxErrorItem });
            uxErrorMenu.Name = "uxErrorMenu";
            uxErrorMenu.ShowImageMargin = false;
            resources.ApplyResources(uxErrorMenu, "uxErrorMenu");
            // 
            // uxErrorItem
            // 
            uxErrorItem.Name = "uxErrorItem";
            resources.ApplyResources(uxErrorItem, "uxErrorItem");
            // 
            // EditEventDateControl
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(uxContainer);
            Controls.Add(uxShowError);
            Name = "EditEventDateControl";
            uxErrorMenu.ResumeLayout(false);
            ResumeLayout(false);
        }

        /// <summary>
        /// The text changed has occurred.
        /// </summary>
        public event EventHandler<ChangedEventArgs<string>> ValueCommitted;
        /// <summary>
        /// The value was modified in the text box.  Changes are allowed.
        /// </summary>
        public event EventHandler ValueModified;        
        /// <summary>
        /// A key was pressed in the text box.  Changes are allowed.
        /// </summary>
        public event KeyEventHandler KeyPressed;
        /// <summary>
        /// The text was validating.
        /// </summary>
        public event EventHandler<TokenTextBoxBase.ValidateTokenEventArgs> ValidateToken;
    }
}
