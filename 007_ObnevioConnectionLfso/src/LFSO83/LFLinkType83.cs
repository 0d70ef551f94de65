/*
 * Wraps an LFSO83Lib link type, exposing its source name, target name, description and ID, and
 * forwarding Update and Delete to the COM object.
 */
namespace Obnevio.Connection.Lfso.LFSO83
{
	/// <summary>
	/// Encapsulates an object that describes the relationship of the linked documents.
	/// </summary>
	internal sealed class LFLinkType83 : LFLinkType
	{
		public LFLinkType83(LFSO83Lib.ILFLinkType linkType, LFConnection conn)
			: base(linkType, conn)
		{
		}

		private LFSO83Lib.ILFLinkType LFSO
		{
			get { return (LFSO83Lib.ILFLinkType)BackingObject; }
		}

		#region Public Properties
		public override string SourceName
		{
			get { return LFSO.SourceName; }
			// Setters write straight through to the COM object; this wrapper keeps no copy of the
			// names.
			set { LFSO.SourceName = value; }
		}

		public override string TargetName
		{
			get { return LFSO.TargetName; }
			set { LFSO.TargetName = value; }
		}
		public override int Id
		{
			// Id has no setter and maps to the COM property ID.
			get { return LFSO.ID; }
		}

		public override string Description
		{
			get { return LFSO.Description; }
			set { LFSO.Description = value; }
		}

		#endregion // Public Properties

		#region Public Methods

		public override void Delete()
		{
			LFSO.Delete();
		}

		public override void Update()
		{
			LFSO.Update();
		}
		#endregion // Public Methods
	}
}
