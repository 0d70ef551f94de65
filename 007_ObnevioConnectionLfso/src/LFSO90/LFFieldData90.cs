/*
 * Wraps an LFSO90Lib field-data object. Field values, names and types are read and written by name
 * or index through the backing object, and field types pass through Enum90.ParseFieldType.
 * Template, template-field and bad-value objects are wrapped on the way out. Setters and append
 * methods change the backing object, and Update forwards to the backing Update.
 */
using LFSO90Lib;

namespace Obnevio.Connection.Lfso.LFSO90
{
    internal sealed class LFFieldData90 : LFFieldData
    {
        public LFFieldData90(LFSO90Lib.ILFFieldData fieldData, LFConnection conn) : base(fieldData, conn)
        {
        }

        private LFSO90Lib.ILFFieldData LFSO
        {
            get { return (LFSO90Lib.ILFFieldData)BackingObject; }
        }

        public override Obnevio.Connection.Lfso.LFCollection<LFErrorObject> BadFieldValues
        {
            // A new LFCollection90 wrapper is created on each read.
            get { return new LFCollection90<LFErrorObject>(LFSO.BadFieldValues, this.Connection); }
        }

        public override int FieldCount
        {
            get { return LFSO.FieldCount; }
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

        public override Obnevio.Connection.Lfso.LFTemplate Template
        {
            // The backing Template is read twice, once for the null test and once for the wrapper.
            // A null template maps to null.
            get { return LFSO.Template != null ? new LFTemplate90(LFSO.Template, this.Connection) : null; }
            set
            {
                // Null clears the backing template. Any other value must wrap an
                // LFSO90Lib.LFTemplate, or the cast throws InvalidCastException.
                if (value == null)
                {
                    LFSO.Template = null;
                    return;
                }
                LFSO.Template = (LFSO90Lib.LFTemplate)value.BackingObject;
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

        public override object GetFieldValue(string field)
        {
            return LFSO.get_Field(field);
        }

        public override string GetFieldValueAsString(string field)
        {
            return LFSO.get_FieldAsString(field);
        }

        public override object GetFieldValueByIndex(int index)
        {
            return LFSO.get_FieldByIndex(index);
        }        

        public override string GetFieldName(int index)
        {
            return LFSO.get_FieldName(index);
        }

        public override LFFieldType GetFieldType(string field)
        {
            // Enum90.ParseFieldType converts the backing field type to LFFieldType, and the
            // by-index variant uses the same conversion.
            return Enum90.ParseFieldType(LFSO.get_FieldType(field));
        }

        public override LFFieldType GetFieldTypeByIndex(int index)
        {
            return Enum90.ParseFieldType(LFSO.get_FieldTypeByIndex(index));
        }

        public override void SetFieldValue(string field, object fieldValue)
        {
            LFSO.set_Field(field, fieldValue);
        }

        public override void SetFieldValue(string field, string value)
        {
            LFSO.set_Field(field, value);
        }

        public override void Update()
        {
            LFSO.Update();
        }

        public override LFTemplateField GetFieldObjectByIndex(int index)
        {
            // Each call builds a new LFTemplateField90 around the backing field object.
            return new LFTemplateField90(LFSO.get_FieldObjectByIndex(index), this.Connection);
        }

        public override LFTemplateField GetFieldObjectByName(string fieldName)
        {
            return new LFTemplateField90(LFSO.get_FieldObject(fieldName), this.Connection);
        }

        public override void RemoveField(string field)
        {
            LFSO.RemoveField(field);
        }

        /// <summary>
        /// Both checks are derived from get_IsSupplementalField and are complements: a supplemental
        /// field counts as independent and any other field as a template field, so exactly one of
        /// the two returns true for a given name.
        /// </summary>
        public override bool IsTemplateField(string fieldName)
        {
            return !LFSO.get_IsSupplementalField(fieldName);
        }

        public override bool IsIndependentField(string fieldName)
        {
            return LFSO.get_IsSupplementalField(fieldName);
        }
    }
}
