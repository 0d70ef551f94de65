namespace Obnevio.Connection.Lfso.LFSO82
{
	/// <summary>
	/// Template adapter exposing its fields through the common field wrapper.
	/// </summary>
	internal sealed class LFTemplate82 : Obnevio.Connection.Lfso.LFTemplate
	{
		public LFTemplate82( global::LFSO82Lib.ILFTemplate template, Obnevio.Connection.Lfso.LFConnection conn ) : base( template, conn )
		{
		}

		private global::LFSO82Lib.ILFTemplate LFSO
		{
			get
			{
				return (global::LFSO82Lib.ILFTemplate)this.BackingObject;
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
				// Each indexer read creates a new field wrapper; the index follows the COM
				// collection's indexing.
				return new Obnevio.Connection.Lfso.LFSO82.LFTemplateField82((global::LFSO82Lib.ILFTemplateField)this.LFSO[index], this.Connection);
			}
		}

		public override System.Collections.Generic.IEnumerator<Obnevio.Connection.Lfso.LFTemplateField> GetEnumerator()
		{
			// Items are cast to the field interface as enumerated, so an item of another type
			// throws mid-enumeration.
			foreach (object item in this.LFSO)
				yield return new Obnevio.Connection.Lfso.LFSO82.LFTemplateField82((global::LFSO82Lib.ILFTemplateField)item, this.Connection);
		}
	}
}
