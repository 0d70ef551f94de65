using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Obnevio.ComponentModel;
using PropertyValueChangedEventArgs = Obnevio.ComponentModel.PropertyValueChangedEventArgs;

namespace Obnevio.UI.EditPanel
{
    /// <summary>The control that edits one property in an edit panel.</summary>
    public interface IEditPanelControl
    {
        event EventHandler<PropertyValueChangedEventArgs> ValueChanged;

        Control Control { get; }

        object Value { get; set; }

        ITypeDescriptorContext Context { get; set; }

        bool ReadOnly { get; set; }

        Type ExpectedValueType { get; }

        void Load();

        void Save();

        void RefreshValue();

        void RefreshContext();

        void EditProperty();

        void EditValue();

        int GetHeight(int proposedWidth);
    }

    /// <summary>The colours of an edit panel.</summary>
    public interface IEditPanelTheme
    {
        Color PanelBackColor { get; }

        Color PanelForeColor { get; }
    }

    /// <summary>
    /// The context of a property being edited: the object that has it, the property and the
    /// services of the host.
    /// </summary>
    public class PropertyEditContext : Obnevio.ComponentModel.TypeDescriptorContext
    {
        public PropertyEditContext(object instance, PropertyDescriptor propertyDescriptor, IServiceProvider services)
            : base(null, instance, propertyDescriptor)
        {
            this.ServiceProvider = services;
        }

        public override object GetService(Type serviceType)
        {
            if (serviceType.IsInstanceOfType(this.Instance))
                return this.Instance;
            return base.GetService(serviceType);
        }
    }

    /// <summary>
    /// The base of the controls that edit a property in an edit panel. Value holds the property's
    /// value: Load shows it in the controls, Save takes it back from them. Setting Value (when it
    /// differs, as AreValuesEqual says) writes it to the property through Context (unless the control
    /// shows a part of the value of an edit control it lies in) and raises ValueChanged; RefreshValue
    /// reads the property again (such a part reads nothing: the outer control loads it). Context,
    /// ReadOnly and the value each have a virtual method that derived controls override to follow
    /// them.
    /// </summary>
    public class EditPanelControlBase : RtlUserControl, IEditPanelControl, IHeightDependsOnWidth
    {
        private object value;
        private ITypeDescriptorContext context;
        private bool readOnly;
        private bool writingProperty;
        private int prevWidth;
        private IEditPanelTheme theme;

        public EditPanelControlBase()
        {
            prevWidth = Width;
            this.IsValid = true;
        }

        /// <summary>Whether what the control holds is a value the property can take.</summary>
        [DefaultValue(true)]
        public bool IsValid { get; set; }

        /// <summary>The services, converter and editor of the edited property, and the message shown when its value is not valid.</summary>
        [DefaultValue(null)]
        public IServiceProvider Provider
        {
            get { return this.provider; }
            set
            {
                if (this.provider != value)
                {
                    this.provider = value;
                    this.OnProviderChanged();
                }
            }
        }

        private IServiceProvider provider;

        [DefaultValue(null)]
        public TypeConverter TypeConverter { get; set; }

        [DefaultValue(null)]
        public System.Drawing.Design.UITypeEditor UITypeEditor { get; set; }

        [DefaultValue(null)]
        public string ValidationMessage { get; set; }

        public event EventHandler<PropertyValueChangedEventArgs> ValueChanged;

        /// <summary>Asks the host to move to the property after this one.</summary>
        public event EventHandler SelectNextPropertyRequested;

        Control IEditPanelControl.Control
        {
            get { return this; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual object Value
        {
            get { return this.value; }
            set
            {
                object old = this.value;
                if (this.AreValuesEqual(old, value))
                {
                    if (!ReferenceEquals(old, value) && this.OnEquivlantValueSet(old, value))
                        this.value = value;
                    return;
                }
                this.value = value;
                this.WriteProperty();
                this.OnValueChanged(new PropertyValueChangedEventArgs());
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual ITypeDescriptorContext Context
        {
            get { return this.context; }
            set
            {
                if (this.context == value)
                    return;
                this.context = value;
                this.OnContextChanged();
            }
        }

        [DefaultValue(false)]
        public virtual bool ReadOnly
        {
            get { return this.readOnly; }
            set
            {
                if (this.readOnly == value)
                    return;
                this.readOnly = value;
                this.OnReadOnlyChanged();
            }
        }

        /// <summary>The type the value must have: ExpectedValueTypeInternal, else the property's type.</summary>
        [Browsable(false)]
        public virtual Type ExpectedValueType
        {
            get
            {
                Type type = this.ExpectedValueTypeInternal;
                if (type == null && this.context != null && this.context.PropertyDescriptor != null)
                    type = this.context.PropertyDescriptor.PropertyType;
                return type ?? typeof(object);
            }
        }

        protected virtual Type ExpectedValueTypeInternal
        {
            get { return null; }
        }

        /// <summary>While set, Load does nothing (guards against loading again while loading).</summary>
        protected bool PreventLoad { get; set; }

        /// <summary>The colours of the panel the control is in.</summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual IEditPanelTheme Theme
        {
            get { return this.theme ?? (this.context == null ? null : this.context.GetService(typeof(IEditPanelTheme)) as IEditPanelTheme); }
            set { this.theme = value; }
        }

        /// <summary>Shows Value in the controls.</summary>
        public new virtual void Load()
        {
            if (!this.PreventLoad)
                this.LoadInternal();
        }

        protected virtual void LoadInternal()
        {
        }

        /// <summary>Takes the value from the controls into Value.</summary>
        public virtual void Save()
        {
            this.SaveInternal();
        }

        protected virtual void SaveInternal()
        {
        }

        /// <summary>Reads the property's value again, as when it was changed from outside the control.</summary>
        public virtual void RefreshValue()
        {
            if (this.IsPartOfAnotherControl() || this.context == null || this.context.PropertyDescriptor == null || this.context.Instance == null)
                return;
            object current = this.context.PropertyDescriptor.GetValue(this.context.Instance);
            this.writingProperty = true;
            try
            {
                this.Value = current;
            }
            finally
            {
                this.writingProperty = false;
            }
        }

        /// <summary>
        /// Follows a change of what the property depends on (other activities, tokens): the controls that depend on it
        /// override it (and call it from their OnContextChanged).
        /// </summary>
        public virtual void RefreshContext()
        {
        }

        /// <summary>Puts the focus on the control, ready for editing.</summary>
        public virtual void EditProperty()
        {
            ICustomSelectionFocus custom = this as ICustomSelectionFocus;
            if (custom != null)
                custom.SetSelectionFocus(false);
            else
                this.SelectNextControl(null, true, true, true, false);
        }

        /// <summary>Moves the focus to the next field; from the last one, to the next property.</summary>
        public virtual void EditValue()
        {
            if (!this.ContainsFocus)
                this.EditProperty();
            else if (!this.SelectNextControl(this.ActiveControl, true, true, true, false))
                this.SelectNextProperty();
        }

        public virtual int GetHeight(int proposedWidth)
        {
            return this.Height;
        }

        protected void SelectNextProperty()
        {
            this.SelectNextPropertyRequested?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnContextChanged()
        {
        }

        protected virtual void OnProviderChanged()
        {
        }

        protected virtual void OnReadOnlyChanged()
        {
        }

        protected virtual void OnValueChanged(PropertyValueChangedEventArgs e)
        {
            this.ValueChanged?.Invoke(this, e);
        }

        protected virtual void OnWidthChanged(ChangedEventArgs<int> e)
        {
        }

        protected virtual bool AreValuesEqual(object oldValue, object newValue)
        {
            return Equals(oldValue, newValue);
        }

        /// <summary>Called when a value equal to the current one but another object is set; true keeps the new object.</summary>
        protected virtual bool OnEquivlantValueSet(object currentValue, object equivlantValue)
        {
            return false;
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            if (this.Width != this.prevWidth)
            {
                int old = this.prevWidth;
                this.prevWidth = this.Width;
                this.OnWidthChanged(new ChangedEventArgs<int>(old, this.Width));
            }
        }

        /// <summary>Whether the control lies within another edit control and shows a part of its value: that control's save writes the property.</summary>
        private bool IsPartOfAnotherControl()
        {
            for (Control parent = this.Parent; parent != null; parent = parent.Parent)
                if (parent is EditPanelControlBase)
                    return true;
            return false;
        }

        private void WriteProperty()
        {
            if (this.writingProperty || this.IsPartOfAnotherControl() || this.context == null || this.context.PropertyDescriptor == null || this.context.Instance == null || this.context.PropertyDescriptor.IsReadOnly)
                return;
            this.writingProperty = true;
            try
            {
                this.context.PropertyDescriptor.SetValue(this.context.Instance, this.value);
            }
            finally
            {
                this.writingProperty = false;
            }
        }
    }
}
