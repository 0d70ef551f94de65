/*
 * Wraps an LFSO83Lib tag, passing reads and writes of the description, security flag and name
 * straight to the COM tag; ID has no setter and is only read from it.
 */
namespace Obnevio.Connection.Lfso.LFSO83
{
	internal sealed class LFTag83 : Obnevio.Connection.Lfso.LFTag
	{
		public LFTag83( global::LFSO83Lib.ILFTag tag, Obnevio.Connection.Lfso.LFConnection conn ) : base( tag, conn )
		{
		}
		private global::LFSO83Lib.ILFTag LFSO
		{
			get
			{
				return (global::LFSO83Lib.ILFTag)this.BackingObject;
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

		public override bool IsSecure
		{
			get
			{
				return this.LFSO.IsSecure;
			}
			set
			{
				this.LFSO.IsSecure = value;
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
	}
}
