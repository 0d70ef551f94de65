/*
 * Wraps an LFSO83Lib template, exposing its name, description, ID and field list. Field access by
 * index and by enumeration both cast the COM item to ILFTemplateField and wrap it in a new
 * LFTemplateField83, so the same field read twice gives two separate wrappers. The cast throws
 * InvalidCastException for an item that does not implement the interface.
 */
namespace Obnevio.Connection.Lfso.LFSO83
{
	internal sealed class LFTemplate83 : Obnevio.Connection.Lfso.LFTemplate
	{
		public LFTemplate83( global::LFSO83Lib.ILFTemplate template, Obnevio.Connection.Lfso.LFConnection conn ) : base( template, conn )
		{
		}

		private global::LFSO83Lib.ILFTemplate LFSO
		{
			get
			{
				return (global::LFSO83Lib.ILFTemplate)this.BackingObject;
			}
		}

		public override int Count
		{
			get
			{
				return this.LFSO.Count;
			}
		}

		public override string Description
		{
			get
			{
				return this.LFSO.Description;
			}
			set
			{
				this.LFSO.Description = value;
			}
		}

		public override int ID
		{
			get
			{
				return this.LFSO.ID;
			}
		}

		public override string Name
		{
			get
			{
				return this.LFSO.Name;
			}
			set
			{
				this.LFSO.Name = value;
			}
		}

		public override Obnevio.Connection.Lfso.LFTemplateField this[int index]
		{
			get
			{
				return new Obnevio.Connection.Lfso.LFSO83.LFTemplateField83((global::LFSO83Lib.ILFTemplateField)this.LFSO[index], this.Connection);
			}
		}

		public override System.Collections.Generic.IEnumerator<Obnevio.Connection.Lfso.LFTemplateField> GetEnumerator()
		{
			foreach (object item in this.LFSO)
				yield return new Obnevio.Connection.Lfso.LFSO83.LFTemplateField83((global::LFSO83Lib.ILFTemplateField)item, this.Connection);
		}
	}
}
