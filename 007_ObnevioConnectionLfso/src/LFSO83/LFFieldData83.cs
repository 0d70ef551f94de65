using System;

namespace Obnevio.Connection.Lfso.LFSO83
{
	/// <summary>
	/// Exposes methods and properties for manipulating field data for an entry object.
	/// </summary>
	/// <example>
	/// The following example retrieves an entry's fields and updates the
	/// field values.
	/// <code>
	/// // First, get the field values from the fixed-length data fields added in steps 2 and 3.
	/// // "LongTextField" is a usercode field. "Lfmultistr80Field" is a restricted string field.
	/// // "DocNumber" is the document number field.
	/// // get the FieldsRequest for fields you want in one call
	/// 
	/// string[] fieldArray = new string[] { "LongTextField", "Lfmultistr80Field", "DocNumber" };
	/// LFFieldsRequest83 request = LFFieldsRequest83.Create(0, 256, fieldArray);
	/// 
	/// LFEntry83 lfEntry = null;
	///
	/// if ((lfEntry.EntryType == LFEntryType83.ShortCut) || (lfEntry.EntryType == LFEntryType83.DocLink))
	///		throw new ArgumentException("Entry must not be a shortcut or doclink");
	///
	/// try
	/// {
	/// 	LFFieldData83 fieldData = lfEntry.PreloadFields(request);
	///
	///		// print out all the fields
	///		for (int index = 0; index &lt; fieldData.FieldCount; index++)
	///			// ToString method dumps out the field name and the field value
	///			Console.WriteLine(fieldData.GetFieldValueByIndex(index));		
	///		
	/// 	// set the fields from the values retrieved above to ensure
	/// 	// the stored field values are as desired
	/// 	fieldData.SetFieldValue("LongTextField", fieldData.GetFieldValue("LongTextField"));
	/// 	fieldData.SetFieldValue("Lfmultistr80Field", fieldData.GetFieldValue("Lfmultistr80Field"));
	/// 	fieldData.SetFieldValue("DocNumber", fieldData.GetFieldValue("DocNumber"));
	///
	/// 	// set field values to update, in this case the date and username text
	/// 	fieldData.SetFieldValue("LongTextField", "Date and USER");
	/// 	fieldData.SetFieldValue("Lfmultistr80Field", "1234567890-1234");
	/// 	fieldData.SetFieldValue("DocNumber", "DOC001");
	///
	/// 	// optionally clear the statck if batching requests
	/// 	fieldData.KeepOldValues = true;
	/// 	// update the entry with updated field values
	/// 	fieldData.Update();
	/// }
	/// catch (Exception exc)
	/// {
	///		 Console.WriteLine("error updating field data " + exc);
	/// }
	/// </code>
	/// </example>
	/// <seealso cref="LFFieldData83"/>
	internal sealed class LFFieldData83 : LFFieldData
	{
		/// <summary>
		/// Wraps 8.3 field data; every member forwards to the COM object, so values and errors come
		/// from it unchanged.
		/// </summary>
		public LFFieldData83(LFSO83Lib.ILFFieldData fieldData, LFConnection conn)
			: base(fieldData, conn)
		{
		}

		private LFSO83Lib.ILFFieldData LFSO
		{
			get { return (LFSO83Lib.ILFFieldData)BackingObject; }
		}

		#region Public Properties

		/// <summary>
		/// Provides information about the field values assigned to an entry when an error occurs.
		/// </summary>
		/// <remarks>Each error in the returned collection represents an error
		/// that occurs while parsing field values for an updated entry. For example,
		/// Only a Restricted string field may be given invalid (or partial) data, but
		/// have complete data.</remarks>
		/// <example>
		/// See sample code for the <see cref="LFErrorObject83"/> class.
		/// </example>
		public override LFCollection<LFErrorObject> BadFieldValues
		{
			get
			{
				// A new collection wrapper is built on every read; keep a reference when looping,
				// rather than reading the property again for each index.
				return new LFCollection83<LFErrorObject>(LFSO.BadFieldValues, this.Connection);
			}
		}

		/// <summary>
		/// Gets the number of fields assigned to an entry.
		/// </summary>
		public override int FieldCount
		{
			get { return LFSO.FieldCount; }
		}

		/// <summary>
		/// Gets or sets whether field values should be reset before the next field data update occurs.
		/// </summary>
		public override bool KeepOldValues
		{
			get { return LFSO.KeepOldValues; }
			set { LFSO.KeepOldValues = value; }
		}

		/// <summary>
		/// Gets the <see cref="LFTemplate83">template</see> associated with the current entry.
		/// </summary>
		public override LFTemplate Template
		{
			get
			{
				// The COM Template property is read twice here; a null template gives null instead
				// of a wrapper around null.
				if (LFSO.Template != null)
				{
					return new LFTemplate83(LFSO.Template, this.Connection);
				}
				return null;
			}
			set
			{
				// Null clears the template; any other value must wrap an 8.3 LFTemplate, or the
				// cast throws.
				if (value == null)
				{
					LFSO.Template = null;
					return;
				}
				LFSO.Template = (LFSO83Lib.LFTemplate)value.BackingObject;
			}
		}

		#endregion // Public Properties

		#region Public Methods

		/// <summary>
		/// Appends data to the end of a field value currently assigned to an entry.
		/// </summary>
		/// <param name="field">The field name.</param>
		/// <param name="newVal">The field values to append, converted to a <see cref="Object"/>.</param>
		public override void AppendValue(string field, object newVal)
		{
			// The object overload passes the value to COM as given; converting it to the field's
			// type is left to the COM object.
			LFSO.AppendValue(field, newVal);
		}

		/// <summary>
		/// Appends String data to the end of field value currently assigned to an entry.
		/// </summary>
		/// <param name="field">The field name.</param>
		/// <param name="value">The field values to append.</param>
		public override void AppendValue(string field, string value)
		{
			LFSO.AppendValue(field, value);
		}

		/// <summary>
		/// Gets value of the field marked by the specified field name.
		/// </summary>
		/// <param name="field">The name of a field. This method does not support using a number to designate a field.</param>
		/// <returns>The value of the specified field as a <see cref="Object"/> value.</returns>
		/// <exception cref="LFException83">Either the field is not defined for the entry or there exists no value for the field yet.</exception>
		public override object GetFieldValue(string field)
		{
			// Only field names are accepted; getting a field by number goes through
			// GetFieldValueByIndex.
			return LFSO.get_Field(field);
		}

		/// <summary>
		/// Gets value of the field marked by the specified field name.
		/// </summary>
		/// <param name="field">The name or number of a field. This on overload supports retrieving a field by its name or number.</param>
		/// <returns>The value of the specified field as a <see cref="string"/> value.</returns>
		/// <seealso cref="LFException83">Either the field is not defined for the entry or there exists no value for the field yet.</seealso>
		public override string GetFieldValueAsString(string field)
		{
			return LFSO.get_FieldAsString(field);
		}

		/// <summary>
		/// Gets value of the field marked by the specified field name or index.
		/// </summary>
		/// <param name="index">The name or number of a field. You can use the <see cref="LFFieldData83.IsTemplateField"/> property to tell if a certain index falls within a template field.
		/// The value of index ranges from 1 to the FieldCount. This overload supports retrieving a field value by its index number.</param>
		/// <returns>The value of the specified field as <see cref="Object"/>.</returns>
		/// <exception cref="LFException83">An error occurred while attempting to get the requested field value. 
		/// Either the field is not defined for the entry or there exists no value for the field yet.</exception>
		public override object GetFieldValueByIndex(int index)
		{
			// Indexes here are passed to COM unchanged; the documented range is 1 to FieldCount,
			// not 0-based.
			return LFSO.get_FieldByIndex(index);
		}

		/// <summary>
		/// Gets the field name of the field marked by the specified field index.
		/// </summary>
		/// <param name="index">The number of a field. You can use the <see cref="LFFieldData83.IsTemplateField"/> property to tell is a certain index falls
		/// within a template field.
		/// The value of index ranges from 1 to the FieldCount. This overload support retrieving a field
		/// name by its index number.</param>
		/// <returns>The field names.</returns>
		/// <seealso cref="LFFieldData83.IsTemplateField"/>
		public override string GetFieldName(int index)
		{
			// Uses the same 1-based indexing as GetFieldValueByIndex.
			return LFSO.get_FieldName(index);
		}

		/// <summary>
		/// Gets an <see cref="LFFieldType83"/> value indicating the field type for the specified field name.
		/// </summary>
		/// <param name="field">The name of the field. To retrieve a field by its number, use the other overload;
		/// GetFieldType(index).</param>
		/// <returns>The field type identifying the type of field the specified field is.</returns>
		public override LFFieldType GetFieldType(string field)
		{
			// Converts the 8.3 field type into the common LFFieldType enum.
			return LFSO.get_FieldType(field).ParseFieldType();
		}

		/// <summary>
		/// Gets an <see cref="LFFieldType83"/> value indicating the field type for the specified field index.
		/// </summary>
		/// <param name="index">The number of a field.</param>
		/// <returns>The field type base on an index number.</returns>
		public override LFFieldType GetFieldTypeByIndex(int index)
		{
			return LFSO.get_FieldTypeByIndex(index).ParseFieldType();
		}

		/// <summary>
		/// Sets the value of a field to the specified value.
		/// </summary>
		/// <param name="field">The name of the field. To retrieve a field by its number, use the other overload;
		/// GetFieldValue(index).</param>
		/// <param name="fieldValue">The value of the field as an <see cref="Object"/> obtained via either the <see cref="LFFieldData83.GetFieldValue(string)"/> method or the
		/// <see cref="LFFieldData83.GetFieldValueByIndex(int)"/> method.</param>
		public override void SetFieldValue(string field, object fieldValue)
		{
			// The value only changes in the local cache here; it reaches the repository on Update,
			// where errors are raised and BadFieldValues is filled.
			LFSO.set_Field(field, fieldValue);
		}

		/// <summary>
		/// Sets the value of a field to the specified value.
		/// </summary>
		/// <param name="field">The name of the field. To retrieve a field by its number, use the other overload;
		/// GetFieldValue(index).</param>
		/// <param name="value">The value of the field as a <see cref="string"/> value obtained via either the <see cref="LFFieldData83.GetFieldValueAsString(string)"/> method or the
		/// <see cref="LFFieldData83.GetFieldValueByIndex(int)"/> method.</param>
		public override void SetFieldValue(string field, string value)
		{
			LFSO.set_Field(field, value);
		}

		/// <summary>
		/// Updates the field values on the repository.
		/// </summary>
		public override void Update()
		{
			// Sends all pending set and append changes in a single call; a failure fills
			// BadFieldValues.
			LFSO.Update();
		}

		/// <summary>
		/// Return the field object associated with the provided field index.
		/// </summary>
		/// <param name="index">The index of the template or supplemental field to return.</param>
		/// <returns>A <see cref="LFTemplateField83"/> object representing the field at the provided index.</returns>
		public override LFTemplateField GetFieldObjectByIndex(int index)
		{
			// No null check is made: whatever the COM call returns is wrapped directly.
			return new LFTemplateField83(LFSO.get_FieldObjectByIndex(index), this.Connection);
		}

		/// <summary>
		/// Returns the field object associated with the provided field name.
		/// </summary>
		/// <param name="fieldName">The name of the template or supplemental field to return.</param>
		/// <returns>A <see cref="LFTemplateField83"/> object representing the field with the provided name.</returns>
		public override LFTemplateField GetFieldObjectByName(string fieldName)
		{
			return new LFTemplateField83(LFSO.get_FieldObject(fieldName), this.Connection);
		}

		/// <summary>
		/// Removes an entry's supplemental fields from the local field data cache.
		/// </summary>
		/// <param name="field">The name of the field to remove.</param>
		public override void RemoveField(string field)
		{
			LFSO.RemoveField(field);
		}

		/// <summary>
		/// Determines whether the field name specified is a template (that is, predefined) field.
		/// </summary>
		/// <param name="fieldName">The field name.</param>
		/// <returns><c>true</c> if the field is a template field; otherwise, <c>false</c>.</returns>
		public override bool IsTemplateField(string fieldName)
		{
			// A template field is taken to be any field that is not supplemental, so a name that
			// is neither still gives whatever the COM call reports, inverted.
			return !LFSO.get_IsSupplementalField(fieldName);
		}

		/// <summary>
		/// Determines whether the specified field is not a template (that is, predefined) field.
		/// </summary>
		/// <param name="fieldName">The field name.</param>
		/// <returns><c>true</c> if the field is not a template field; otherwise, <c>false</c>.</returns>
		public override bool IsIndependentField(string fieldName)
		{
			// This is the exact inverse of IsTemplateField.
			return LFSO.get_IsSupplementalField(fieldName);
		}

		#endregion // Public Methods
	}
}
