using System;
using Obnevio.ComponentModel;
using Obnevio.Connection.Lfso.LFSO90;

namespace Obnevio.Connection.Lfso
{
	/// <summary>
	/// An LFTemplateField is the building block of a <see cref="Obnevio.Connection.Lfso.LFTemplate"/>.
	/// </summary>
	public abstract class LFTemplateField : LFObject
	{
		/// <summary>
		/// Gets the count.
		/// </summary>
		/// <value>The count.</value>
		public abstract int Count { get; }

		/// <summary>
		/// Gets the default value of the field.
		/// </summary>
		/// <value>The default value of the field.</value>
		public abstract object Default { get; }

		/// <summary>
		/// Gets the ID.
		/// </summary>
		/// <value>The ID.</value>
		public abstract int ID { get; }

		/// <summary>
		/// Gets or sets a value indicating whether [multi valued].
		/// </summary>
		/// <value><c>true</c> if [multi valued]; otherwise, <c>false</c>.</value>
		public abstract bool MultiValued { get; set; }

		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		/// <value>The name.</value>
		public abstract string Name { get; set; }

		/// <summary>
		/// Gets or sets the regex.
		/// </summary>
		/// <value>The regex.</value>
		public abstract string Regex { get; set; }

		/// <summary>
		/// Gets or sets the regex error.
		/// </summary>
		/// <value>The regex error.</value>
		public abstract string RegexError { get; set; }

		/// <summary>
		/// Gets or sets whether the field is required.
		/// </summary>
		/// <value><c>true</c> if required; otherwise, <c>false</c>.</value>
		public abstract bool Required { get; set; }

		/// <summary>
		/// Gets or sets the size.
		/// </summary>
		/// <value>The size.</value>
		public abstract int Size { get; set; }

		/// <summary>
		/// Gets or sets the type.
		/// </summary>
		/// <value>The type.</value>
		public abstract LFFieldType Type { get; set; }

		/// <summary>
		/// Updates this instance.
		/// </summary>
		public abstract void Update();

		/// <summary>
		/// Clears the list.
		/// </summary>
		public abstract void ClearList();

		/// <summary>
		/// Removes the field at the specified index.
		/// </summary>
		/// <param name="index">The index.</param>
		public abstract void RemoveListItem(int index);

		/// <summary>
		/// Appends the specified new val.
		/// </summary>
		/// <param name="newVal">The new val.</param>
		public abstract void Append(string newVal);

		/// <summary>
		/// Deletes this instance.
		/// </summary>
		public abstract void Delete();

		/// <summary>
		/// Gets the <see cref="System.String"/> with the specified index.
		/// </summary>
		/// <param name="index">The index.</param>
		/// <value></value>
		public abstract string this[int index] { get; set; }

		/// <summary>
		/// Validates the regex.
		/// </summary>
		/// <param name="stringToValidate">The string to validate.</param>
		/// <returns></returns>
		public abstract bool ValidateRegex(string stringToValidate);

		/// <summary>
		/// Creates the specified name.
        /// </summary>
		/// <param name="name">The name.</param>
		/// <param name="fieldType">Type of the field.</param>
		/// <param name="autoRename">if set to <c>true</c> [auto rename].</param>
		public abstract void Create(string name, LFFieldType fieldType, bool autoRename);

		/// <summary>
		/// Initializes a new instance of the <see cref="LFTemplateField"/> class.
		/// </summary>
		/// <param name="backingObject">The object that is wrapped by this class.</param>
		/// <param name="connection">The connection that this object is associated with.</param>
		protected LFTemplateField(object backingObject, LFConnection connection) : base(backingObject, connection) { }

		/// <summary>
		/// Determines if values can be created for this field.
		/// </summary>
		/// <value></value>
		public virtual bool CanCreateValues
		{
			// The base permits creating values for every field. Subclasses override this to
			// restrict it.
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Determines if values can be edited for this field.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance can edit values; otherwise, <c>false</c>.
		/// </value>
		public virtual bool CanEditValues
		{
			// The base permits editing values for every field. Subclasses override this to
			// restrict it.
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Gets the type of the field.
		/// </summary>
		/// <returns>The field type.</returns>
		public FieldType GetFieldType()
		{
			// This mapping is not name-for-name. LFFieldType.Number becomes FieldType.String, Long
			// becomes Number and Short becomes Integer. Callers branch on the returned FieldType,
			// so changing a case changes how those fields are handled.
			switch (this.Type)
			{
				case LFFieldType.List:
					return FieldType.List;
				case LFFieldType.Number:
					return FieldType.String;
				case LFFieldType.Long:
					return FieldType.Number;
				case LFFieldType.Short:
					return FieldType.Integer;
				case LFFieldType.Date:
					return FieldType.Date;
				case LFFieldType.DateTime:
					return FieldType.DateTime;
				case LFFieldType.Time:
					return FieldType.Time;
				case LFFieldType.Blob:
					return FieldType.Blob;
				// Any LFFieldType without a case yields FieldType.Unknown rather than throwing.
				default:
					return FieldType.Unknown;
			}
		}

		/// <summary>
		/// Validates the value for a masked field.
		/// </summary>
		/// <param name="fieldType">The type of the field.</param>
		/// <param name="fieldSize">The size of the field.</param>
		/// <param name="regex">The regex.</param>
		/// <param name="value">The value to validate.</param>
		/// <returns>True if the value is valid.</returns>
		public static bool ValidateMaskedField(LFFieldType fieldType, int fieldSize, string regex, string value)
		{
			// This builds a standalone LFSO90 template field that is not tied to any connection or
			// server object. It always uses the 9.0 library, whatever version the caller's
			// connection uses, so the method can stay static.
			LFSO90Lib.LFTemplateFieldClass wTemplateField = new LFSO90Lib.LFTemplateFieldClass();
			// Type and size are copied onto the new object before validating. That way
			// ValidateRegex runs with the caller's field settings, not the defaults of a new
			// template field.
			wTemplateField.Type = Enum90.ParseFieldType(fieldType);
			wTemplateField.Size = fieldSize;
			wTemplateField.Regex = regex;
			// The regex set just above is the mask. The result is whatever the COM object's
			// ValidateRegex reports for the value.
			return wTemplateField.ValidateRegex(value);
		}
	}
}
