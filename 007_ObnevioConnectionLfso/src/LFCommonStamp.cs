namespace Obnevio.Connection.Lfso
{
	/// <summary>
	/// Represents a Obnevio common stamp.
	/// </summary>
	public abstract class LFCommonStamp : LFObject
	{
		/// <summary>
		/// Initialize the object
		/// </summary>
		/// <param name="backingObject">The underlying COM object</param>
		/// <param name="conn">The connection associated with this object</param>
		protected LFCommonStamp(object backingObject, LFConnection conn) : base(backingObject, conn) { }

		#region Implementation


		/// <summary>
		/// Gets or sets the name of the stamp.
		/// </summary>
		public abstract string Name { get; set; }

		/// <summary>
		/// Gets the ID of the stamp.
		/// </summary>
		public abstract int  ID { get; }

		/// <summary>
		/// Typed as object because the shape of the value comes from the backing COM object. The
		/// Create and Update notes say Data can be a two-dimensional array, so check the runtime
		/// type before casting.
		/// </summary>
		public abstract object Data { get; set; }

		/// <summary>
		/// Read and write like Data. As with the other members, a change is saved only when Update
		/// is called.
		/// </summary>
		public abstract string Data1 { get; set; }

		/// <summary>
		/// Creates a common stamp in the repository. If CommonStamp member
		/// values are sets to NULL, the common stamp is created with a
		/// default value.
		/// <para>Note: In 8.3 the Data property becomes a two-dimensional array.</para>
		/// </summary>
		/// <param name="db">Database</param>
		/// <param name="name">Common stamp name</param>
		/// <param name="isPublic">Public common stamp</param>
		public abstract void Create(LFDatabase db, string name, bool isPublic);

		/// <summary>
		/// Saves any changes to the common stamp created using CommonStamp.Create method.
		/// <para>Note: In 8.3 the Data property becomes a two-dimensional array.</para>
		/// </summary>
		public abstract void Update();

		/// <summary>
		/// Indicates whether the common stamp is a custom common stamp.
		/// </summary>
		public abstract bool IsCustom { get;  }

		#endregion
	}
}
