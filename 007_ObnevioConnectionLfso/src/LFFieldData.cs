using System;
using System.Collections.Generic;
using System.Linq;
using Obnevio.Workflow;

namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// The template and field values of an entry. Changes are kept until <see cref="Update"/> writes them.
    /// Field groups and row numbers exist only in Repository Access; other libraries have no groups.
    /// </summary>
    public abstract class LFFieldData : LFObject
    {
        protected LFFieldData(object backingObject, LFConnection connection) : base(backingObject, connection) { }

        public abstract LFCollection<LFErrorObject> BadFieldValues { get; }

        public abstract int FieldCount { get; }

        public abstract bool KeepOldValues { get; set; }

        public virtual bool SupportsKeepOldValues { get { return true; } }

        /// <summary>Whether a blank value may replace the field's default; no library here keeps field defaults.</summary>
        public virtual bool SupportsOverrideDefaultForBlank { get { return false; } }

        public virtual bool OverrideDefaultForBlank { get; set; }

        public abstract LFTemplate Template { get; set; }

        public abstract void AppendValue(string field, object newVal);

        public abstract void AppendValue(string field, string value);

        public abstract object GetFieldValue(string field);

        public abstract string GetFieldValueAsString(string field);

        public abstract object GetFieldValueByIndex(int index);

        public abstract string GetFieldName(int index);

        public abstract LFFieldType GetFieldType(string field);

        public abstract LFFieldType GetFieldTypeByIndex(int index);

        public abstract void SetFieldValue(string field, object fieldValue);

        public abstract void SetFieldValue(string field, string value);

        public abstract void Update();

        public abstract LFTemplateField GetFieldObjectByIndex(int index);

        public abstract LFTemplateField GetFieldObjectByName(string fieldName);

        public abstract void RemoveField(string field);

        public abstract bool IsTemplateField(string fieldName);

        public abstract bool IsIndependentField(string fieldName);

        /// <summary>Whether the field holds several values; null where the library does not tell.</summary>
        public virtual bool? IsMultiValue(string name) { return null; }

        public bool? IsMultiValue(int index) { return IsMultiValue(GetFieldName(index)); }

        /// <summary>Whether the values of an expanded field are blank: none, or each null or empty text.</summary>
        public static bool IsEmpty(List<object> values)
        {
            return values.All(value => value == null || value is DBNull || (value is string && ((string)value).Length == 0));
        }

        /// <summary>
        /// Each field's name (ignoring case) with its values: a multi-value field's one by one, a
        /// single value as one, a blank field none.
        /// </summary>
        public Dictionary<string, List<object>> BuildExpandedFieldNameMap()
        {
            Dictionary<string, List<object>> map = new Dictionary<string, List<object>>(StringComparer.OrdinalIgnoreCase);
            for (int index = 1; index <= FieldCount; index++)
            {
                object value = GetFieldValueByIndex(index);
                List<object> values = new List<object>();
                if (value is System.Collections.IEnumerable && !(value is string) && !(value is byte[]))
                    values.AddRange(((System.Collections.IEnumerable)value).Cast<object>());
                else if (value != null && !(value is DBNull))
                    values.Add(value);
                map[GetFieldName(index)] = values;
            }
            return map;
        }

        /// <summary>The field group of a field; -1 for none.</summary>
        public virtual int GetFieldGroup(string name) { return -1; }

        public virtual int GetFieldGroupByIndex(int index) { return -1; }

        public virtual List<int> GetFieldRowNumbersByIndex(int index) { return new List<int>(); }

        public virtual void SetFieldRows(string name, List<int> rows) { throw WER.NewNotSupportedException(); }

        /// <summary>Replaces the field's values with these, one by one.</summary>
        public virtual void SetExpandedFieldValues(string name, List<object> values)
        {
            RemoveField(name);
            AppendValue(name, values.ToArray());
        }
    }
}
