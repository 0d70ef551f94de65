/*
 * Hosts one editor for a single exchange item field value inside a token-menu container, with an
 * error button beside it. SetField tears down the previous inner control and asks
 * ExchangeItemFieldValueControlFactory for a new one that matches the field type. It then wires
 * that control's commit, modify and key events so this control raises them again to its own
 * subscribers. Value reads and writes pass through to the inner control, and both a Value write
 * and each commit run Validate. Validate sets IsValid, which shrinks or widens the container to
 * make room for the error icon. The activity proxy and the field type together decide, through
 * RefreshTokens, which tokens the container offers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Obnevio.RepositoryAccess;
using Obnevio.UI;
using Obnevio.ComponentModel;
using Obnevio.Workflow.UI;
using Obnevio.Workflow.UI.FieldControls;
using Obnevio.Workflow.UI.WorkflowControls;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.Activities.Exchange.UI;
using IValueControl = Obnevio.UI.MultivaluedControl.IValueControl;

namespace Obnevio.Workflow.Activities.Exchange.UI
{
    public class EditExchangeItemFieldValueControl : RtlUserControl, IValueControl, IReadOnly
    {
        #region Constructor
        public EditExchangeItemFieldValueControl()
        {
            InitializeComponent();
            uxShowError.Image = CommonWorkflowIcons.ValidationErrorMini;
            // Subscribed for the control's lifetime and removed again in Dispose, so container
            // token requests reach this control's CustomizeTokens subscribers.
            uxContainer.CustomizeTokens += new EventHandler<RequestEventArgs<TokenCollection>>(Container_CustomizeTokens);
            // The validator must exist before EditMode can be set, because the EditMode setter
            // forwards to it.
            this.validator = new ExchangeFieldValidator();
            // isValid starts as false, so this assignment takes the setter's change branch: the
            // container is laid out at full width and the error icon is hidden.
            this.IsValid = true;
        }
        #endregion

        #region Fields
        private ExchangeItemFieldData field;
        /// <summary>
        /// SetField copies the value held here into field.Context at that moment; assigning a
        /// different Activity later leaves an existing field's Context unchanged.
        /// </summary>
        private IActivityProxyEx activity;

        //for activity validation errors display
        private IExchangeFieldValidator validator;
        private bool isValid;

        /// <summary>
        /// Only stored for IValueControl.Parent; nothing else here reads it, and Dispose clears it.
        /// </summary>
        private MultivaluedItem parent;
        private bool readOnly;
        private bool editMode;
        #endregion

        #region Events
        public event EventHandler<RequestEventArgs<TokenCollection>> CustomizeTokens;
        public event EventHandler<Obnevio.UI.TokenTextBoxBase.ValidateTokenEventArgs> ValidateToken;
        /// <summary>
        /// Add and remove go straight to the container's ShowTokenDialogEvent, so the container
        /// holds the handlers, not this control.
        /// </summary>
        public event HandledEventHandler ShowTokenDialog
        {
            add
            {
                this.uxContainer.ShowTokenDialogEvent += value;
            }
            remove
            {
                this.uxContainer.ShowTokenDialogEvent -= value;
            }
        }

        public bool EditMode
        {
            get
            {
                return this.editMode;
            }
            set
            {
                this.editMode = value;
                // Mirrored into the validator so the error text can depend on edit mode; Validate
                // is not run here, so the shown error stays until the next Validate.
                this.validator.EditMode = value;
            }
        }

        #region IValueControl
        MultivaluedItem IValueControl.Parent { get { return this.parent; } set { this.parent = value; } }
        public event EventHandler<ChangedEventArgs<string>> ValueCommitted;
        public event EventHandler ValueModified;
        public event KeyEventHandler KeyPressed;
        #endregion
        #endregion

        #region Properties
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Func<Token, object, bool> TokenFilter
        {
            get
            {
                // Kept on the container; RefreshTokens passes it back only for field types without
                // a fixed token type, or when there is no field.
                return this.uxContainer.TokenFilter;
            }
            set
            {
                this.uxContainer.TokenFilter = value;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object TokenFilterUserState
        {
            get
            {
                return this.uxContainer.TokenFilterUserState;
            }
            set
            {
                this.uxContainer.TokenFilterUserState = value;
            }
        }

        #region IValueControl
        /// <summary>
        /// Gets or sets the value of the content of this control.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public string Value
        {
            get
            {
                // get the text in the inner textboxbase control
                if (this.uxContainer.InputControl is IValueControl)
                {
                    return ((IValueControl)this.uxContainer.InputControl).Value;
                }
                else
                {
                    return null;
                }
            }

            set
            {
                // A write is silently dropped when there is no IValueControl inner control;
                // validation runs only after a value was actually written.
                if (this.uxContainer.InputControl is IValueControl)
                {
                    ((IValueControl)this.uxContainer.InputControl).Value = value;
                    this.Validate();
                }
            }
        }
        #endregion

        /// <summary>
        /// Gets the underlying field.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ExchangeItemFieldData Field
        {
            get
            {
                return this.field;
            }
        }

        /// <summary>
        /// Gets or sets the underlying activity proxy.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IActivityProxyEx Activity
        {
            get
            {
                return this.activity;
            }

            set
            {
                // Assigning the same proxy again does nothing. A new one is pushed to the
                // container without a token filter, and also to an inner control that keeps its
                // own token menus.
                if (this.activity != value)
                {
                    this.activity = value;
                    this.uxContainer.SetProxyTokens(this.activity);
                    if (this.uxContainer.InputControl != null && this.uxContainer.InputControl is IHaveTokenMenus)
                        (this.uxContainer.InputControl as IHaveTokenMenus).SetProxyTokens(this.activity);
                }
            }
        }

        /// <summary>
        /// Gets or sets whether this control shows the "Insert Fields" token provider item.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public bool ShowFieldsToken
        {
            get
            {
                return this.uxContainer.ShowFieldsTokenItem;
            }

            set
            {
                this.uxContainer.ShowFieldsTokenItem = value;
            }
        }

        /// <summary>
        /// Gets whether this control is in a valid state.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public bool IsValid
        {
            get
            {
                return this.isValid;
            }

            set
            {
                if (this.isValid != value)
                {
                    this.isValid = value;
                    // make room for the error indicator, making sure to include right margins so there's 2px separator from UxContent
                    int extraWidth = this.isValid ? 0 : this.uxShowError.Width + this.uxShowError.Margin.Left + this.uxContainer.Margin.Right;
                    // make sure the container is the right size for the error icon (aligned in proper direction)
                    int xLocation = this.RightToLeft == RightToLeft.No ? 0 : extraWidth;
                    this.uxContainer.Bounds = new Rectangle(xLocation, this.uxContainer.Top, this.Width - extraWidth, this.uxContainer.Height);
                    // toggle the error icon
                    this.uxShowError.Visible = !this.isValid;
                }
            }
        }

        /// <summary>
        /// Indicates whether the control is read only.
        /// </summary>
        /// <remarks>When set to true, the text box is read only and the token insert button is disabled.</remarks>
        public bool ReadOnly
        {
            get
            {
                return this.readOnly;
            }

            set
            {
                // Only the container is told; it carries the read-only state on to its own parts.
                if (this.readOnly != value)
                {
                    this.readOnly = value;
                    this.uxContainer.ReadOnly = value;
                }
            }
        }
        #endregion

        #region Functions
        /// <summary>
        /// Validates the current field value, updating the error UI if there are issues.
        /// </summary>
        public void Validate()
        {
            string error;
            // Field and Value may both be null here, before SetField or with an inner control that
            // is not IValueControl; the validator receives them as they are.
            if (!this.validator.ValidateField(this.Field, this.Value, out error))
            {
                // The message goes into the single error menu item, which ShowError_Click shows on
                // demand.
                this.uxErrorItem.Text = error;
                this.IsValid = false;
            }
            else
            {
                this.uxErrorItem.Text = string.Empty;
                this.IsValid = true;
            }
        }

        /// <summary>
        /// Raises the System.Windows.Forms.Control.GotFocus event.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            // Focus is passed straight on to the inner editor so that typing reaches it.
            if (this.uxContainer.InputControl != null)
                this.uxContainer.InputControl.Focus();
        }

        /// <summary>
        /// Sets the field this control represents.
        /// </summary>
        /// <param name="field"></param>
        public void SetField(ExchangeItemFieldData field)
        {
            // Reference comparison: passing the same field instance again keeps the existing inner
            // control, even if that field's properties have changed since.
            bool f_change = (this.field != field);

            if (f_change)
            {
                // Teardown order: unhook this control's handlers, detach the control from the
                // container, then let the factory remove the token handlers and dispose it.
                if (this.uxContainer.InputControl != null)
                {
                    Control control = this.uxContainer.InputControl;
                    if (control is IValueControl)
                    {
                        ((IValueControl)control).ValueCommitted -= new EventHandler<ChangedEventArgs<string>>(EditFieldValueControl_ValueCommitted);
                        ((IValueControl)control).ValueModified -= new EventHandler(EditFieldValueControl_ValueModified);
                        ((IValueControl)control).KeyPressed -= new KeyEventHandler(EditFieldValueControl_KeyPressed);
                    }
                    this.uxContainer.InputControl = null;
                    ExchangeItemFieldValueControlFactory.DisposeFieldControl(control, this.ResolveTokens, this.ValidateToken);
                }
                this.field = field;
                if (this.field != null)
                {
                    // The field gets its context before the factory builds the control, since the
                    // factory may call field.GetChoices.
                    this.field.Context = this.Activity;
                    // this.ValidateToken here is the event's current delegate list, so handlers
                    // added to ValidateToken after this call do not reach the inner control.
                    Control control = ExchangeItemFieldValueControlFactory.CreateFieldControl(this.field, this.ResolveTokens, this.ValidateToken);
                    this.uxContainer.InputControl = control;
                    // The container's token button is hidden for StaticChoice and
                    // MultipleServerAttachments, and for inner controls that show their own token
                    // menus.
                    this.uxContainer.ShowTokenButton = this.field.FieldType != ExchangeItemFieldType.StaticChoice && !(control is IHaveTokenMenus) && this.field.FieldType != ExchangeItemFieldType.MultipleServerAttachments;
                    if (this.field.FieldType == ExchangeItemFieldType.MultipleFile)
                    {
                        this.uxContainer.UseAsTokenSelector = true;
                    }
                    else
                    {
                        this.uxContainer.UseAsTokenSelector = false;
                    }
                    // Runs after InputControl is assigned so the container's token set matches the
                    // new field type.
                    this.RefreshTokens();
                    if (control is IValueControl)
                    {
                        ((IValueControl)control).ValueCommitted += new EventHandler<ChangedEventArgs<string>>(EditFieldValueControl_ValueCommitted);
                        ((IValueControl)control).ValueModified += new EventHandler(EditFieldValueControl_ValueModified);
                        ((IValueControl)control).KeyPressed += new KeyEventHandler(EditFieldValueControl_KeyPressed);
                    }
                    if (control is IHaveTokenMenus)
                        (control as IHaveTokenMenus).SetProxyTokens(this.activity);
                }
            }
        }
        
        /// <summary>
        /// Updates the tokens based on the underlying field type.
        /// </summary>
        internal void RefreshTokens()
        {
            if (this.field != null)
            {
                // Number and Percent get number tokens, Date and DateTime get all tokens plus
                // date-time ones, and MultipleFile gets all tokens plus TextAry. Every other type,
                // and the case with no field, uses TokenFilter with its user state.
                switch (this.field.FieldType)
                {
                    case ExchangeItemFieldType.Number:
                    case ExchangeItemFieldType.Percent:
                        this.uxContainer.SetProxyTokens(this.activity, TokenMetaTypes.Number);
                        break;
                    case ExchangeItemFieldType.DateTime:
                    case ExchangeItemFieldType.Date:
                        this.uxContainer.SetProxyTokens(this.activity, TokenMetaTypes.All, TokenMetaTypes.DateTime);
                        break;
                    case ExchangeItemFieldType.MultipleFile:
                        this.uxContainer.SetProxyTokens(this.activity, TokenMetaTypes.All, TokenMetaTypes.TextAry);
                        break;
                    default:
                        this.uxContainer.SetProxyTokens(this.activity, this.TokenFilter, this.TokenFilterUserState);
                        break;
                }
            }
            else
            {
                this.uxContainer.SetProxyTokens(this.activity, this.TokenFilter, this.TokenFilterUserState);
            }
        }

        /// <summary>
        /// Each On... method raises its event only when it has subscribers, so raising with no
        /// listeners is a no-op.
        /// </summary>
        protected virtual void OnValueCommitted(ChangedEventArgs<string> e)
        {
            if (this.ValueCommitted != null)
            {
                this.ValueCommitted(this, e);
            }
        }

        protected virtual void OnValueModified()
        {
            if (this.ValueModified != null)
            {
                this.ValueModified(this, EventArgs.Empty);
            }
        }

        protected virtual void OnKeyPressed(KeyEventArgs e)
        {
            if (this.KeyPressed != null)
            {
                this.KeyPressed(this, e);
            }
        }

        protected virtual void OnCustomizeTokens(object sender, RequestEventArgs<TokenCollection> e)
        {
            if (this.CustomizeTokens != null)
            {
                // The original sender, the container, is passed on rather than this control.
                this.CustomizeTokens(sender, e);
            }
        }

        /// <summary>
        /// Clean up any resources being used.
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

                // Matches the subscription in the constructor; field, activity and parent are
                // dropped so this control keeps no reference to them.
                this.uxContainer.CustomizeTokens -= new EventHandler<RequestEventArgs<TokenCollection>>(Container_CustomizeTokens);
                this.field = null;
                this.activity = null;
                this.parent = null;
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Handle the field's ResolveTokens event by adding this control's available tokens.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "It is handled.")]
        private void ResolveTokens(object sender, Obnevio.UI.TokenTextBox.ResolveTokensEventArgs e)
        {
            // Inner editors are wired to this handler by the factory, so their token lookups
            // always see the container's full current token set, not a copy.
            e.Tokens = this.uxContainer.AllTokens;
        }

        /// <summary>
        /// Handle the inner field control's ValueModified event by bubbling it out to this
        /// control's subscribers.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EditFieldValueControl_ValueModified(object sender, EventArgs e)
        {
            this.OnValueModified();
        }

        /// <summary>
        /// Handle the inner field control's ValueCommitted event by updating and bubbling it
        /// out to this control's subscribers.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EditFieldValueControl_ValueCommitted(object sender, ChangedEventArgs<string> e)
        {
            // Subscribers are told of the commit before Validate runs, so during their handlers
            // IsValid still reflects the previous value.
            this.OnValueCommitted(e);
            this.Validate();
        }

        /// <summary>
        /// Handle the KeyPressed event of inner field control.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EditFieldValueControl_KeyPressed(object sender, KeyEventArgs e)
        {
            this.OnKeyPressed(e);
        }

        /// <summary>
        /// Handle the click of the error indicator by showing the error message.
        /// </summary>
        /// <remarks>Note this is different behavior than other controls that have an error indicator. This
        /// is because the error displayed is dynamic based on edit/cast mode.</remarks>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Designer-bound handler.")]
        private void ShowError_Click(object sender, EventArgs e)
        {
            // The menu opens just below the error button, at its left edge for left-to-right
            // layout and at its right edge (x equals the button width) for right-to-left.
            this.uxErrorMenu.Show(this.uxShowError, this.RightToLeft == RightToLeft.No ? 0 : this.uxShowError.Width, this.uxShowError.Height);
        }

        private void Container_CustomizeTokens(object sender, RequestEventArgs<TokenCollection> e)
        {
            this.OnCustomizeTokens(sender, e);
        }
        #endregion

        #region Component Designer generated code
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Holds the inner editor as InputControl and supplies the token menu, the token button and
        /// the token sets.
        /// </summary>
        private ControlWithTokensMenu uxContainer;
        private FlatButton uxShowError;
        private ContextMenuStrip uxErrorMenu;
        private ToolStripMenuItem uxErrorItem;

        /// <summary>
        /// Layout, sizes and text come from the resource file. The error menu is given the
        /// components container, which Dispose releases.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditExchangeItemFieldValueControl));
            this.uxContainer = new ControlWithTokensMenu();
            this.uxShowError = new FlatButton();
            this.uxErrorMenu = new ThemedContextMenuStrip(this.components);
            this.uxErrorItem = new ToolStripMenuItem();
            this.uxErrorMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxContainer
            // 
            resources.ApplyResources(this.uxContainer, "uxContainer");
            this.uxContainer.ArrangeByTabOrder = true;
            this.uxContainer.BackColor = Color.Transparent;
            this.uxContainer.IsValidationWarning = false;
            this.uxContainer.LoadChildrentActivityTokens = false;
            this.uxContainer.Name = "uxContainer";
            this.uxContainer.ResizeControlsToFitHorizontally = ((FlowPanel.AutoResize)((FlowPanel.AutoResize.Grow | FlowPanel.AutoResize.Shrink)));
            this.uxContainer.ShowTokenDialogItem = true;
            this.uxContainer.TokenMenuModifier = null;
            this.uxContainer.ValidationError = "";
            this.uxContainer.ValidationErrors = null;
            // 
            // uxShowError
            // 
            resources.ApplyResources(this.uxShowError, "uxShowError");
            this.uxShowError.DisabledAlpha = ((byte)(200));
            this.uxShowError.Name = "uxShowError";
            this.uxShowError.RightToLeftLayout = false;
            this.uxShowError.Click += new EventHandler(this.ShowError_Click);
            // 
            // uxErrorMenu
            // 
            this.uxErrorMenu.Items.AddRange(new ToolStripItem[] {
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
            // EditExchangeItemFieldValueControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.uxContainer);
            this.Controls.Add(this.uxShowError);
            this.Name = "EditExchangeItemFieldValueControl";
            this.uxErrorMenu.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
