// Stands in for Windows Workflow Foundation 3 (System.Workflow.ComponentModel.Serialization): workflow markup
// (XAML-like XML). An element names a type (clr-namespace:NS;Assembly=Name, or the workflow namespace for
// the types of these assemblies); values that convert to text are attributes, other values are property
// elements (Type.Property), child activities and list or array items are content, a dictionary's values carry
// their key in x:Key; "{ActivityBind Name,Path=P}" binds.
// A type whose [DesignerSerializer] names a subclass of this serializer is written and read by that subclass.
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Reflection;
using System.Xml;

namespace System.Workflow.ComponentModel.Serialization
{
    /// <summary>State of one Serialize or Deserialize call, handed to the overridable members.</summary>
    public class WorkflowMarkupSerializationManager
    {
        /// <summary>
        /// The manager here holds no state and has only this internal parameterless constructor, so
        /// code outside the assembly cannot create one; WF3's WorkflowMarkupSerializationManager
        /// has a public constructor that wraps an IDesignerSerializationManager.
        /// </summary>
        internal WorkflowMarkupSerializationManager() { }
    }

    public class WorkflowMarkupSerializer
    {
        private const string WorkflowNs = "http://schemas.microsoft.com/winfx/2006/xaml/workflow";
        private const string XamlNs = "http://schemas.microsoft.com/winfx/2006/xaml";
        private static readonly Dictionary<Type, WorkflowMarkupSerializer> serializers = new Dictionary<Type, WorkflowMarkupSerializer>();

        public void Serialize(XmlWriter writer, object obj)
        {
            if (writer == null) throw new ArgumentNullException(nameof(writer));
            if (obj == null) throw new ArgumentNullException(nameof(obj));
            this.WriteObject(new WorkflowMarkupSerializationManager(), writer, obj);
            writer.Flush();
        }

        public object Deserialize(XmlReader reader)
        {
            if (reader == null) throw new ArgumentNullException(nameof(reader));
            reader.MoveToContent();
            return this.ReadObject(new WorkflowMarkupSerializationManager(), reader);
        }

        protected virtual object CreateInstance(WorkflowMarkupSerializationManager serializationManager, Type type) => Activator.CreateInstance(type);

        /// <summary>Public properties that are set: dependency properties with a stored value, other writable (or list) properties that differ from their default.</summary>
        protected internal virtual PropertyInfo[] GetProperties(WorkflowMarkupSerializationManager serializationManager, object obj)
        {
            var list = new List<PropertyInfo>();
            foreach (PropertyInfo p in obj.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                if (p.GetIndexParameters().Length > 0 || p.GetGetMethod() == null) continue;
                if (p.DeclaringType == typeof(Activity) && p.Name != "Name" && p.Name != "Description" && p.Name != "Enabled") continue;
                if (p.DeclaringType == typeof(CompositeActivity) || p.DeclaringType == typeof(DependencyObject)) continue;
                var visibility = (DesignerSerializationVisibilityAttribute)Attribute.GetCustomAttribute(p, typeof(DesignerSerializationVisibilityAttribute));
                if (visibility != null && visibility.Visibility == DesignerSerializationVisibility.Hidden) continue;
                if (p.GetSetMethod() == null && !IsList(p.PropertyType)) continue;
                if (obj is DependencyObject d && DependencyProperty.FromName(p.Name, obj.GetType()) is DependencyProperty dp)
                {
                    if (!this.HasStoredValue(d, dp)) continue;
                }
                else
                {
                    var defaultValue = (DefaultValueAttribute)Attribute.GetCustomAttribute(p, typeof(DefaultValueAttribute));
                    object value = p.GetValue(obj);
                    if (value == null || defaultValue != null && Equals(defaultValue.Value, value)) continue;
                }
                list.Add(p);
            }
            return list.ToArray();
        }

        private bool HasStoredValue(DependencyObject d, DependencyProperty dp)
        {
            foreach (var pair in d.Values)
                if (pair.Key == dp) return pair.Value != null;
            return false;
        }

        protected internal virtual IList GetChildren(WorkflowMarkupSerializationManager serializationManager, object obj) =>
            obj is CompositeActivity composite ? (IList)composite.Activities : obj as IList;

        protected internal virtual void AddChild(WorkflowMarkupSerializationManager serializationManager, object parentObject, object childObj)
        {
            IList children = this.GetChildren(serializationManager, parentObject);
            if (children == null) throw new InvalidOperationException(parentObject.GetType().FullName + " takes no child objects.");
            children.Add(childObj);
        }

        protected internal virtual bool CanSerializeToString(WorkflowMarkupSerializationManager serializationManager, object value)
        {
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || value is Type || value is ActivityBind) return true;
            TypeConverter converter = TypeDescriptor.GetConverter(type);
            return converter.GetType() != typeof(TypeConverter) && converter.GetType() != typeof(CollectionConverter)
                && converter.CanConvertTo(typeof(string)) && converter.CanConvertFrom(typeof(string));
        }

        protected internal virtual string SerializeToString(WorkflowMarkupSerializationManager serializationManager, object value)
        {
            if (value is ActivityBind bind) return "{ActivityBind " + bind.Name + (bind.Path == null ? "" : ",Path=" + bind.Path) + "}";
            // A Type is written as its assembly-qualified name, where WF3 writes an {x:Type
            // prefix:Name} markup extension; DeserializeFromString reads a Type back only through
            // Type.GetType, so markup that uses {x:Type} fails in this stub.
            if (value is Type type) return type.AssemblyQualifiedName;
            return TypeDescriptor.GetConverter(value.GetType()).ConvertToInvariantString(value);
        }

        protected internal virtual object DeserializeFromString(WorkflowMarkupSerializationManager serializationManager, Type propertyType, string value)
        {
            if (value.StartsWith("{ActivityBind ", StringComparison.Ordinal) && value.EndsWith("}", StringComparison.Ordinal))
            {
                string[] parts = value.Substring(14, value.Length - 15).Split(',');
                var bind = new ActivityBind(parts[0].Trim());
                foreach (string part in parts)
                    if (part.Trim().StartsWith("Path=", StringComparison.Ordinal)) bind.Path = part.Trim().Substring(5);
                return bind;
            }
            if (propertyType == typeof(Type)) return Type.GetType(value, true);
            if (propertyType == typeof(object) || propertyType == typeof(string)) return value;
            return TypeDescriptor.GetConverter(propertyType).ConvertFromInvariantString(value);
        }

        private static bool IsList(Type type) => typeof(IList).IsAssignableFrom(type) && !type.IsArray;

        private static WorkflowMarkupSerializer For(Type type, WorkflowMarkupSerializer fallback)
        {
            lock (serializers)
            {
                if (!serializers.TryGetValue(type, out WorkflowMarkupSerializer serializer))
                {
                    foreach (DesignerSerializerAttribute a in type.GetCustomAttributes(typeof(DesignerSerializerAttribute), true))
                    {
                        Type t = Type.GetType(a.SerializerTypeName, false);
                        if (t != null && typeof(WorkflowMarkupSerializer).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null)
                            serializer = (WorkflowMarkupSerializer)Activator.CreateInstance(t);
                    }
                    serializers[type] = serializer;
                }
                return serializer ?? fallback;
            }
        }

        private static string NamespaceOf(Type type) =>
            type.Assembly.GetName().Name.StartsWith("System.Workflow.", StringComparison.Ordinal) && type.Namespace.StartsWith("System.Workflow.", StringComparison.Ordinal)
                ? WorkflowNs : "clr-namespace:" + type.Namespace + ";Assembly=" + type.Assembly.GetName().Name;

        private static Type ResolveType(string ns, string name)
        {
            // The workflow namespace is tried only against the three System.Workflow assemblies
            // and namespaces listed here, whereas WF3 maps XML namespaces through the
            // XmlnsDefinitionAttribute declarations of the loaded assemblies.
            if (ns == WorkflowNs)
            {
                foreach (string assembly in new[] { "System.Workflow.ComponentModel", "System.Workflow.Activities", "System.Workflow.Runtime" })
                    foreach (string candidate in new[] { "System.Workflow.ComponentModel", "System.Workflow.Activities", "System.Workflow.Runtime" })
                    {
                        Type t = Type.GetType(candidate + "." + name + ", " + assembly, false);
                        if (t != null) return t;
                    }
            }
            else if (ns.StartsWith("clr-namespace:", StringComparison.Ordinal))
            {
                string[] parts = ns.Substring(14).Split(new[] { ";Assembly=" }, StringSplitOptions.None);
                string fullName = parts[0].Length == 0 ? name : parts[0] + "." + name;
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                    if (parts.Length == 1 || a.GetName().Name == parts[1])
                    {
                        Type t = a.GetType(fullName, false);
                        if (t != null) return t;
                    }
                if (parts.Length > 1) return Assembly.Load(parts[1]).GetType(fullName, true);
            }
            // An unresolved type ends here in XmlException, or in a load exception from
            // Assembly.Load, while WF3's Deserialize reports markup errors as
            // WorkflowMarkupSerializationException.
            throw new XmlException("Type '" + name + "' of namespace '" + ns + "' was not found.");
        }

        private void WriteObject(WorkflowMarkupSerializationManager manager, XmlWriter writer, object obj, string key = null)
        {
            Type type = obj.GetType();
            WorkflowMarkupSerializer serializer = For(type, this);
            writer.WriteStartElement(type.Name, NamespaceOf(type));
            if (key != null) writer.WriteAttributeString("Key", XamlNs, key);
            if (serializer.CanSerializeToString(manager, obj) && !(obj is ActivityBind))
            {
                writer.WriteString(serializer.SerializeToString(manager, obj));
                writer.WriteEndElement();
                return;
            }
            var complex = new List<KeyValuePair<string, object>>();
            PropertyInfo[] properties = serializer.GetProperties(manager, obj);
            foreach (PropertyInfo p in properties)
            {
                object value = obj is DependencyObject d && DependencyProperty.FromName(p.Name, type) is DependencyProperty dp ? d.GetValueBase(dp) : p.GetValue(obj);
                if (value == null) continue;
                if (serializer.CanSerializeToString(manager, value))
                {
                    if (p.Name == "Name" && obj is Activity) writer.WriteAttributeString("Name", XamlNs, (string)value);
                    else writer.WriteAttributeString(p.Name, serializer.SerializeToString(manager, value));
                }
                else complex.Add(new KeyValuePair<string, object>(p.Name, value));
            }
            var attached = new List<KeyValuePair<DependencyProperty, object>>();
            if (obj is DependencyObject attachedOwner)
                foreach (var pair in attachedOwner.Values)
                    if (pair.Key.IsAttached && pair.Value != null && !pair.Key.DefaultMetadata.IsNonSerialized && pair.Key != Activity.ActivityContextGuidProperty)
                    {
                        if (serializer.CanSerializeToString(manager, pair.Value))
                            writer.WriteAttributeString(pair.Key.OwnerType.Name + "." + pair.Key.Name, NamespaceOf(pair.Key.OwnerType), serializer.SerializeToString(manager, pair.Value));
                        else attached.Add(pair);
                    }
            // An attached value that is no text is a property element of its owner type (Owner.Property).
            foreach (var pair in attached)
            {
                writer.WriteStartElement(pair.Key.OwnerType.Name + "." + pair.Key.Name, NamespaceOf(pair.Key.OwnerType));
                this.WriteObject(manager, writer, pair.Value);
                writer.WriteEndElement();
            }
            foreach (var pair in complex)
            {
                writer.WriteStartElement(type.Name + "." + pair.Key, NamespaceOf(type));
                if (pair.Value is IDictionary map)
                    foreach (DictionaryEntry entry in map) this.WriteObject(manager, writer, entry.Value, serializer.SerializeToString(manager, entry.Key));
                else if (pair.Value is IList items)
                    foreach (object item in items) this.WriteObject(manager, writer, item);
                else this.WriteObject(manager, writer, pair.Value);
                writer.WriteEndElement();
            }
            IList children = serializer.GetChildren(manager, obj);
            if (children != null)
                foreach (object child in children) this.WriteObject(manager, writer, child);
            else if (obj is IDictionary entries)
                foreach (DictionaryEntry entry in entries) this.WriteObject(manager, writer, entry.Value, serializer.SerializeToString(manager, entry.Key));
            writer.WriteEndElement();
        }

        private object ReadObject(WorkflowMarkupSerializationManager manager, XmlReader reader)
        {
            Type type = ResolveType(reader.NamespaceURI, reader.LocalName);
            WorkflowMarkupSerializer serializer = For(type, this);
            if (!HasPropertyAttributes(reader) && (type.IsPrimitive || type.IsEnum || type == typeof(string) || TypeDescriptor.GetConverter(type).CanConvertFrom(typeof(string)) && !typeof(Activity).IsAssignableFrom(type)))
                return serializer.DeserializeFromString(manager, type, reader.ReadElementContentAsString());
            object obj = serializer.CreateInstance(manager, type);
            string elementName = reader.LocalName;
            if (reader.MoveToFirstAttribute())
            {
                do
                {
                    if (reader.Prefix == "xmlns" || reader.LocalName == "xmlns" || reader.NamespaceURI == XamlNs && reader.LocalName == "Key") continue;
                    if (reader.NamespaceURI == XamlNs && reader.LocalName == "Name") ((Activity)obj).Name = reader.Value;
                    else if (reader.LocalName.Contains("."))
                    {
                        string[] parts = reader.LocalName.Split('.');
                        DependencyProperty dp = DependencyProperty.FromName(parts[1], ResolveType(reader.NamespaceURI, parts[0]));
                        ((DependencyObject)obj).SetValue(dp, serializer.DeserializeFromString(manager, dp.PropertyType, reader.Value));
                    }
                    else this.SetProperty(manager, serializer, obj, reader.LocalName, reader.Value);
                } while (reader.MoveToNextAttribute());
                reader.MoveToElement();
            }
            if (reader.IsEmptyElement)
            {
                reader.Read();
                return obj;
            }
            reader.Read();
            if (reader.MoveToContent() == XmlNodeType.Text)
            {
                // Text content: the value as its type's serializer wrote it to a string.
                object value = serializer.DeserializeFromString(manager, type, reader.ReadContentAsString());
                reader.ReadEndElement();
                return value;
            }
            while (reader.MoveToContent() == XmlNodeType.Element)
            {
                if (reader.LocalName.StartsWith(elementName + ".", StringComparison.Ordinal))
                {
                    PropertyInfo p = type.GetProperty(reader.LocalName.Substring(elementName.Length + 1));
                    bool empty = reader.IsEmptyElement;
                    reader.Read();
                    IList list = p.PropertyType.IsArray ? new ArrayList() : null;
                    IDictionary map = null;
                    if (IsList(p.PropertyType) || typeof(IDictionary).IsAssignableFrom(p.PropertyType))
                    {
                        object collection = p.GetValue(obj);
                        if (collection == null)
                        {
                            collection = Activator.CreateInstance(p.PropertyType);
                            p.SetValue(obj, collection);
                        }
                        list = collection as IList;
                        map = collection as IDictionary;
                    }
                    while (!empty && reader.MoveToContent() == XmlNodeType.Element)
                    {
                        string key = reader.GetAttribute("Key", XamlNs);
                        object value = this.ReadObject(manager, reader);
                        if (map != null) map[serializer.DeserializeFromString(manager, map.GetType().GetProperty("Item").GetIndexParameters()[0].ParameterType, key)] = value;
                        else if (list != null) list.Add(value);
                        else this.AssignProperty(obj, p, value);
                    }
                    if (!empty) reader.ReadEndElement();
                    if (p.PropertyType.IsArray)
                    {
                        Array array = Array.CreateInstance(p.PropertyType.GetElementType(), list.Count);
                        list.CopyTo(array, 0);
                        this.AssignProperty(obj, p, array);
                    }
                }
                else if (reader.LocalName.Contains("."))
                {
                    string[] parts = reader.LocalName.Split('.');
                    DependencyProperty dp = DependencyProperty.FromName(parts[1], ResolveType(reader.NamespaceURI, parts[0]));
                    reader.Read();
                    reader.MoveToContent();
                    ((DependencyObject)obj).SetValue(dp, this.ReadObject(manager, reader));
                    reader.ReadEndElement();
                }
                else if (obj is IDictionary entries && serializer.GetChildren(manager, obj) == null)
                {
                    object key = serializer.DeserializeFromString(manager, entries.GetType().GetProperty("Item").GetIndexParameters()[0].ParameterType, reader.GetAttribute("Key", XamlNs));
                    entries[key] = this.ReadObject(manager, reader);
                }
                else serializer.AddChild(manager, obj, this.ReadObject(manager, reader));
            }
            reader.ReadEndElement();
            return obj;
        }

        /// <summary>Whether the element has attributes other than namespace declarations and x:Key (a string in a list declares its namespace).</summary>
        private static bool HasPropertyAttributes(XmlReader reader)
        {
            bool found = false;
            if (reader.MoveToFirstAttribute())
            {
                do found = reader.Prefix != "xmlns" && reader.LocalName != "xmlns" && !(reader.NamespaceURI == XamlNs && reader.LocalName == "Key"); while (!found && reader.MoveToNextAttribute());
                reader.MoveToElement();
            }
            return found;
        }

        private void SetProperty(WorkflowMarkupSerializationManager manager, WorkflowMarkupSerializer serializer, object obj, string name, string text)
        {
            // An unknown attribute name throws XmlException in this stub, where WF3 raises
            // WorkflowMarkupSerializationException for markup errors.
            PropertyInfo p = obj.GetType().GetProperty(name) ?? throw new XmlException(obj.GetType().FullName + " has no property '" + name + "'.");
            this.AssignProperty(obj, p, serializer.DeserializeFromString(manager, p.PropertyType, text));
        }

        private void AssignProperty(object obj, PropertyInfo p, object value)
        {
            if (value is ActivityBind bind && !typeof(ActivityBind).IsAssignableFrom(p.PropertyType))
                ((DependencyObject)obj).SetBinding(DependencyProperty.FromName(p.Name, obj.GetType()), bind);
            else if (obj is DependencyObject d && DependencyProperty.FromName(p.Name, obj.GetType()) is DependencyProperty dp)
                d.SetValue(dp, value);
            else p.SetValue(obj, value);
        }
    }
}
