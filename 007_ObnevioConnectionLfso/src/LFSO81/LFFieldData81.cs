/*
 * Adapts the field values of an LFSO81 object to the LFFieldData base. Values are read and written
 * by field name or index through the backing object's get_ and set_ accessors, and field types are
 * translated with ParseFieldType. Templates, template fields and bad values are wrapped in their
 * 81-level adapters. SetFieldValue, AppendValue, RemoveField and the Template setter all act on
 * the backing object, and Update is forwarded to it.
 */
namespace Obnevio.Connection.Lfso.LFSO81
{
    #region Using Statements


    #endregion Using Statements

    internal sealed class LFFieldData81 : LFFieldData
    {
        #region Constructors

        public LFFieldData81(LFSO81Lib.ILFFieldData fieldData, LFConnection conn)
            : base(fieldData, conn)
        {
        }

        #endregion Constructors

        #region Properties

        private LFSO81Lib.ILFFieldData LFSO
        {
            get { return (LFSO81Lib.ILFFieldData)this.BackingObject; }
        }

        /// <summary>
        /// A new collection wrapper is built on each read, and its items are exposed as
        /// LFErrorObject.
        /// </summary>
        public override LFCollection<LFErrorObject> BadFieldValues
        {
            get { return new LFCollection81<LFErrorObject>(this.LFSO.BadFieldValues, this.Connection); }
        }

        public override bool KeepOldValues
        {
            get { return this.LFSO.KeepOldValues; }
            set { this.LFSO.KeepOldValues = value; }
        }

        public override int FieldCount
        {
            get { return this.LFSO.FieldCount; }
        }

        /// <summary>
        /// Null maps to null in both directions. The getter reads the backing Template property
        /// twice, once to test it and once to wrap it.
        /// </summary>
        public override LFTemplate Template
        {
            get
            {
                if (this.LFSO.Template != null)
                    return new LFTemplate81(this.LFSO.Template, this.Connection);
                else
                    return null;
            }

            set
            {
                // A non-null template must carry an LFSO81Lib.LFTemplate as its backing object,
                // otherwise the cast throws InvalidCastException.
                if (value == null)
                    this.LFSO.Template = null;
                else
                    this.LFSO.Template = (LFSO81Lib.LFTemplate)value.BackingObject;
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Both overloads forward to the same backing call; the compiler picks the string overload
        /// when the argument is typed as string.
        /// </summary>
        public override void AppendValue(string field, object newVal)
        {
            this.LFSO.AppendValue(field, newVal);
        }

        public override void AppendValue(string field, string value)
        {
            this.LFSO.AppendValue(field, value);
        }

        public override object GetFieldValue(string field)
        {
            return this.LFSO.get_Field(field);
        }

        public override string GetFieldValueAsString(string field)
        {
            return this.LFSO.get_FieldAsString(field);
        }

        /// <summary>
        /// The index is passed through unchanged, so its base is whatever the backing object uses.
        /// </summary>
        public override object GetFieldValueByIndex(int index)
        {
            return this.LFSO.get_FieldByIndex(index);
        }

        public override string GetFieldName(int index)
        {
            return this.LFSO.get_FieldName(index);
        }

        public override LFFieldType GetFieldType(string field)
        {
            return this.LFSO.get_FieldType(field).ParseFieldType();
        }

        public override LFFieldType GetFieldTypeByIndex(int index)
        {
            return this.LFSO.get_FieldTypeByIndex(index).ParseFieldType();
        }

        public override void SetFieldValue(string field, object value)
        {
            this.LFSO.set_Field(field, value);
        }

        public override void SetFieldValue(string field, string value)
        {
            this.LFSO.set_Field(field, value);
        }

        public override void Update()
        {
            this.LFSO.Update();
        }

        public override LFTemplateField GetFieldObjectByIndex(int index)
        {
            return new LFTemplateField81(this.LFSO.get_FieldObjectByIndex(index), this.Connection);
        }

        public override LFTemplateField GetFieldObjectByName(string fieldName)
        {
            return new LFTemplateField81(this.LFSO.get_FieldObject(fieldName), this.Connection);
        }

        public override void RemoveField(string field)
        {
            this.LFSO.RemoveField(field);
        }

        /// <summary>
        /// IsTemplateField returns the negation of get_IsSupplementalField, and IsIndependentField
        /// returns that value directly, so each reports the opposite of the other for the same
        /// name.
        /// </summary>
        public override bool IsTemplateField(string fieldName)
        {
            return !this.LFSO.get_IsSupplementalField(fieldName);
        }

        public override bool IsIndependentField(string fieldName)
        {
            return this.LFSO.get_IsSupplementalField(fieldName);
        }
        #endregion
    }
}
