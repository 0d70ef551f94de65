/*
 * Adapts an LFSO80Lib field-data object to the LFFieldData API. Values, names and types are read
 * from the wrapped object by field name or by index. Templates, template fields and bad-value
 * errors come back in new 80-series wrappers that share this connection. SetFieldValue,
 * AppendValue, RemoveField and the Template setter write to the wrapped object, and Update is
 * forwarded to the wrapped object's Update.
 */
using LFSO80Lib;
using Obnevio.Workflow;
namespace Obnevio.Connection.Lfso.LFSO80
{
	internal sealed class LFFieldData80 : LFFieldData
	{
		public LFFieldData80(LFSO80Lib.ILFFieldData fieldData, LFConnection conn) : base(fieldData, conn)
		{
		}

		private LFSO80Lib.ILFFieldData LFSO
		{
			get
			{
				return (LFSO80Lib.ILFFieldData)BackingObject;
			}
		}

		public override LFCollection<LFErrorObject> BadFieldValues
		{
			get
			{
				// Each read builds a new collection wrapper around the wrapped object's current
				// BadFieldValues.
				return new LFCollection80<LFErrorObject>(LFSO.BadFieldValues, Connection);
			}
		}
		public override int FieldCount
		{
			get
			{
				return LFSO.FieldCount;
			}
		}
		public override LFTemplate Template
		{
			get
			{
				// A null template from the library gives null here rather than a wrapper around
				// null.
				if (LFSO.Template != null)
				{
					return new LFTemplate80((LFSO80Lib.ILFTemplate)LFSO.Template, Connection);
				}
				return null;
			}
			set
			{
				// Null clears the template. Otherwise the raw BackingObject of the given wrapper
				// is assigned, so the wrapper itself is not stored.
				if (value == null)
				{
					LFSO.Template = null;
				}
				else
				{
					LFSO.Template = value.BackingObject;
				}
			}
		}

		/// <summary>
		/// KeepOldValues is fixed at false. Setting it throws the not-supported exception from WER,
		/// and callers can check SupportsKeepOldValues before trying.
		/// </summary>
		public override bool KeepOldValues { get { return false; } set { throw WER.NewNotSupportedException(); } }
		public override bool SupportsKeepOldValues { get { return false; } }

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
			// Enum80.ParseFieldType maps the library's field-type value onto LFFieldType.
			return Enum80.ParseFieldType(LFSO.get_FieldType(field));
		}
		public override LFFieldType GetFieldTypeByIndex(int index)
		{
			return Enum80.ParseFieldType(LFSO.get_FieldTypeByIndex(index));
		}

		public override void SetFieldValue(string field, object value)
		{
			LFSO.set_Field(field, value);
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
			// The library result is cast to ILFTemplateField, which throws InvalidCastException
			// for any other type. No null check is made before wrapping.
			return new LFTemplateField80((LFSO80Lib.ILFTemplateField)LFSO.get_FieldObjectByIndex(index), Connection);
		}

		public override LFTemplateField GetFieldObjectByName(string fieldName)
		{
			return new LFTemplateField80((LFSO80Lib.ILFTemplateField)LFSO.get_FieldObject(fieldName), Connection);
		}

		public override void RemoveField(string field)
		{
			LFSO.RemoveField(field);
		}

		/// <summary>
		/// Both IsTemplateField and IsIndependentField come from the single get_IsSupplementalField
		/// flag and always return opposite answers. A supplemental field counts as independent and
		/// not as a template field.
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
