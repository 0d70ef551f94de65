// Stands in for Windows Workflow Foundation 3 (System.Workflow.ComponentModel): the binary form of activity
// trees used by Activity.Save/Load/Clone and by persistence. Activities need not be [Serializable]: every
// instance field is written except [NonSerialized] ones and dependency properties marked NonSerialized.
// Activities outside the subtree being written are written as references and found again on load.
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace System.Workflow.ComponentModel
{
    internal static class ActivitySerializer
    {
        [ThreadStatic] private static Activity scope;
        [ThreadStatic] private static List<object> outerObjects;
        [ThreadStatic] private static Activity outerActivity;

        private static BinaryFormatter CreateFormatter() => new BinaryFormatter { SurrogateSelector = new Selector() };

        internal static void Save(Activity activity, Stream stream)
        {
            if (activity == null) throw new ArgumentNullException(nameof(activity));
            if (stream == null) throw new ArgumentNullException(nameof(stream));
            Activity saved = scope;
            scope = activity;
            try { CreateFormatter().Serialize(stream, activity); }
            finally { scope = saved; }
        }

        internal static Activity Load(Stream stream, Activity outer)
        {
            if (stream == null) throw new ArgumentNullException(nameof(stream));
            Activity saved = outerActivity;
            outerActivity = outer;
            try { return (Activity)CreateFormatter().Deserialize(stream); }
            finally { outerActivity = saved; }
        }

        internal static Activity Clone(Activity activity)
        {
            List<object> savedTable = outerObjects;
            outerObjects = new List<object>();
            try
            {
                using (var stream = new MemoryStream())
                {
                    Save(activity, stream);
                    stream.Position = 0;
                    return Load(stream, activity.parent);
                }
            }
            finally { outerObjects = savedTable; }
        }

        private static bool InScope(Activity activity)
        {
            if (scope == null) return true;
            for (Activity a = activity; a != null; a = a.parent)
                if (a == scope) return true;
            return false;
        }

        private static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsNotSerialized) yield return f;
        }

        private static string Key(FieldInfo f) => f.DeclaringType.FullName + ":" + f.Name;

        private sealed class Selector : SurrogateSelector
        {
            public override ISerializationSurrogate GetSurrogate(Type type, StreamingContext context, out ISurrogateSelector selector)
            {
                if (typeof(DependencyObject).IsAssignableFrom(type))
                {
                    selector = this;
                    return Surrogate.Instance;
                }
                return base.GetSurrogate(type, context, out selector);
            }
        }

        private sealed class Surrogate : ISerializationSurrogate
        {
            internal static readonly Surrogate Instance = new Surrogate();

            public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
            {
                if (obj is Activity activity && !InScope(activity))
                {
                    info.SetType(typeof(OuterReference));
                    if (outerObjects != null)
                    {
                        info.AddValue("index", outerObjects.Count);
                        outerObjects.Add(activity);
                    }
                    else info.AddValue("name", activity.QualifiedName);
                    return;
                }
                foreach (FieldInfo f in Fields(obj.GetType()))
                {
                    object value = f.GetValue(obj);
                    if (value is Dictionary<DependencyProperty, object> values && f.DeclaringType == typeof(DependencyObject))
                    {
                        var kept = new Dictionary<DependencyProperty, object>();
                        lock (values)
                            foreach (var pair in values)
                                if (!pair.Key.DefaultMetadata.IsNonSerialized) kept.Add(pair.Key, pair.Value);
                        value = kept;
                    }
                    info.AddValue(Key(f), value, f.FieldType);
                }
            }

            public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
            {
                foreach (FieldInfo f in Fields(obj.GetType())) f.SetValue(obj, info.GetValue(Key(f), f.FieldType));
                return obj;
            }
        }

        [Serializable]
        private sealed class OuterReference : IObjectReference, ISerializable
        {
            private readonly int index = -1;
            private readonly string name;

            private OuterReference(SerializationInfo info, StreamingContext context)
            {
                foreach (SerializationEntry entry in info)
                {
                    if (entry.Name == "index") this.index = (int)entry.Value;
                    else if (entry.Name == "name") this.name = (string)entry.Value;
                }
            }

            public object GetRealObject(StreamingContext context)
            {
                if (this.index >= 0) return outerObjects[this.index];
                Activity found = outerActivity == null ? null : Activity.FindNearest(outerActivity, this.name);
                return found ?? throw new SerializationException("Activity '" + this.name + "' outside the loaded tree was not found.");
            }

            public void GetObjectData(SerializationInfo info, StreamingContext context) => throw new NotSupportedException();
        }
    }
}
