namespace Obnevio.Connection.Lfso.LFSO83
{
	/// <summary>
	/// Provides access to methods and properties that are actually calls on the entry's field data or template objects. Can be used to preload field data.
	/// </summary>
	internal sealed class LFHasTemplate83 : LFObject, ILFHasTemplate
	{
		public LFHasTemplate83(LFSO83Lib.ILFHasTemplate hasTemplate, LFConnection conn)
			: base(hasTemplate, conn)
		{
		}

		/// <summary>
		/// Hides the base LFSO so the backing object is seen as ILFHasTemplate.
		/// </summary>
		private new LFSO83Lib.ILFHasTemplate LFSO
		{
			get { return (LFSO83Lib.ILFHasTemplate)BackingObject; }
		}

		#region Public Properties

		/// <summary>
		/// Gets the <see cref="LFFieldData83">LFFieldData</see> object associated with the current LFHasTemplate object.
		/// </summary>
		public LFFieldData FieldData
		{
			// Each read wraps the COM FieldData in a new LFFieldData83.
			get { return new LFFieldData83(LFSO.FieldData, this.Connection); }
		}

		/// <summary>
		/// Gets the <see cref="LFTemplate83">LFTemplate</see> object associated with the current LFHasTemplate object.
		/// </summary>
		public LFTemplate Template
		{
			get
			{
				if (LFSO.Template != null)
				{
					return new LFTemplate83(LFSO.Template, this.Connection);
				}
				return null;
			}
		}

		#endregion // Public Properties

		#region Public Methods

		/// <summary>
		/// Preloads entry's all field data in the first server request.
		/// </summary>
		/// <returns>the <see cref="LFFieldData83">LFFieldData</see> object returned by the method.</returns>
		/// <remarks>Creating this cache before checking out, checking in, and locking might improve performance.</remarks>
		public LFFieldData PreloadFields()
		{
			// Passing true asks COM for field data that loads all fields in the first request.
			return new LFFieldData83(LFSO.get_FieldDataEx(true), this.Connection);
		}
		#endregion // Public Methods
	}
}
