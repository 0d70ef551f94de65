/*
 * Holds an operation's named values in a case-insensitive dictionary and reads them back as a
 * requested type through one shared conversion, ConvertValue. It also flattens the values into
 * string triples for the data contract. ParameterContainer owns a set and shows it to the data
 * contract serializer only through its private Wire property. That property's getter calls ToWire
 * and its setter calls FromWire, so the dictionary itself is never a data member.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;

namespace Obnevio.Workflow.Connection
{
    /// <summary>
    /// Named values that travel with an operation or a transfer request. Each value crosses the
    /// wire as its type name and its data-contract XML, so any value type the data contract
    /// serializer accepts can be sent.
    /// </summary>
    [Serializable]
    public class ParameterSet : Dictionary<string, object>
    {
        public const string IdParameter = "Id";
        public const string NameParameter = "Name";

        /// <summary>
        /// Keys match ordinally and case-insensitively, so "id" and "Id" are one entry, and setting
        /// either overwrites it.
        /// </summary>
        public ParameterSet() : base(StringComparer.OrdinalIgnoreCase)
        {
        }

        /// <summary>
        /// Lets runtime serialization rebuild the dictionary, its entries and comparer included,
        /// through the base constructor.
        /// </summary>
        protected ParameterSet(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public T GetParameter<T>(string name)
        {
            object value;
            // A missing key and a stored null both give default(T): null for reference types, and
            // 0 or false for value types.
            if (!TryGetValue(name, out value) || value == null)
            {
                return default(T);
            }
            try
            {
                // Only InvalidCastException is caught below; other conversion errors, such as a
                // FormatException from reading the string "abc" as int, reach the caller.
                return (T)ConvertValue(value, typeof(T));
            }
            catch (InvalidCastException)
            {
                // A value of another kind reads as none: the factories read an "Id" as byte[], then as string.
                return default(T);
            }
        }

        public T? GetNullableParameter<T>(string name) where T : struct
        {
            object value;
            if (!TryGetValue(name, out value) || value == null)
            {
                return null;
            }
            // Conversion errors are not caught here. Example: a stored long 5 read as int goes
            // through Convert.ChangeType and gives 5.
            return (T)ConvertValue(value, typeof(T));
        }

        public T? GetIdParameter<T>() where T : struct
        {
            return GetNullableParameter<T>(IdParameter);
        }

        public string GetNameParameter()
        {
            return GetParameter<string>(NameParameter);
        }

        public bool TryGetNameParameter(out string name)
        {
            name = GetNameParameter();
            return name != null;
        }

        public void SetParameter(string name, object value)
        {
            this[name] = value;
        }

        private static object ConvertValue(object value, Type type)
        {
            // Nullable targets are unwrapped, so int? converts exactly like int.
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            // A value already of the target type, or derived from it, is returned unchanged, so
            // reading as object always gives the stored value.
            if (target.IsInstanceOfType(value))
            {
                return value;
            }
            if (target.IsEnum)
            {
                // Strings parse case-insensitively by member name or number, so "scheduled"
                // matches a member Scheduled. Other values, such as an int 2, become the member
                // with that underlying value.
                return value is string ? Enum.Parse(target, (string)value, true) : Enum.ToObject(target, value);
            }
            if (target == typeof(Guid))
            {
                // The value's string form is parsed, so a Guid string or any object whose ToString
                // gives one works; other text throws FormatException.
                return new Guid(value.ToString());
            }
            // Invariant culture makes "1.5" parse the same on every server locale. A value that
            // isn't IConvertible throws InvalidCastException.
            return Convert.ChangeType(value, target, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Writes the values as (type name, XML) pairs.
        /// </summary>
        internal List<string[]> ToWire()
        {
            // Each item is [key, assembly-qualified type name, XML]; a null value keeps its key
            // with two nulls so FromWire can restore the null.
            var list = new List<string[]>();
            foreach (KeyValuePair<string, object> pair in this)
            {
                if (pair.Value == null)
                {
                    list.Add(new[] { pair.Key, null, null });
                    continue;
                }
                Type type = pair.Value.GetType();
                // The serializer is built from the value's runtime type, so the receiver can
                // rebuild that same type.
                var serializer = new DataContractSerializer(type);
                using (var writer = new StringWriter())
                {
                    // The XmlWriter is disposed, and so flushed, before the StringWriter is read;
                    // otherwise the text could be cut short.
                    using (var xml = XmlWriter.Create(writer))
                    {
                        serializer.WriteObject(xml, pair.Value);
                    }
                    list.Add(new[] { pair.Key, type.AssemblyQualifiedName, writer.ToString() });
                }
            }
            return list;
        }

        internal void FromWire(List<string[]> wire)
        {
            // Old entries are dropped first, so afterwards the set holds exactly the wire's items,
            // and a null list leaves it empty.
            Clear();
            if (wire == null)
            {
                return;
            }
            foreach (string[] item in wire)
            {
                if (item[1] == null)
                {
                    this[item[0]] = null;
                    continue;
                }
                // With throwOnError true, a type name that can't be loaded on this side throws, so
                // both ends need the same assemblies.
                var serializer = new DataContractSerializer(Type.GetType(item[1], true));
                using (var reader = XmlReader.Create(new StringReader(item[2])))
                {
                    this[item[0]] = serializer.ReadObject(reader);
                }
            }
        }
    }

    /// <summary>
    /// Base of the requests that carry a <see cref="ParameterSet"/> to the server.
    /// </summary>
    [DataContract]
    public abstract class ParameterContainer
    {
        /// <summary>
        /// The data contract serializer does not run field initializers, so this is null on a
        /// deserialized instance until the Parameters getter creates it.
        /// </summary>
        private ParameterSet parameters = new ParameterSet();

        public ParameterSet Parameters
        {
            get { return parameters ?? (parameters = new ParameterSet()); }
        }

        /// <summary>
        /// The only data member: serializing calls the getter, which builds a fresh list, and
        /// deserializing calls the setter, which replaces all parameters.
        /// </summary>
        [DataMember]
        private List<string[]> Wire
        {
            get { return Parameters.ToWire(); }
            set { Parameters.FromWire(value); }
        }

        public T GetParameter<T>(string name) { return Parameters.GetParameter<T>(name); }

        public T? GetNullableParameter<T>(string name) where T : struct { return Parameters.GetNullableParameter<T>(name); }

        public T? GetIdParameter<T>() where T : struct { return Parameters.GetIdParameter<T>(); }

        public string GetNameParameter() { return Parameters.GetNameParameter(); }

        public bool TryGetNameParameter(out string name) { return Parameters.TryGetNameParameter(out name); }

        public void SetParameter(string name, object value) { Parameters[name] = value; }
    }
}
