namespace Obnevio.Connection.Lfso.LFSO82
{
	/// <summary>
	/// Tag list for an entry; tags passed in must be backed by 8.2 COM tags or the casts throw.
	/// </summary>
	internal sealed class LFTagData82 : Obnevio.Connection.Lfso.LFTagData
	{
		public LFTagData82( global::LFSO82Lib.ILFTagData tagData, Obnevio.Connection.Lfso.LFConnection conn )
			: base( tagData, conn )
		{
		}
		
		private global::LFSO82Lib.ILFTagData LFSO
		{
			get
			{
				return (global::LFSO82Lib.ILFTagData)this.BackingObject;
			}
		}
		public override int Count
		{
			get
			{
				return this.LFSO.Count;
			}
		}

		public override void AddTag(Obnevio.Connection.Lfso.LFTag tag, string notes)
		{
			this.LFSO.AddTag((global::LFSO82Lib.LFTag)tag.BackingObject, notes);
		}

		public override Obnevio.Connection.Lfso.LFTag GetTag(int index)
		{
			return new Obnevio.Connection.Lfso.LFSO82.LFTag82(this.LFSO.get_Item(index), this.Connection);
		}

		public override string GetNotes(Obnevio.Connection.Lfso.LFTag tag)
		{
			return this.LFSO.get_Notes((global::LFSO82Lib.LFTag)tag.BackingObject);
		}

		public override System.Collections.Generic.IEnumerator<Obnevio.Connection.Lfso.LFTag> GetEnumerator()
		{
			// Enumerates the COM collection lazily, wrapping each tag as it is reached.
			foreach (global::LFSO82Lib.ILFTag tag in this.LFSO)
				yield return new Obnevio.Connection.Lfso.LFSO82.LFTag82(tag, this.Connection);
		}

		public override void RemoveTag(Obnevio.Connection.Lfso.LFTag tag)
		{
			this.LFSO.RemoveTag((global::LFSO82Lib.LFTag)tag.BackingObject);
		}

		public override void SetNotes(Obnevio.Connection.Lfso.LFTag tag, string pVal)
		{
			this.LFSO.set_Notes((global::LFSO82Lib.LFTag)tag.BackingObject, pVal);
		}

		public override void Update()
		{
			// Pushes the added, removed and note changes to the server.
			this.LFSO.Update();
		}
	}
}
