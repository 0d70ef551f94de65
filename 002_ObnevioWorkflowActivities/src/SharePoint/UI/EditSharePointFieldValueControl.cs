using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Web;
using Obnevio.Workflow;
using Obnevio.Workflow.UI;
using Obnevio.ComponentModel;

using Obnevio.UI;
using static Obnevio.UI.MultivaluedControl;
using Token = Obnevio.Workflow.ComponentModel.Token;
using TokenCollection = Obnevio.Workflow.ComponentModel.TokenCollection;

namespace Obnevio.Workflow.Activities.SharePoint.UI
{
    /// <summary>
    /// Simple user control that edits the value of a SharePoint field.
    /// </summary>
    /// <remarks>
    /// Main methods:
    /// - SetField: Method that sets the field for this usercontrol. This will cause a new input control based on the field type to be created and
    ///             added to the user control. Also, the tokens will be filtered based on the fieldtype.
    /// - Validate: Validate the field and put a red X if the token is invalid.
    /// - RefreshTokens: Refresh token list based on token filter.
    /// 
    /// Main properties:
    ///
    /// Field [Hidden]:					Return the SharePointFieldProxyData column of the current user control.
    /// Value:                          Get/Set the value currently show in the user control.							
    /// IsValid [Hidden]:				True is the input is valid.
    /// Activity [Hidden]               Propagated controls for FieldControlWithToken user control.
    /// </remarks>   
    public class EditSharePointFieldValueControl : RtlUserControl, IValueControl, IReadOnly
    {
        private SharePointFieldProxyData field = null;

        private Obnevio.Workflow.ComponentModel.IActivityProxyEx activity = null;

        private ISharePointFieldValidator validator;
        #region Properties

        private bool isValid;
        /// <summary>
        /// True is the value of the current field is valid. False otherwise.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public bool IsValid
        {
            get { return isValid; }
            set
            {
                // The bounds are recomputed only on a real change. Setting the same value twice
                // would otherwise shrink the container a second time.
                if (isValid != value)
                {
                    isValid = value;
                    // When the value becomes invalid, the container shrinks by the error button's
                    // width plus the button's left margin and the container's right margin, which
                    // leaves room for the icon. For example, a 16-pixel button with margins of 3
                    // and 3 takes 22 pixels off the container's width.
                    int shift = isValid ? 0 : uxShowError.Width + uxShowError.Margin.Left + uxContainer.Margin.Right;
                    // In left-to-right layout the container stays at x = 0 and the icon sits to
                    // its right. In right-to-left layout the container moves right by the same
                    // shift, so the icon takes the left edge.
                    int x = RightToLeft == RightToLeft.No ? 0 : shift;
                    uxContainer.Bounds = new Rectangle(x, uxContainer.Top, Width - shift, uxContainer.Height);
                    uxShowError.Visible = !isValid;
                }
            }
        }

        // MultivaluedItem's Parent property
        private MultivaluedItem parent = null;
        MultivaluedItem IValueControl.Parent
        {
            get { return parent; }
            set { parent = value; }
        }

        /// <summary>
        /// This filter will be applied to tokens returned from <see cref="Activity"/>'s GetNewTokens method in order to filter the tokens in the token dropdown list.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public Func<Token, object, bool> TokenFilter
        {
            get
            {
                return uxContainer.TokenFilter;
            }
            set
            {
                uxContainer.TokenFilter = value;
            }

        }

        /// <summary>
        /// Additional user-defined data that is applied to the token filter when filtering tokens.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public object TokenFilterUserState
        {
            get
            {
                return uxContainer.TokenFilterUserState;
            }
            set
            {
                uxContainer.TokenFilterUserState = value;
            }
        }

        /// <summary>
        /// Gets or sets the value as a string in the child input control, if the input control is also a <see cref="IValueControl"/>. Otherwise, returns null.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public string Value
        {
            get
            {
                // Returns null when no field is set or when the child does not expose a string
                // value. The validator then receives that null value.
                if (uxContainer.InputControl is IValueControl)
                {
                    return (uxContainer.InputControl as IValueControl).Value;
                }
                return null;
            }
            set
            {
                if (uxContainer.InputControl is IValueControl)
                {
                    (uxContainer.InputControl as IValueControl).Value = value;
                    // Validation runs only when the child is an IValueControl. With any other
                    // child, or with no child, setting the value does nothing at all.
                    Validate();
                }
            }
        }

        /// <summary>
        /// Get the SharePointFieldProxyData for the current user control. Set this via <see cref="SetField"/> method.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public SharePointFieldProxyData Field
        {
            get { return field; }
        }

        /// <summary>
        /// Propagated Controls - ControlWithTokens
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public Obnevio.Workflow.ComponentModel.IActivityProxyEx Activity
        {
            get
            {
                return this.activity;
            }
            set
            {
                if (activity != value)
                {
                    activity = value;
                    // Setting the activity reloads the tokens without a filter. SetField's
                    // RefreshTokens applies the per-type filter, so a later activity change drops
                    // that filter until RefreshTokens is called again.
                    uxContainer.SetProxyTokens(activity);
                }
            }
        }

        /// <summary>
        /// Propagated Controls - ControlWithTokens
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public bool ShowFieldsToken
        {
            get
            {
                return uxContainer.ShowFieldsTokenItem;
            }
            set
            {
                uxContainer.ShowFieldsTokenItem = value;
            }
        }

        private bool readOnly;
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
                    uxContainer.ReadOnly = value;
                }
            }
        }

        #endregion

        #region Constructors
        /// <summary>
        /// Default constructor.
        /// </summary>
        public EditSharePointFieldValueControl()
        {
            InitializeComponent();
            uxShowError.Image = CommonWorkflowIcons.ValidationErrorMini;
            uxContainer.CustomizeTokens += new EventHandler<RequestEventArgs<TokenCollection>>(Container_CustomizeTokens);
            this.validator = new SharePointFieldValidator();
            // The isValid field starts as false, so setting true here counts as a change. It sizes
            // the container to the full width and hides the error icon.
            IsValid = true;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Validate the field and put a red X if the token is invalid.
        /// </summary>
        public void Validate()
        {
            string displayMessage;
            // The validator decides validity from the current Field and Value. Field may be null
            // when no field has been set.
            if (!validator.ValidateField(Field, Value, out displayMessage))
            {
                uxErrorItem.Text = displayMessage;
                IsValid = false;
            }
            else
            {
                uxErrorItem.Text = String.Empty;
                IsValid = true;
            }
        }

        /// <summary>
        /// Sets the field for this usercontrol. This will cause a new input control based on the field type to be created and
        /// added to the user control. Also, the tokens will be filtered based on the fieldtype.
        /// </summary>
        /// <param name="field"></param>
        public void SetField(SharePointFieldProxyData field)
        {
            // Passing the same field again does nothing, so the input control and its handlers are
            // not rebuilt. Passing null removes the current control and leaves the container
            // empty.
            bool doRefresh = this.field != field;
            if (doRefresh)
            {
                if (uxContainer.InputControl != null)
                {
                    // remove event handlers
                    Control child = uxContainer.InputControl;
                    // Handlers are detached before the control is disposed, so a disposed child
                    // can no longer raise events into this control.
                    if (child is IValueControl)
                    {
                        (child as IValueControl).ValueCommitted -= new EventHandler<ChangedEventArgs<string>>(EditFieldValueControl_ValueCommitted);
                        (child as IValueControl).ValueModified -= new EventHandler(EditFieldValueControl_ValueModified);
                        (child as IValueControl).KeyPressed -= new KeyEventHandler(EditFieldValueControl_KeyPressed);
                    }

                    // remove input control
                    uxContainer.InputControl = null;

                    // dispose
                    SharePointFieldValueControlFactory.DisposeFieldControl(child, ResolveTokens, ValidateToken);
                }

                this.field = field;
                if (this.field != null)
                {
                    // get input control and add to container
                    Control control = SharePointFieldValueControlFactory.CreateFieldControl(this.field, ResolveTokens, ValidateToken);
                    // The control goes into the container before the tokens are refreshed, so the
                    // type-based filter applies to the new input.
                    uxContainer.InputControl = control;
                    uxContainer.ShowTokenButton = true;

                    // refresh tokens
                    this.RefreshTokens();

                    // add event listeners
                    if (control is IValueControl)
                    {
                        (control as IValueControl).ValueCommitted += new EventHandler<ChangedEventArgs<string>>(EditFieldValueControl_ValueCommitted);
                        (control as IValueControl).ValueModified += new EventHandler(EditFieldValueControl_ValueModified);
                        (control as IValueControl).KeyPressed += new KeyEventHandler(EditFieldValueControl_KeyPressed);
                    }
                }
            }            
        }

        /// <summary>
        /// Refreshes the token list based on the tokens returned by <see cref="Activity"/>'s GetNewTokens
        /// filtered based on current field type.
        /// </summary>
        internal void RefreshTokens()
        {
            // With no field there is no column type, so the caller's TokenFilter and
            // TokenFilterUserState are used. Unrecognised column types in the default branch are
            // handled the same way.
            if (field == null)
            {
                uxContainer.SetProxyTokens(activity, TokenFilter, TokenFilterUserState);
                return;
            }

            // Each column type limits the token list to meta types that can supply a fitting
            // value. Boolean and Integer, for example, admit numeric tokens, and User columns
            // admit string, Guid and Entry tokens.
            switch (field.FieldType)
            {
                case SharePointColumnType.Boolean:
                    uxContainer.SetProxyTokens(activity, TokenMetaTypes.AllTokens, TokenMetaTypes.Length2 | TokenMetaTypes.String | TokenMetaTypes.Number | TokenMetaTypes.System);
                    break;
                case SharePointColumnType.Currency:
                case SharePointColumnType.Number:
                    // Unlike the other cases, this call passes a single meta-type set rather than
                    // AllTokens followed by an allowed set.
                    uxContainer.SetProxyTokens(activity, TokenMetaTypes.String | TokenMetaTypes.Number | TokenMetaTypes.System);
                    break;
                case SharePointColumnType.DateTime:
                    uxContainer.SetProxyTokens(activity, TokenMetaTypes.AllTokens, TokenMetaTypes.Date);
                    break;
                case SharePointColumnType.Integer:
                    uxContainer.SetProxyTokens(activity, TokenMetaTypes.AllTokens, TokenMetaTypes.IcmIdentifier | TokenMetaTypes.Number | TokenMetaTypes.Long);
                    break;
                case SharePointColumnType.User:
                case SharePointColumnType.UserMulti:
                    uxContainer.SetProxyTokens(activity, TokenMetaTypes.AllTokens, TokenMetaTypes.String | TokenMetaTypes.Guid | TokenMetaTypes.Entry);
                    break;
                default:
                    uxContainer.SetProxyTokens(activity, TokenFilter, TokenFilterUserState);
                    break;
            }
        }

        protected virtual void OnValueCommitted(ChangedEventArgs<string> e)
        {
            if (ValueCommitted != null)
            {
                ValueCommitted(this, e);
            }
        }

        protected virtual void OnValueModified()
        {
            if (ValueModified != null)
            {
                ValueModified(this, EventArgs.Empty);
            }
        }

        protected virtual void OnKeyPressed(KeyEventArgs e)
        {
            if (KeyPressed != null)
            {
                KeyPressed(this, e);
            }
        }

        #endregion
        #region Events

        public event EventHandler<RequestEventArgs<TokenCollection>> CustomizeTokens;

        protected virtual void OnCustomizeTokens(object sender, RequestEventArgs<TokenCollection> e)
        {
            if (CustomizeTokens != null)
            {
                CustomizeTokens(sender, e);
            }
        }

        public event EventHandler<Obnevio.UI.TokenTextBoxBase.ValidateTokenEventArgs> ValidateToken;

        public event HandledEventHandler ShowTokenDialog
        {
            add { uxContainer.ShowTokenDialogEvent += value; }
            remove { uxContainer.ShowTokenDialogEvent -= value; }
        }

        #region IValueControl Events

        public event EventHandler<ChangedEventArgs<string>> ValueCommitted;
        public event EventHandler ValueModified;
        public event KeyEventHandler KeyPressed;

        #endregion IValueControl Events

        #endregion

        #region Event Handlers

        /// <summary>
        /// Resolve tokens based on the content of the ControlWithToken.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ResolveTokens(object sender, Obnevio.UI.TokenTextBox.ResolveTokensEventArgs e)
        {
            // The input control resolves tokens against every token the container holds, not only
            // the filtered list shown in the drop-down.
            e.Tokens = uxContainer.AllTokens;
        }

        /// <summary>
        /// If value is changed, call the OnValueModified. 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EditFieldValueControl_ValueModified(object sender, EventArgs e)
        {
            OnValueModified();
        }

        /// <summary>
        /// If value is committed, call the OnValueCommitted.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EditFieldValueControl_ValueCommitted(object sender, ChangedEventArgs<string> e)
        {
            // Subscribers are notified before revalidation, so IsValid and the error text still
            // hold the state from before the commit while the handlers run.
            OnValueCommitted(e);
            Validate();
        }

        /// <summary>
        /// If key is pressed, call the OnKeyPressed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EditFieldValueControl_KeyPressed(object sender, KeyEventArgs e)
        {
            OnKeyPressed(e);
        }

        /// <summary>
        /// When the showerror button is clicked, shows the error message box.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShowError_Click(object sender, EventArgs e)
        {
            // The error menu opens under the icon, aligned to its left edge in left-to-right
            // layout and to its right edge in right-to-left layout.
            uxErrorMenu.Show(uxShowError, RightToLeft == RightToLeft.No ? 0 : uxShowError.Width, uxShowError.Height);
        }

        private void Container_CustomizeTokens(object sender, RequestEventArgs<TokenCollection> e)
        {
            OnCustomizeTokens(sender, e);
        }

        /// <summary>
        /// Dispose all the child controls.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                // Detaching here drops the container's reference to this control's handler. The
                // child input control and its handlers are not released here.
                uxContainer.CustomizeTokens -= new EventHandler<RequestEventArgs<TokenCollection>>(Container_CustomizeTokens);
                field = null;
                activity = null;

                this.parent = null;
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Component Designer generated code

        private System.ComponentModel.IContainer components = null;
        private Obnevio.Workflow.UI.ControlWithTokensMenu uxContainer;
        private Obnevio.UI.FlatButton uxShowError;
        private System.Windows.Forms.ContextMenuStrip uxErrorMenu;
        private System.Windows.Forms.ToolStripMenuItem uxErrorItem;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditSharePointFieldValueControl));
            this.uxContainer = new Obnevio.Workflow.UI.ControlWithTokensMenu();
            this.uxShowError = new Obnevio.UI.FlatButton();
            this.uxErrorMenu = new Obnevio.UI.ThemedContextMenuStrip(this.components);
            this.uxErrorItem = new System.Windows.Forms.ToolStripMenuItem();
            this.uxErrorMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxContainer
            // 
            resources.ApplyResources(this.uxContainer, "uxContainer");
            this.uxContainer.AutoSizeHeight = true;
            this.uxContainer.BackColor = System.Drawing.Color.Transparent;
            this.uxContainer.Name = "uxContainer";
            this.uxContainer.RightToLeftLayout = false;
            this.uxContainer.ShowTokenDialogItem = true;
            // 
            // uxShowError
            // 
            resources.ApplyResources(this.uxShowError, "uxShowError");
            this.uxShowError.BorderColor = System.Drawing.Color.Black;
            this.uxShowError.DisabledAlpha = ((byte)(200));
            this.uxShowError.DisabledImage = null;
            this.uxShowError.DisabledStyle = Obnevio.UI.FlatButton.DisabledDrawStyle.Alpha;
            this.uxShowError.DrawBorder = true;
            this.uxShowError.HotColor = System.Drawing.SystemColors.ControlDark;
            this.uxShowError.Image = null;
            this.uxShowError.Name = "uxShowError";
            this.uxShowError.PressedColor = System.Drawing.SystemColors.ControlDarkDark;
            this.uxShowError.RightToLeftLayout = false;
            this.uxShowError.StretchImage = false;
            this.uxShowError.Click += new System.EventHandler(this.ShowError_Click);
            // 
            // uxErrorMenu
            // 
            this.uxErrorMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.uxErrorItem});
            this.uxErrorMenu.Name = "uxErrorMenu";
            this.uxErrorMenu.ShowImageMargin = false;
            resources.ApplyResources(this.uxErrorMenu, "uxErrorMenu");
            // 
            // uxErrorItem
            // 
            this.uxErrorItem.Name = "uxErrorItem";
            resources.ApplyResources(this.uxErrorItem, "uxErrorItem");
            // 
            // EditSharePointFieldValueControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxContainer);
            this.Controls.Add(this.uxShowError);
            this.Name = "EditSharePointFieldValueControl";
            this.uxErrorMenu.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
