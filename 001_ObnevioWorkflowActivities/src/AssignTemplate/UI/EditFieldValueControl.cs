using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Obnevio.ComponentModel;
using Obnevio.UI;
using static Obnevio.UI.MultivaluedControl;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;
using Size=System.Drawing.Size;

namespace Obnevio.Workflow.Activities.AssignTemplate.UI
{
    /// <summary>
    /// Implements the multivalued value cotnrol to simulate an entry editor in which the user can input a single value.
    /// </summary>
    public class EditFieldValueControl : RtlUserControl, IValueControl, IReadOnly
    {
        #region private fields

        private FieldDefinition field;
        private IActivityProxyEx activity;
        private bool isValid;
        private IFieldValidator validator;
        private MultivaluedItem parent;
        private bool readOnly;

        private System.ComponentModel.IContainer components;
        private ControlWithTokensMenu uxContainer;
        private FlatButton uxShowError;
        private ContextMenuStrip uxErrorMenu;
        private ToolStripMenuItem uxErrorItem;

        #endregion

        /// <summary>
        /// Instantiates a new instance of the <see cref="EditFieldValueControl"/> class.
        /// </summary>
        public EditFieldValueControl()
        {
            InitializeComponent();

            // Set after InitializeComponent because the designer code assigns a null image.
            uxShowError.Image = Resources.ValidationErrorMini;

            // Detached again in Dispose.
            uxContainer.CustomizeTokens += Container_CustomizeTokens;

            validator = new FieldValidation();
            // isValid starts false, so this counts as a change and runs the setter's layout code,
            // hiding the error button and widening the container.
            IsValid = true;
        }

        #region public event 

        ///<summary>
        /// Raised when the tokens are being created.
        ///</summary>
        public event EventHandler<RequestEventArgs<TokenCollection>> CustomizeTokens;

        ///<summary>
        /// Fires when the input value needs to be validated to determine if it is a token.
        ///</summary>
        public event EventHandler<TokenTextBoxBase.ValidateTokenEventArgs> ValidateToken;

        ///<summary>
        /// Fires when the token dialog is invoked to provoke additional data from the user to be used in the creation of tokens.
        ///</summary>
        public event HandledEventHandler ShowTokenDialog
        {
            // Handlers attach straight to the inner container, so the sender they receive is the
            // container, not this control.
            add { uxContainer.ShowTokenDialogEvent += value; }
            remove { uxContainer.ShowTokenDialogEvent -= value; }
        }

        /// <summary>
        /// Occurs when the value of the control is changed and the control loses input focus.
        /// </summary>
        public event EventHandler<ChangedEventArgs<string>> ValueCommitted;

        /// <summary>
        /// Occurs when the user drops or pastes new content into the control or inputs keystroke that deletes, 
        /// cuts, pastes, inserts or backspace some text; or changes focus.
        /// </summary>
        public event EventHandler ValueModified;

        /// <summary>
        /// Occurs when one of the specified keys is pressed.
        /// </summary>
        public event KeyEventHandler KeyPressed;

        #endregion

        #region public properties

        MultivaluedItem IValueControl.Parent
        {
            get { return parent; }
            set { parent = value; }
        }

        /// <summary>
        /// Gets or set a method for filtering which tokens should be available in a token list menu.
        /// </summary>
        [
        Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        ]
        public Func<Token, object, bool> TokenFilter
        {
            get { return uxContainer.TokenFilter; }
            set { uxContainer.TokenFilter = value; }
        }

        /// <summary>
        /// Gets or sets an arbitrary object value that can be used in the RefreshTokens.
        /// </summary>
        [
        Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        ]
        public object TokenFilterUserState
        {
            get { return uxContainer.TokenFilterUserState; }
            set { uxContainer.TokenFilterUserState = value; }
        }

        /// <summary>
        /// Gets or sets the value of the <see cref="EditFieldValueControl"/>.
        /// </summary>
        [
        Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        ]
        public string Value
        {
            get
            {
                // There is no IValueControl input when Field is null or the created control lacks
                // that interface; the getter then returns null.
                var dataField = uxContainer.InputControl as IValueControl;
                if (dataField != null)
                {
                    string value = dataField.Value;

                    // The value is the default value
                    // Field's default value behavior, for Multivalued Data Field, the default value input mask becomes the initial text
                    // Therefore, value = MaskedEditBox.Text; For Add Field Activity, we don't need the default mask, so we overwrite the string
                    if (value == Field.DefaultMask)
                    {
                        return string.Empty;
                    }

                    return value;
                }

                return null;
            }
            set
            {
                var dataField = uxContainer.InputControl as IValueControl;                
                if (dataField != null)
                {
                    // An empty value on a field with a mask shows the mask instead; the getter
                    // maps the mask back to an empty string.
                    if (string.IsNullOrEmpty(value) && !string.IsNullOrEmpty(Field.DefaultMask))
                    {
                        dataField.Value = Field.DefaultMask ; //DataField has default, for Add Field, just make value as default masks; 
                    }
                    else
                    {
                        dataField.Value = value;
                    }
                    // Runs only when an input control exists, so Validate never runs here with
                    // Field null.
                    Validate();
                }
            }
        }

        /// <summary>
        /// Gets or sets the field definition used to determine the correct control to display for data entry.
        /// </summary>
        [
        Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        ]
        public FieldDefinition Field
        {
            get { return field; }
            set
            {
                // Assigning the same definition keeps the current input control and its value.
                if (field == value)
                {
                    return;
                }

                if (uxContainer.InputControl != null)
                {
                    var control = uxContainer.InputControl;
                    var valueControl = control as IValueControl;
                    if (valueControl != null)
                    {
                        // Detached before disposal so the old control can no longer raise events
                        // through this one.
                        valueControl.ValueCommitted -= EditFieldValueControl_ValueCommitted;
                        valueControl.ValueModified -= EditFieldValueControl_ValueModified;
                        valueControl.KeyPressed -= EditFieldValueControl_KeyPressed;
                    }
                    
                    // Cleared before disposal so the container never hosts a disposed control.
                    uxContainer.InputControl = null;
                    FieldValueControlFactory.DisposeFieldControl(control, ResolveTokens, ValidateToken);
                }

                field = value;

                // A null Field leaves no input control; Value then reads null and ignores writes.
                if (field != null)
                {
                    Control control = FieldValueControlFactory.CreateFieldControl(field, ResolveTokens, ValidateToken);
                    uxContainer.InputControl = control;
                    // Signature fields get no token button.
                    uxContainer.ShowTokenButton = field.FieldType != FieldType.Signature;

                    var valueControl = control as IValueControl;
                    if (valueControl != null)
                    {
                        valueControl.ValueCommitted += EditFieldValueControl_ValueCommitted;
                        valueControl.ValueModified += EditFieldValueControl_ValueModified;
                        valueControl.KeyPressed += EditFieldValueControl_KeyPressed;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the fields token should be available for the the value control.
        /// </summary>
        [
        Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        ]
        public bool ShowFieldsToken
        {
            get { return uxContainer.ShowFieldsTokenItem; }
            set { uxContainer.ShowFieldsTokenItem = value; }
        }

        /// <summary>
        /// Gets or sets the proxy activity providing values for the tokens.
        /// </summary>
        [
        Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        ]
        public IActivityProxyEx Activity
        {
            get { return activity; }
            set
            {
                if (activity != value)
                {
                    activity = value;
                    // Runs only on change; RefreshTokens also passes the current filter and user
                    // state.
                    uxContainer.SetProxyTokens(activity);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the specified value is valid or not
        /// </summary>
        [
        Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        ]
        public bool IsValid
        {
            get { return isValid; }
            set
            {
                if (isValid != value)
                {
                    isValid = value;

                    // Reset the size and visibility
                    int xOffset = isValid
                                      ? 0
                                      : (uxShowError.Width + uxShowError.Margin.Left + uxContainer.Margin.Right);

                    // In right-to-left layout the error button sits on the left, so the container
                    // moves right by xOffset; otherwise it stays at 0.
                    int left = RightToLeft == RightToLeft.Yes ? xOffset : 0;
                    uxContainer.Bounds = new Rectangle(left, uxContainer.Top, Width - xOffset,
                                                       uxContainer.Height);

                    uxShowError.Visible = !isValid;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the user can change the value in the control.
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                return readOnly;
            }
            set
            {
                if (readOnly != value)
                {
                    readOnly = value;

                    // Forwarded to the container only when the value changes.
                    uxContainer.ReadOnly = value;
                }
            }
        }

        #endregion

        #region public methods

        /// <summary>
        /// validate the input and reflect the result
        /// </summary>
        public void Validate()
        {
            string errorMessage;
            if (Value == Field.DefaultMask)
            {
                uxErrorItem.Text = string.Empty;
                IsValid = true;
                return;
            }

            if (validator.ValidateField(Field, Value, out errorMessage))
            {
                uxErrorItem.Text = string.Empty;
                IsValid = true;
            }
            else
            {
                // The message becomes the text of the single menu item the error button opens.
                uxErrorItem.Text = errorMessage;
                IsValid = false;
            }
        }

        #endregion

        #region internal methods

        internal void RefreshTokens()
        {
            uxContainer.SetProxyTokens(activity, TokenFilter, TokenFilterUserState);
        }

        #endregion

        #region protected methods

        /// <summary>
        /// Raises the ValueCommitted event.
        /// </summary>
        /// <param name="e">Specifies the value arguments.</param>
        protected virtual void OnValueCommitted(ChangedEventArgs<string> e)
        {
            if (ValueCommitted != null)
            {
                ValueCommitted(this, e);
            }
        }

        /// <summary>
        /// Raises the ValueModified event.
        /// </summary>
        protected virtual void OnValueModified()
        {
            if (ValueModified != null)
            {
                ValueModified(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raises the KeyPressed event.
        /// </summary>
        /// <param name="e">Specifies the input key event arguments.</param>
        protected virtual void OnKeyPressed(KeyEventArgs e)
        {
            if (KeyPressed != null)
            {
                KeyPressed(this, e);
            }
        }

        /// <summary>
        /// Raises the CustomizeTokens event.
        /// </summary>
        /// <param name="sender">The event provider.</param>
        /// <param name="e">Specifies the <see cref="RequestEventArgs{T}"/> arguments.</param>
        protected virtual void OnCustomizeTokens(object sender, RequestEventArgs<TokenCollection> e)
        {
            if (CustomizeTokens != null)
            {
                CustomizeTokens(sender, e);
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">True if releasing managed resources; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                // Field = null below also unhooks and disposes the input control.
                uxContainer.CustomizeTokens -= Container_CustomizeTokens;

                Field = null;
                activity = null;
                parent = null;
            }

            base.Dispose(disposing);
        }

        #endregion

        /// <summary>
        /// Fires when tokens are required for a given field control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ResolveTokens(object sender, TokenTextBox.ResolveTokensEventArgs e)
        {
            // Every field control sees the full token set of the container.
            e.Tokens = uxContainer.AllTokens;
        }

        private void EditFieldValueControl_ValueModified(object sender, EventArgs e)
        {
            OnValueModified();
        }

        private void EditFieldValueControl_ValueCommitted(object sender, ChangedEventArgs<string> e)
        {
            // Commit is raised before re-validation, so handlers still see IsValid from the
            // previous check.
            OnValueCommitted(e);
            Validate();
        }

        private void EditFieldValueControl_KeyPressed(object sender, KeyEventArgs e)
        {            
            OnKeyPressed(e);
        }

        private void ShowError_Click(object sender, EventArgs e)
        {
            // Opens under the button, at its right edge in right-to-left layout and its left edge
            // otherwise.
            uxErrorMenu.Show(uxShowError, RightToLeft == RightToLeft.Yes ? uxShowError.Width : 0, uxShowError.Height);
        }

        private void Container_CustomizeTokens(object sender, RequestEventArgs<TokenCollection> e)
        {
            OnCustomizeTokens(sender, e);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.uxContainer = new ControlWithTokensMenu();
            this.uxShowError = new FlatButton();
            this.uxErrorMenu = new ThemedContextMenuStrip(this.components);
            this.uxErrorItem = new ToolStripMenuItem();
            this.uxErrorMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxContainer
            // 
            this.uxContainer.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.uxContainer.AutoSizeHeight = true;
            this.uxContainer.BackColor = Color.Transparent;
            this.uxContainer.Location = new Point(0, 0);
            this.uxContainer.Name = "uxContainer";
            this.uxContainer.RightToLeftLayout = false;
            this.uxContainer.ShowTokenDialogItem = true;
            this.uxContainer.Size = new Size(218, 20);
            this.uxContainer.TabIndex = 0;
            // 
            // uxShowError
            // 
            this.uxShowError.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.uxShowError.BorderColor = Color.Black;
            this.uxShowError.DisabledAlpha = 200;
            this.uxShowError.DisabledImage = null;
            this.uxShowError.DisabledStyle = FlatButton.DisabledDrawStyle.Alpha;
            this.uxShowError.DrawBorder = true;
            this.uxShowError.HotColor = SystemColors.ControlDark;
            this.uxShowError.Image = null;
            this.uxShowError.Location = new Point(224, 1);
            this.uxShowError.Name = "uxShowError";
            this.uxShowError.PressedColor = SystemColors.ControlDarkDark;
            this.uxShowError.Size = new Size(18, 18);
            this.uxShowError.StretchImage = false;
            this.uxShowError.TabIndex = 1;
            this.uxShowError.Click += new EventHandler(this.ShowError_Click);
            // 
            // uxErrorMenu
            // 
            this.uxErrorMenu.Items.AddRange(new ToolStripItem[] {
            this.uxErrorItem});
            this.uxErrorMenu.Name = "uxErrorMenu";
            this.uxErrorMenu.ShowImageMargin = false;
            this.uxErrorMenu.Size = new Size(83, 26);
            // 
            // uxErrorItem
            // 
            this.uxErrorItem.Name = "uxErrorItem";
            this.uxErrorItem.Size = new Size(82, 22);
            this.uxErrorItem.Text = "[Error]";
            // 
            // EditFieldValueControl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.uxContainer);
            this.Controls.Add(this.uxShowError);
            this.Name = "EditFieldValueControl";
            this.Size = new Size(242, 21);
            this.uxErrorMenu.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
