using System;
using System.ComponentModel;
using System.Windows.Forms;
using Obnevio.Workflow.Activities.SharePoint;
using Obnevio.Workflow.ComponentModel;
using Obnevio.UI;
using Obnevio.Workflow.Objects.SharePoint;

namespace Obnevio.Workflow.Activities.SharePoint.UI
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "field", Justification = "Token filter is lowercase f")]
    public class EditMVSharePointFieldValueControl : MultivaluedControl
    {
        SharePointFieldProxyData field = null;
        Obnevio.Workflow.Objects.SharePoint.SharePointListField fieldDefinition = null;
        bool showFieldsToken = false;
        IActivityProxyEx activity = null;
        Object tokenFilterState = null;
        Func<Token, object, bool> tokenFilter = null;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Initializes a new instance of the EditMVSharePointFieldValueControl class.
        /// </summary>
        public EditMVSharePointFieldValueControl()
        {
            InitializeComponent();
            this.WrapEnterKeyNavigation = true;
        }

        /// <summary>
        /// When tokens are requested this event will be raised. Add a custom token to the e.Data in custom code to
        /// add custom tokens to the control.
        /// </summary>
        public event EventHandler<RequestEventArgs<TokenCollection>> CustomizeTokens;

        /// <summary>
        /// When a value is entered in the control the this event is raised to ensure the value entered validates. Set
        /// e.Cancel to true if the value does not validate.
        /// </summary>
        public event EventHandler<TokenTextBoxBase.ValidateTokenEventArgs> ValidateToken;

        /// <summary>
        /// If the control does not automatically show the token dialog this event is raised when the button on the control
        /// is clicked. To provide custom handling of token entry handle this event. Custom handling required by a Multivalued
        /// control is handled here so do not use this event when using control in a Multivalued control.
        /// </summary>
        public event System.ComponentModel.HandledEventHandler ShowTokenDialog;

        /// <summary>
        /// Set only through SetField. It is hidden from the designer, so it is never written into
        /// designer code.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public SharePointFieldProxyData Field
        {
            get
            {
                return field; 
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public SharePointListField FieldDefinition
        {
            get { return fieldDefinition; }
        }

        /// <summary>
        /// Gets or sets a callback Func&lt;Token, object, bool&gt; which returns true if Token matches
        /// the specified state (object).
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Func<Token, object, bool> TokenFilter
        {
            get { return tokenFilter; }
            set
            {
                this.tokenFilter = value;
            }
        }

        /// <summary>
        /// Gets or sets a state object associated with the control that the
        /// callback TokenFilter method is called back on.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object TokenFilterUserState
        {
            get { return tokenFilterState; }
            set
            {
                this.tokenFilterState = value;
            }
        }

        /// <summary>
        /// Gets or sets the activity associated with the control.
        /// </summary>
        /// <value>The activity associated with the control.</value>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IActivityProxyEx Activity
        {
            get { return activity; }
            set
            {
                // Rows are only touched when the value really changes, so setting the same
                // activity again costs nothing.
                if (activity != value)
                {
                    activity = value;
                    // The cast assumes every child is a MultivaluedItem whose value control was
                    // made by CreateValueControl. Any other child throws InvalidCastException.
                    foreach (MultivaluedItem item in Controls)
                    {
                        EditSharePointFieldValueControl control = (EditSharePointFieldValueControl)item.ValueControl;
                        control.Activity = activity;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the fields token should be available to token strings.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public bool ShowFieldsToken
        {
            get { return showFieldsToken; }
            set
            {
                // As with Activity, the flag is pushed to every existing row only on a real
                // change.
                if (showFieldsToken != value)
                {
                    showFieldsToken = value;
                    foreach (MultivaluedItem item in Controls)
                    {
                        EditSharePointFieldValueControl control = (EditSharePointFieldValueControl)item.ValueControl;
                        control.ShowFieldsToken = showFieldsToken;
                    }
                }
            }
        }

        /// <summary>
        /// Use this method to set the field definition the control encapsulates.
        /// </summary>
        /// <param name="field">The field the control's row encapsulates.</param>
        public void SetField(SharePointFieldProxyData field)
        {
            // A reference comparison, so passing the same object again leaves the rows untouched.
            // Null is allowed and is passed on to each row.
            if (this.field != field)
            {
                this.field = field;
                EditSharePointFieldValueControl control;
                foreach (MultivaluedItem item in this.Controls)
                {
                    control = (EditSharePointFieldValueControl)item.ValueControl;
                    // ReadOnly is reapplied to each row before the new field is set on it.
                    control.ReadOnly = this.ReadOnly;
                    control.SetField(field);
                }
            }

        }

        /// <summary>
        /// Deletes the item.
        /// </summary>
        /// <param name="item">The item to delete.</param>
        public override void Delete(MultivaluedItem item)
        {
            EditSharePointFieldValueControl valueControl
                = (EditSharePointFieldValueControl)item.ValueControl;
            // Detach the forwarding handlers before the base removes the row. Otherwise a removed
            // row could still raise token requests, checks or dialog requests through this
            // control.
            valueControl.CustomizeTokens -= ValueControl_CustomizeTokens;
            valueControl.ValidateToken -= ValueControl_ValidateToken;
            valueControl.ShowTokenDialog -= ValueControl_ShowTokenDialog;
            // Clearing the field and the filter drops the row's references to objects this control
            // shares with every other row.
            valueControl.SetField(null);
            valueControl.TokenFilter = null;
            valueControl.TokenFilterUserState = null;
            // The base call comes last, so the row is cleaned up while it is still in Controls.
            base.Delete(item);
        }

        /// <summary>
        /// Find the first instance of a control in the list.
        /// </summary>
        /// <param name="control"></param>
        /// <returns></returns>
        public int IndexOf(EditSharePointFieldValueControl control)
        {
            // The index counts children of Controls. The result is -1 when the control is not the
            // value control of any row.
            for (int i = 0; i < this.Controls.Count; i++)
            {
                if (((MultivaluedItem)this.Controls[i]).ValueControl == control)
                {
                    return i;
                }
            }
            // No row holds the given control.
            return -1;
        }

        /// <summary>
        /// Asks every row to rebuild its token list, for example after the host's token set has
        /// changed.
        /// </summary>
        internal void RefreshTokens()
        {
            EditSharePointFieldValueControl control;
            foreach (MultivaluedItem item in this.Controls)
            {
                control = (EditSharePointFieldValueControl)item.ValueControl;
                control.RefreshTokens();
            }
        }

        /// <summary>
        /// Raises the <see cref="E:CustomizeTokens"/> event.
        /// </summary>
        /// <param name="sender">The <see cref="System.Object"/> instance containing the event data.</param>
        /// <param name="e">The <see cref="Obnevio.RequestEventArgs&lt;Obnevio.Workflow.ComponentModel.TokenCollection&gt;"/> instance containing the event data.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification="Complexity is necessary.")]
        protected virtual void OnCustomizeTokens(
            object sender,
            Obnevio.RequestEventArgs<Obnevio.Workflow.ComponentModel.TokenCollection> e)
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot cause a NullReferenceException.
            EventHandler<RequestEventArgs<TokenCollection>> handler = this.CustomizeTokens;
            if (handler != null)
                handler(sender, e);
        }

        /// <summary>
        /// Raises the <see cref="E:ValidateToken"/> event.
        /// </summary>
        /// <param name="e">The <see cref="TokenTextBoxBase.ValidateTokenEventArgs"/> instance containing the event data.</param>
        protected virtual void OnValidateToken(Obnevio.UI.TokenTextBoxBase.ValidateTokenEventArgs e)
        {
            EventHandler<TokenTextBoxBase.ValidateTokenEventArgs> handler = this.ValidateToken;
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// Create a new control for the MultivaluedItem
        /// </summary>
        /// <returns>An EditSharePointFieldValueControl</returns>
        protected override System.Windows.Forms.Control CreateValueControl()
        {
            // Each new row takes the current settings of this control. Later changes reach
            // existing rows only through the Activity, ShowFieldsToken and SetField setters.
            EditSharePointFieldValueControl control = new EditSharePointFieldValueControl();
            control.Activity = this.Activity;
            control.SetField(this.Field);
            // These subscriptions are removed in Delete. Any handler added here needs a matching
            // removal there.
            control.CustomizeTokens += ValueControl_CustomizeTokens;
            control.ValidateToken += ValueControl_ValidateToken;
            control.ShowTokenDialog += ValueControl_ShowTokenDialog;
            // The filter and its state are handed out only when a row is created. Setting
            // TokenFilter or TokenFilterUserState afterwards does not change rows that already
            // exist.
            control.TokenFilter = this.tokenFilter;
            control.TokenFilterUserState = this.TokenFilterUserState;
            control.ShowFieldsToken = this.ShowFieldsToken;
            control.ReadOnly = this.ReadOnly;
            return control;
        }

        /// <summary>
        /// Checks whether or not the value of a MultivaluedItem is defaulted.
        /// </summary>
        /// <param name="item">A MultivaluedItem</param>
        /// <returns>True if defaulted, false if not.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability.CSharp", "CA1502")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062")]
        protected override bool IsItemValueDefault(MultivaluedItem item)
        {
            // Only trustee (user or group) rows get the extra default check. Other row types go
            // straight to the base rule.
            SharePointTrusteeFieldControl control = item.ValueControl as SharePointTrusteeFieldControl;

            if (control != null)
            {
                // A trustee value that is only the prefix, with no name after it, counts as empty.
                // So "User:" and "Group:" are default, while "User:abc" is not.
                if (item.Value == "User:" || item.Value == "Group:") return true;
            }

            return base.IsItemValueDefault(item);
        }

        /// <summary>
        /// Create a new MultivaluedItem.
        /// </summary>
        /// <param name="value">The value to set the item to.</param>
        /// <returns>A MultivaluedItem</returns>
        protected override Obnevio.UI.MultivaluedItem CreateNewItem(string value)
        {
            MultivaluedItem item = base.CreateNewItem(value);

            EditSharePointFieldValueControl valueControl = (EditSharePointFieldValueControl)item.ValueControl;

            return item;
        }

        private void ValueControl_CustomizeTokens(object sender, RequestEventArgs<TokenCollection> e)
        {
            this.OnCustomizeTokens(sender, e);
        }

        private void ValueControl_ShowTokenDialog(object sender, System.ComponentModel.HandledEventArgs e)
        {
            if (ShowTokenDialog != null)
            {
                // The row is passed as sender. When nobody handles the event, e.Handled keeps
                // whatever the row set.
                ShowTokenDialog(sender, e);
            }
        }

        private void ValueControl_ValidateToken(object sender, TokenTextBoxBase.ValidateTokenEventArgs e)
        {
            OnValidateToken(e);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1816:CallGCSuppressFinalizeCorrectly", Justification = "Controls can't callsuppress finalize")]
        protected override void Dispose(bool disposing)
        {
            // The components container is only created by designer code. It may be null, so it is
            // disposed only when present.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "float", Justification = "No constructor in Designer generated code")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Complxity required for auto-generated code")]
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditMVSharePointFieldValueControl));
            this.SuspendLayout();
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "EditMVSharePointFieldValueControl";
            this.ResumeLayout(false);
        }
        #endregion Windows Form Designer generated code
    }
}
