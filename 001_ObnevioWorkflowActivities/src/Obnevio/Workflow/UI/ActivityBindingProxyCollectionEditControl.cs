using System;
using System.ComponentModel;
using System.Windows.Forms;
using Obnevio.ComponentModel;
using Obnevio.UI.EditPanel;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.UI {
    /// <summary>
    /// A generic edit control for the <see cref="ActivityBindingProxyCollection"/> class.
    /// </summary>
    public partial class ActivityBindingProxyCollectionEditControl : EditPanelControlBase
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ActivityBindingProxyCollectionEditControl"/> class.
        /// </summary>
        public ActivityBindingProxyCollectionEditControl()
        {
            InitializeComponent();
        }
        #endregion

        #region Override Methods
        public override Type ExpectedValueType
        {
            get { return typeof(ActivityBindingProxyCollection); }
        }

        /// <summary>
        /// Saves the value of the control.
        /// </summary>
        public override void Save()
        {
            base.Save();
            // Stores a newly built collection taken from the list.
            this.Value = uxBindings.BindingCollection;
        }

        /// <summary>
        /// Loads the value of the control.
        /// </summary>
        public override void Load()
        {
            base.Load();
            // A null or non-collection value leaves the list empty.
            uxBindings.BindingCollection = this.Value as ActivityBindingProxyCollection;
        }

        /// <summary>
        /// Performs the default action for this control.
        /// </summary>
        public override void EditValue()
        {
            // The first call focuses the list. A second call, with focus already inside, moves on
            // to the next property.
            if (!uxBindings.ContainsFocus)
            {
                uxBindings.Focus();
            } // if
            else
            {
                SelectNextProperty();
            } // else
        } // EditValue()

        /// <summary>
        /// Performs the default property setter action for this control.
        /// </summary>
        public override void EditProperty()
        {
            uxBindings.Focus();
        } // EditProperty()

        public override void RefreshValue()
        {
            uxBindings.RefreshValue();

            base.RefreshValue();
        }

        #endregion

        #region Overrides
        protected override void OnContextChanged()
        {
            base.OnContextChanged();
            // If the instance is not an IActivityProxyEx, Context is null and Add does nothing.
            uxBindings.Context = Context != null ? Context.Instance as IActivityProxyEx : null;
        } // OnContextChanged()

        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();
            uxBindings.ReadOnly = ReadOnly;
        } // OnReadOnlyChanged()

        protected override void OnValueChanged(Obnevio.ComponentModel.PropertyValueChangedEventArgs e)
        {
            base.OnValueChanged(e);
            // Reloads the list so it follows the new value. Selection is kept by position.
            this.Load();
        } // OnValueChanged()
        #endregion

        #region Member Methods
        private void uxBindings_ValueChanged(object sender, EventArgs e)
        {
            // Every add or remove is written straight back to the property value.
            Save();
        } // uxBindings_ValueChanged()
        #endregion
    } // ActivityBindingProxyCollectionEditControl
} // namespace
