namespace Obnevio.Connection.Lfso.LFSO83
{
	/// <summary>
	/// Encapsulates details about an error that has occurred.
	/// </summary>
	/// <remarks>You can retrieve an <see cref="LFErrorObject83"/> instance
	/// from the <see cref="LFFieldData83.BadFieldValues"/> property when an error occurs
	/// while setting field values or updating an entry's field values.<para>
	/// </para><para>
	/// It can be used to determine what error occured so that you can retry
	/// the operation. For example, Only a Restricted string field may be given invalid
	/// (or partial) data, but you may have complete data.</para>
	/// </remarks>
	/// <example>
	/// The following example sets the field value for a Restricted field to an invalid
	/// value and then tries to correct the field value when the error is caught.
	/// <code>
	/// // Assuming that we have a repository entry and a Restricted
	/// // string field was defined in its template...
	///
	/// LFEntry83 document;
	///
	/// // First, set the field value of the Restricted field to an invalid value.
	/// string restrictedField = "AccountID";
	/// object restrictedFieldValue = "Prefix-1990";
	/// document.FieldData.SetFieldValue(restrictedField, restrictedFieldValue);
	///
	/// try
	/// {
	/// 	// Assume that the Restricted string field has a mask of "__-####-###",
	/// 	// so the value "Prefix-1990" does no match this pattern...
	///		
	/// 	// Now, update the entry. This is when the error is actually thrown...
	/// 	_document.FieldData.Update();
	/// }
	/// catch (LFException83 ex)
	/// {
	///		// If any errors occurred while updating, try them again.
	/// 	if (ex.HasError)
	/// 	{
	/// 		int i = 0;
	/// 		while (!_document.FieldData.BadFieldValues[i].IsEmpty)
	/// 		{
	/// 			LFErrorObject83 error = _document.FieldData.BadFieldValues[i];
	///		
	/// 			// Assign the error's partial string field value with
	/// 			// a corrected complete start field value...
	/// 			document.FieldData.SetFieldValue(error.ObjectName, "Prefix-1990-121");
	///			
	/// 			// Update the field that caused the error...
	/// 			document.FieldData.Update();
	/// 			i++;
	/// 		}
	/// 	}
	/// }
	/// </code>
	/// </example>
	/// <seealso cref="LFFieldData83.BadFieldValues"/>
	internal sealed class LFErrorObject83 : LFErrorObject
	{
		/// <summary>
		/// Wraps one entry from LFFieldData83.BadFieldValues; the backing object must implement
		/// ILFErrorObject.
		/// </summary>
		public LFErrorObject83(LFSO83Lib.ILFErrorObject errorObject, LFConnection conn)
			: base(errorObject, conn)
		{
		}

		private LFSO83Lib.ILFErrorObject LFSO
		{
			get { return (LFSO83Lib.ILFErrorObject)BackingObject; }
		}

		#region Public Properties

		// documented in base
		public override int ErrorCode
		{
			// The error code, error string and object name are read live from the COM object on
			// every access.
			get { return LFSO.ErrorCode; }
		}

		// documented in base
		public override string ErrorString
		{
			get { return LFSO.ErrorString; }
		}

		// documented in base
		public override string ObjectName
		{
			get { return LFSO.ObjectName; }
		}

		#endregion // Public Properties
	}
}
