/*
 * Wraps an LFSO83Lib entry link behind the shared LFEntryLink API, forwarding each member to the
 * COM object held in BackingObject and wrapping any COM object it returns with this connection.
 */
namespace Obnevio.Connection.Lfso.LFSO83
{
	/// <summary>
	/// Represents an Entry Link object and allows for the manipulation of links between documents and/or pages in a repository.
	/// </summary>
	internal sealed class LFEntryLink83 : LFEntryLink
	{
		public LFEntryLink83(LFSO83Lib.ILFEntryLink entryLink, LFConnection conn)
			: base(entryLink, conn)
		{
		}

		private LFSO83Lib.ILFEntryLink LFSO
		{
			get { return (LFSO83Lib.ILFEntryLink)BackingObject; }
		}

		#region Public Properties

		public override ILFEntry Source
		{
			get
			{
				// Every read builds a new LFDocument83 wrapper, so two reads give two distinct
				// objects.
				return new LFDocument83(LFSO.Source, this.Connection);
			}
		}

		public override ILFEntry Target
		{
			get
			{
				return new LFDocument83(LFSO.Target, this.Connection);
			}
		}

		public override LFLinkType LinkType
		{
			get
			{
				return new LFLinkType83(LFSO.LinkType, this.Connection);
			}
		}

		#endregion // Public Properties

		#region Public Methods

		public override void Create(ILFEntry source, ILFEntry target, LFLinkType type)
		{
			// source and target must be LFEntry83 instances, or the direct casts throw
			// InvalidCastException; the as casts then yield null when a backing object is not of
			// the expected COM type.
			LFSO.Create(((LFEntry83)source).BackingObject as LFSO83Lib.ILFEntry, ((LFEntry83)target).BackingObject as LFSO83Lib.ILFEntry, type.BackingObject as LFSO83Lib.LFLinkType);
		}

		public override void Delete()
		{
			LFSO.Delete();
		}

		#endregion // Public Methods
	}
}
