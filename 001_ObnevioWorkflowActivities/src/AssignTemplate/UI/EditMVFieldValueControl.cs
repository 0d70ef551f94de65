using System;
using System.ComponentModel;
using System.Windows.Forms;
using Obnevio.UI;
using static Obnevio.UI.MultivaluedControl;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.AssignTemplate.UI
{
    /// <summary>
    /// Implements the multivalued value control to simulate an entry editor in which the user can input multiple values to the associated property.
    /// </summary>
    public class EditMVFieldValueControl : MultivaluedControl
    {
        private FieldDefinition field;
        private bool showFieldsToken;
        private IActivityProxyEx activity;
        private object tokenFilterState;
        private Func<Token, object, bool> tokenFilter;
        private System.ComponentModel.IContainer components;


        /// <summary>
        /// Instantiates a new instance of the <see cref="AssignTemplate.UI.EditMVFieldValueControl"/> class.
        /// </summary>
        public EditMVFieldValueControl()
        {
            InitializeComponent();
            WrapEnterKeyNavigation = true;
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
        public event HandledEventHandler ShowTokenDialog;

        #endregion

        #region public properties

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
                if (field == value) return;

                field = value;

                // Each item's value control is cast to EditFieldValueControl, which holds for
                // items built by CreateValueControl.
                foreach (MultivaluedItem item in Controls)
                {
                    var control = (EditFieldValueControl)item.ValueControl;
                    control.ReadOnly = ReadOnly;
                    // Each item gets a new input control; values typed into the old one are not
                    // carried over.
                    control.Field = field;
                }
            }
        }

        /// <summary>
        /// Gets or sets a method for filtering which tokens should be available in a token list menu.
        /// </summary>
        [
        Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        ]
        public Func<Token, object, bool> TokenFilter
        {
            get { return tokenFilter; }
            set
            {
                tokenFilter = value;
                foreach (MultivaluedItem item in Controls)
                {
                    var control = (EditFieldValueControl)item.ValueControl;
                    control.TokenFilter = tokenFilter;
                }
            }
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
            get { return tokenFilterState; }
            set
            {
                tokenFilterState = value;
                foreach (MultivaluedItem item in Controls)
                {
                    var control = (EditFieldValueControl)item.ValueControl;
                    control.TokenFilterUserState = tokenFilterState;
                }
            }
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
                    foreach (MultivaluedItem item in Controls)
                    {
                        // Existing items follow the new activity; new items copy it in
                        // CreateValueControl.
                        var control = (EditFieldValueControl)item.ValueControl;
                        control.Activity = activity;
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
            get { return showFieldsToken; }
            set
            {
                if (showFieldsToken != value)
                {
                    showFieldsToken = value;

                    foreach (MultivaluedItem item in Controls)
                    {
                        var control = (EditFieldValueControl)item.ValueControl;
                        // Pushed to every existing item; new items copy it when created.
                        control.ShowFieldsToken = showFieldsToken;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Deletes the array item from the array value editor and updates the Value property.
        /// </summary>
        /// <param name="item">The array item to be deleted.</param>
        public override void Delete(MultivaluedItem item)
        {
            var control = (EditFieldValueControl)item.ValueControl;
            
            // Unsubscribed so the removed control no longer forwards token events through this
            // one.
            control.CustomizeTokens -= ValueControl_CustomizeTokens;
            control.ValidateToken -= ValueControl_ValidateToken;
            control.ShowTokenDialog -= ValueControl_ShowTokenDialog;

            //Clear the bindings for that value control
            control.Field = null;
            // Setting Field to null disposes the item's input control and unhooks its events.
            control.TokenFilter = null;
            control.TokenFilterUserState = null;

            // Base removal runs only after the control's bindings are cleared.
            base.Delete(item);
        }

        #region public methods

        /// <summary>
        /// Gets the index of the specific value control.
        /// </summary>
        /// <param name="control">the specific value control.</param>
        /// <returns>the zero-based index of the value control, and -1 if not found.</returns>
        public int IndexOf(EditFieldValueControl control)
        {
            // The index is the position among Controls; every child must be a MultivaluedItem or
            // the cast throws.
            for (int i = 0; i < Controls.Count; i++)
            {
                if (((MultivaluedItem)Controls[i]).ValueControl == control)
                {
                    return i;
                }
            }

            return -1;
        }

        #endregion

        #region internal methods

        internal void RefreshTokens()
        {
            foreach (MultivaluedItem item in Controls)
            {
                var control = (EditFieldValueControl)item.ValueControl;
                control.RefreshTokens();
            }
        }

        #endregion

        #region protected methods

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
        /// Raises the ValidateToken event.
        /// </summary>
        /// <param name="e">Specifies the validate token arguments.</param>
        protected virtual void OnValidateToken(TokenTextBoxBase.ValidateTokenEventArgs e)
        {
            if (ValidateToken != null)
            {
                ValidateToken(this, e);
            }
        }

        /// <summary>
        /// Instantiates a <see cref="EditFieldValueControl"/> control.
        /// </summary>
        /// <returns>A <see cref="EditFieldValueControl"/> control.</returns>
        protected override Control CreateValueControl()
        {
            var valueControl = new EditFieldValueControl();
            // A new item copies the current field, token settings, activity and fields-token flag,
            // and its token events are routed to this control.
            valueControl.Field = Field;
            valueControl.CustomizeTokens += ValueControl_CustomizeTokens;
            valueControl.ValidateToken += ValueControl_ValidateToken;
            valueControl.ShowTokenDialog += ValueControl_ShowTokenDialog;
            valueControl.TokenFilter = tokenFilter;
            valueControl.TokenFilterUserState = TokenFilterUserState;
            valueControl.Activity = Activity;
            valueControl.ShowFieldsToken = ShowFieldsToken;
            
            return valueControl;
        }

        /// <summary>
        /// Determines whether the current value of the control is the default value.
        /// </summary>
        /// <param name="item">A <see cref="MultivaluedItem"/> for value control.</param>
        /// <returns>True if current value is the default value; otherwise false.</returns>
        protected override bool IsItemValueDefault(MultivaluedItem item)
        {
            return base.IsItemValueDefault(item);
        }

        /// <summary>
        /// Creates a new single value control with initial value and updates layout.
        /// </summary>
        /// <param name="value">The initial value of the new control.</param>
        /// <returns>A new <see cref="MultivaluedItem"/>.</returns>
        protected override MultivaluedItem CreateNewItem(string value)
        {
            var result = base.CreateNewItem(value);
            var item = (EditFieldValueControl)result.ValueControl;

            // A new empty item on a masked field starts out showing the mask.
            if (!string.IsNullOrEmpty(item.Field.DefaultMask) && string.IsNullOrEmpty(value))
            {
                item.Value = item.Field.DefaultMask;
                // Layout is recalculated after the item's value is replaced.
                UpdateLayout();
            }
            return result;
        }

        #endregion

        private void ValueControl_CustomizeTokens(object sender, RequestEventArgs<TokenCollection> e)
        {
            OnCustomizeTokens(sender, e);
        }

        private void ValueControl_ShowTokenDialog(object sender, HandledEventArgs e)
        {
            // Forwards the item's own sender, not this control.
            if (ShowTokenDialog != null)
            {
                ShowTokenDialog(sender, e);
            }
        }

        private void ValueControl_ValidateToken(object sender, TokenTextBoxBase.ValidateTokenEventArgs e)
        {
            // Unlike CustomizeTokens and ShowTokenDialog, OnValidateToken raises the event with
            // this control as sender.
            OnValidateToken(e);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }
    }
}
