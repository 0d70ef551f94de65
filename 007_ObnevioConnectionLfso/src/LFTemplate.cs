using System.Collections.Generic;

namespace Obnevio.Connection.Lfso
{
	/// <summary>
	/// LFTemplate encapsulates field templates on the Server.
	/// </summary>
	public abstract class LFTemplate : LFObject, IEnumerable<LFTemplateField>
	{
		/// <summary>
		/// Gets the number of fields that compose the template.
		/// </summary>
		/// <value>The number of fields that compose the template.</value>
		public abstract int Count { get; }

		/// <summary>
		/// Gets or sets the description of the template.
		/// </summary>
		/// <value>The description of the template.</value>
		public abstract string Description { get; set; }

		/// <summary>
		/// Gets the unique ID that identifies the template to the server.
		/// </summary>
		/// <value>The unique ID that identifies the template to the server.</value>
		public abstract int ID { get; }

		/// <summary>
		/// Gets or sets the name of the template.
		/// </summary>
		/// <value>The name of the template.</value>
		public abstract string Name { get; set; }

		/// <summary>
		/// Gets the <see cref="T:Obnevio.Connection.Lfso.LFTemplateField"/> with the specified index.
		/// </summary>
		/// <param name="index">The index.</param>
		/// <value></value>
		public abstract LFTemplateField this[int index] { get; }

		/// <summary>
		/// Gets an enumerator.
		/// </summary>
		/// <returns></returns>
		public abstract IEnumerator<LFTemplateField> GetEnumerator();

		/// <summary>
		/// Initializes a new instance of the <see cref="LFTemplate"/> class.
		/// </summary>
		/// <param name="backingObject">The object that is wrapped by this class.</param>
		/// <param name="connection">The connection that this object is associated with.</param>
		protected LFTemplate(object backingObject, LFConnection connection)
			: base(backingObject, connection) { }

		#region IEnumerable Members

		/// <summary>
		/// This forwards to the typed enumerator so the non-generic interface yields the same
		/// LFTemplateField sequence. There is only one enumeration path to keep in sync.
		/// </summary>
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		#endregion

		/// <summary>
		/// Gets the field group id.
		/// </summary>
		/// <param name="name">The name of the field group.</param>
		/// <returns>The field group id, or -1 for an undefined FieldGroup.</returns>
		public virtual int GetFieldGroupId(string name)
		{
			// The base never looks the name up. It returns -1 for every input, including null or
			// empty, until a subclass overrides this. Callers must treat -1 as "no such field
			// group".
			return -1;
		}
	}
}
