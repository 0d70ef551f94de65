// Stands in for Windows Workflow Foundation 3 (System.Workflow.ComponentModel): dependency objects and
// properties, their metadata and activity bindings. Values are stored per object; a bound property reads
// and writes the member that its ActivityBind names.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace System.Workflow.ComponentModel
{
    [Flags]
    public enum DependencyPropertyOptions
    {
        Default = 1,
        ReadOnly = 2,
        Optional = 4,
        Metadata = 8,
        NonSerialized = 16,
        DelegateProperty = 32
    }

    public class PropertyMetadata
    {
        private readonly Attribute[] attributes;

        public PropertyMetadata() : this(null, DependencyPropertyOptions.Default) { }
        public PropertyMetadata(object defaultValue) : this(defaultValue, DependencyPropertyOptions.Default) { }
        public PropertyMetadata(DependencyPropertyOptions options) : this(null, options) { }
        public PropertyMetadata(params Attribute[] attributes) : this(null, DependencyPropertyOptions.Default, attributes) { }
        public PropertyMetadata(DependencyPropertyOptions options, params Attribute[] attributes) : this(null, options, attributes) { }
        public PropertyMetadata(object defaultValue, DependencyPropertyOptions options, params Attribute[] attributes)
        {
            this.DefaultValue = defaultValue;
            this.Options = options;
            this.attributes = attributes ?? new Attribute[0];
        }

        /// <summary>
        /// Unlike WF3, which seals a property's metadata once the property is registered and throws
        /// on any later change, this stub keeps DefaultValue and Options settable at any time.
        /// </summary>
        public object DefaultValue { get; set; }
        public DependencyPropertyOptions Options { get; set; }
        public bool IsMetaProperty => (this.Options & DependencyPropertyOptions.Metadata) != 0;
        public bool IsNonSerialized => (this.Options & DependencyPropertyOptions.NonSerialized) != 0;
        public bool IsReadOnly => (this.Options & DependencyPropertyOptions.ReadOnly) != 0;

        public Attribute[] GetAttributes() => (Attribute[])this.attributes.Clone();
    }

    /// <summary>A registered property; instances are shared, so serialization writes a reference by owner and name.</summary>
    [Serializable]
    public sealed class DependencyProperty : ISerializable
    {
        private static readonly Dictionary<Type, List<DependencyProperty>> registry = new Dictionary<Type, List<DependencyProperty>>();

        private DependencyProperty(string name, Type propertyType, Type ownerType, PropertyMetadata metadata, bool attached)
        {
            this.Name = name;
            this.PropertyType = propertyType;
            this.OwnerType = ownerType;
            this.DefaultMetadata = metadata ?? new PropertyMetadata();
            this.IsAttached = attached;
        }

        public string Name { get; }
        public Type PropertyType { get; }
        public Type OwnerType { get; }
        public PropertyMetadata DefaultMetadata { get; }
        public bool IsAttached { get; }

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType) => Add(name, propertyType, ownerType, null, false);
        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata defaultMetadata) => Add(name, propertyType, ownerType, defaultMetadata, false);
        public static DependencyProperty RegisterAttached(string name, Type propertyType, Type ownerType) => Add(name, propertyType, ownerType, null, true);
        public static DependencyProperty RegisterAttached(string name, Type propertyType, Type ownerType, PropertyMetadata defaultMetadata) => Add(name, propertyType, ownerType, defaultMetadata, true);

        private static DependencyProperty Add(string name, Type propertyType, Type ownerType, PropertyMetadata metadata, bool attached)
        {
            if (name == null) throw new ArgumentNullException(nameof(name));
            if (propertyType == null) throw new ArgumentNullException(nameof(propertyType));
            if (ownerType == null) throw new ArgumentNullException(nameof(ownerType));
            lock (registry)
            {
                if (!registry.TryGetValue(ownerType, out var list)) registry[ownerType] = list = new List<DependencyProperty>();
                if (list.Exists(p => p.Name == name))
                    throw new ArgumentException("A dependency property named '" + name + "' is already registered on " + ownerType.FullName + ".");
                var property = new DependencyProperty(name, propertyType, ownerType, metadata, attached);
                list.Add(property);
                return property;
            }
        }

        /// <summary>Finds a property registered on the type or one of its base types.</summary>
        public static DependencyProperty FromName(string propertyName, Type ownerType)
        {
            if (propertyName == null) throw new ArgumentNullException(nameof(propertyName));
            if (ownerType == null) throw new ArgumentNullException(nameof(ownerType));
            for (Type t = ownerType; t != null; t = t.BaseType)
            {
                RuntimeHelpers.RunClassConstructor(t.TypeHandle);
                lock (registry)
                {
                    if (registry.TryGetValue(t, out var list))
                    {
                        var found = list.Find(p => p.Name == propertyName);
                        if (found != null) return found;
                    }
                }
            }
            return null;
        }

        public override string ToString() => this.Name;

        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.SetType(typeof(Reference));
            info.AddValue("name", this.Name);
            info.AddValue("owner", this.OwnerType.AssemblyQualifiedName);
        }

        [Serializable]
        private sealed class Reference : IObjectReference, ISerializable
        {
            private readonly string name, owner;

            private Reference(SerializationInfo info, StreamingContext context)
            {
                this.name = info.GetString("name");
                this.owner = info.GetString("owner");
            }

            public object GetRealObject(StreamingContext context) => FromName(this.name, Type.GetType(this.owner, true));

            public void GetObjectData(SerializationInfo info, StreamingContext context) => throw new NotSupportedException();
        }
    }

    /// <summary>Object whose properties are stored in a per-object table keyed by <see cref="DependencyProperty"/>.</summary>
    public abstract class DependencyObject : IDisposable
    {
        private readonly Dictionary<DependencyProperty, object> values = new Dictionary<DependencyProperty, object>();
        private Hashtable userData;

        public IDictionary UserData => this.userData ?? (this.userData = new Hashtable());

        /// <summary>True while the object is not part of a running workflow instance.</summary>
        protected internal bool DesignMode => !this.IsRunning;

        internal virtual bool IsRunning => false;

        internal IEnumerable<KeyValuePair<DependencyProperty, object>> Values => this.values;

        public object GetValue(DependencyProperty dependencyProperty)
        {
            object value = this.GetValueBase(dependencyProperty);
            if (value is ActivityBind bind && !typeof(ActivityBind).IsAssignableFrom(dependencyProperty.PropertyType))
                return this.GetBoundValue(bind, dependencyProperty.PropertyType);
            return value;
        }

        public object GetValueBase(DependencyProperty dependencyProperty)
        {
            if (dependencyProperty == null) throw new ArgumentNullException(nameof(dependencyProperty));
            lock (this.values)
            {
                if (this.values.TryGetValue(dependencyProperty, out object value)) return value;
            }
            object defaultValue = dependencyProperty.DefaultMetadata.DefaultValue;
            if (defaultValue == null && dependencyProperty.PropertyType.IsValueType)
                defaultValue = Activator.CreateInstance(dependencyProperty.PropertyType);
            return defaultValue;
        }

        /// <summary>
        /// Unlike WF3, which throws when a metadata property is set while the object is part of a
        /// running instance, this stub checks only IsReadOnly, so metadata properties can be
        /// changed at run time too.
        /// </summary>
        public void SetValue(DependencyProperty dependencyProperty, object value)
        {
            if (dependencyProperty == null) throw new ArgumentNullException(nameof(dependencyProperty));
            if (dependencyProperty.DefaultMetadata.IsReadOnly)
                throw new InvalidOperationException("Property '" + dependencyProperty.Name + "' is read-only.");
            this.SetValueCore(dependencyProperty, value);
        }

        protected internal void SetReadOnlyPropertyValue(DependencyProperty dependencyProperty, object value)
        {
            if (dependencyProperty == null) throw new ArgumentNullException(nameof(dependencyProperty));
            this.SetValueCore(dependencyProperty, value);
        }

        private void SetValueCore(DependencyProperty dependencyProperty, object value)
        {
            if (!(value is ActivityBind) && this.GetValueBase(dependencyProperty) is ActivityBind bind)
            {
                this.SetBoundValue(bind, value);
                return;
            }
            this.SetValueBase(dependencyProperty, value);
        }

        public void SetValueBase(DependencyProperty dependencyProperty, object value)
        {
            if (dependencyProperty == null) throw new ArgumentNullException(nameof(dependencyProperty));
            lock (this.values) this.values[dependencyProperty] = value;
        }

        public bool RemoveProperty(DependencyProperty dependencyProperty)
        {
            if (dependencyProperty == null) throw new ArgumentNullException(nameof(dependencyProperty));
            lock (this.values) return this.values.Remove(dependencyProperty);
        }

        public void SetBinding(DependencyProperty dependencyProperty, ActivityBind bind) => this.SetValueBase(dependencyProperty, bind);

        public ActivityBind GetBinding(DependencyProperty dependencyProperty) => this.GetValueBase(dependencyProperty) as ActivityBind;

        public bool IsBindingSet(DependencyProperty dependencyProperty) => this.GetValueBase(dependencyProperty) is ActivityBind;

        /// <summary>Called once when the object becomes part of a running instance, before it is initialized.</summary>
        protected virtual void InitializeProperties()
        {
        }

        internal void InitializePropertiesInternal() => this.InitializeProperties();

        protected virtual object GetBoundValue(ActivityBind bind, Type targetType) => bind.GetRuntimeValue(this as Activity, targetType);

        protected virtual void SetBoundValue(ActivityBind bind, object value) => bind.SetRuntimeValue(this as Activity, value);

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    /// <summary>Binds a property to a member (Path) of the activity named Name, looked up from the bound activity outwards.</summary>
    [Serializable]
    public sealed class ActivityBind
    {
        private Hashtable userData;

        public ActivityBind() { }
        public ActivityBind(string name) { this.Name = name; }
        public ActivityBind(string name, string path) { this.Name = name; this.Path = path; }

        public string Name { get; set; }
        public string Path { get; set; }
        public IDictionary UserData => this.userData ?? (this.userData = new Hashtable());

        public object GetRuntimeValue(Activity activity) => this.GetRuntimeValue(activity, typeof(object));

        public object GetRuntimeValue(Activity activity, Type targetType)
        {
            object target = this.Resolve(activity, out MemberInfo member, out object[] index);
            if (member == null) return target;
            object value = member is PropertyInfo p ? p.GetValue(target, index) : ((FieldInfo)member).GetValue(target);
            return value is ActivityBind inner && !typeof(ActivityBind).IsAssignableFrom(targetType) ? inner.GetRuntimeValue(activity, targetType) : value;
        }

        public void SetRuntimeValue(Activity activity, object value)
        {
            object target = this.Resolve(activity, out MemberInfo member, out object[] index);
            if (member == null) throw new InvalidOperationException("Binding " + this + " names no member to set.");
            if (member is PropertyInfo p) p.SetValue(target, value, index);
            else ((FieldInfo)member).SetValue(target, value);
        }

        /// <summary>Walks the dotted Path from the named activity; returns the object that holds the last member.</summary>
        private object Resolve(Activity activity, out MemberInfo member, out object[] index)
        {
            if (activity == null) throw new ArgumentNullException(nameof(activity));
            object target = Activity.FindNearest(activity, this.Name);
            if (target == null) throw new InvalidOperationException("Activity '" + this.Name + "' of binding " + this + " was not found.");
            member = null;
            index = null;
            if (string.IsNullOrEmpty(this.Path)) return target;
            string[] parts = this.Path.Split('.');
            for (int i = 0; i < parts.Length; i++)
            {
                if (member != null)
                {
                    target = member is PropertyInfo p ? p.GetValue(target, index) : ((FieldInfo)member).GetValue(target);
                    if (target == null) throw new InvalidOperationException("Binding " + this + " reaches null before '" + parts[i] + "'.");
                }
                string name = parts[i];
                index = null;
                int bracket = name.IndexOf('[');
                if (bracket > 0)
                {
                    index = new object[] { int.Parse(name.Substring(bracket + 1, name.Length - bracket - 2)) };
                    name = name.Substring(0, bracket);
                    object holder = GetMember(target, name, out MemberInfo m) is PropertyInfo hp ? hp.GetValue(target) : ((FieldInfo)m).GetValue(target);
                    target = holder;
                    member = target.GetType().GetProperty("Item", new[] { typeof(int) });
                    continue;
                }
                GetMember(target, name, out member);
            }
            return target;
        }

        private MemberInfo GetMember(object target, string name, out MemberInfo member)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            member = (MemberInfo)target.GetType().GetProperty(name, flags) ?? target.GetType().GetField(name, flags);
            if (member == null) throw new InvalidOperationException("Binding " + this + ": " + target.GetType().FullName + " has no member '" + name + "'.");
            return member;
        }

        public override string ToString() => "Activity=" + this.Name + ", Path=" + this.Path;
    }
}
