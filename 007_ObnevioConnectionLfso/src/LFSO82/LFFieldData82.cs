/*
 * Wraps an 8.2 field-data object so callers can read, set, append and remove field values by name
 * or by index, and can get or replace its template. Reads and writes go straight to COM accessors
 * such as get_Field and set_Field, and field types pass through Enum82 on the way out. Template
 * fields, the template and the bad-value collection come back as new wrappers that share this
 * instance's connection. Whether a field counts as a template field or an independent one depends
 * on the single supplemental-field flag.
 */
using Obnevio.Connection.Lfso;

using L_COR = Obnevio.Connection.Lfso.LFSO82;

namespace Obnevio.Connection.Lfso.LFSO82
{
    internal sealed class LFFieldData82 : LFFieldData
    {
        public LFFieldData82(LFSO82Lib.ILFFieldData fieldData, LFConnection conn) : base(fieldData, conn)
        {
        }

        private LFSO82Lib.ILFFieldData LFSO
        {
            get
            {
                return (LFSO82Lib.ILFFieldData)this.BackingObject;
            }
        }

        public override void AppendValue(string field, object newVal)
        {
            LFSO.AppendValue(field, newVal);
        }

        public override void AppendValue(string field, string value)
        {
            LFSO.AppendValue(field, value);
        }

        /// <summary>
        /// Builds a new collection wrapper on every read, so two reads give two distinct wrapper
        /// objects over whatever the backing object returns.
        /// </summary>
        public override Obnevio.Connection.Lfso.LFCollection<Obnevio.Connection.Lfso.LFErrorObject> BadFieldValues
        {
            get
            {
                return new LFCollection82<LFErrorObject>(this.LFSO.BadFieldValues, this.Connection);
            }
        }

        public override int FieldCount
        {
            get { return this.LFSO.FieldCount; }
        }

        /// <summary>
        /// Returns the raw object from the COM getter. GetFieldValueAsString asks the backing
        /// object for its own string form instead of converting the value here.
        /// </summary>
        public override object GetFieldValue(string field)
        {
            return this.LFSO.get_Field(field);
        }

        public override string GetFieldValueAsString(string field)
        {
            return this.LFSO.get_FieldAsString(field);
        }

        public override object GetFieldValueByIndex(int index)
        {
            return this.LFSO.get_FieldByIndex(index);
        }

        public override string GetFieldName(int index)
        {
            return this.LFSO.get_FieldName(index);
        }

        /// <summary>
        /// The name-based and index-based lookups both hand the raw 8.2 field type to
        /// Enum82.ParseFieldType, so both return the same neutral enum.
        /// </summary>
        public override LFFieldType GetFieldType(string field)
        {
            return Enum82.ParseFieldType(this.LFSO.get_FieldType(field));
        }

        public override LFFieldType GetFieldTypeByIndex(int index)
        {
            return Enum82.ParseFieldType(this.LFSO.get_FieldTypeByIndex(index));
        }

        /// <summary>
        /// Both overloads forward to set_Field unchanged, with no type check or conversion on this
        /// side.
        /// </summary>
        public override void SetFieldValue(string field, object fieldValue)
        {
            this.LFSO.set_Field(field, fieldValue);
        }

        public override void SetFieldValue(string field, string value)
        {
            this.LFSO.set_Field(field, value);
        }

        public override void Update()
        {
            this.LFSO.Update();
        }

        public override bool KeepOldValues
        {
            get
            {
                return LFSO.KeepOldValues;
            }
            set
            {
                LFSO.KeepOldValues = value;
            }
        }

        /// <summary>
        /// Each call wraps the backing field object in a new LFTemplateField82; the index or name
        /// is passed through unchanged.
        /// </summary>
        public override Obnevio.Connection.Lfso.LFTemplateField GetFieldObjectByIndex(int index)
        {
            return new LFTemplateField82(this.LFSO.get_FieldObjectByIndex(index), this.Connection);
        }

        public override Obnevio.Connection.Lfso.LFTemplateField GetFieldObjectByName(string fieldName)
        {
            return new LFTemplateField82(LFSO.get_FieldObject(fieldName), this.Connection);
        }

        public override void RemoveField(string field)
        {
            LFSO.RemoveField(field);
        }

        /// <summary>
        /// IsTemplateField and IsIndependentField are exact opposites built on one flag. A field
        /// for which get_IsSupplementalField returns true is independent, and any other field is a
        /// template field.
        /// </summary>
        public override bool IsTemplateField(string fieldName)
        {
            return !this.LFSO.get_IsSupplementalField(fieldName);
        }

        public override bool IsIndependentField(string fieldName)
        {
            return this.LFSO.get_IsSupplementalField(fieldName);
        }

        public override LFTemplate Template
        {
            get
            {
                // A null backing template maps to null; otherwise a new LFTemplate82 wrapper is
                // built on each read.
                return this.LFSO.Template == null ? null : new LFTemplate82(this.LFSO.Template, this.Connection);
            }
            set
            {
                if (value == null)
                {
                    this.LFSO.Template = null;
                }
                else
                {
                    // Unwraps the caller's wrapper to its COM object. The value must wrap an 8.2
                    // LFTemplate, or the cast throws InvalidCastException.
                    this.LFSO.Template = (LFSO82Lib.LFTemplate)value.BackingObject;
                }
            }
        }
    }
}
