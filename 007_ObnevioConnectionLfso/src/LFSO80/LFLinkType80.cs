/*
 * Maps an LFSO80Lib link type onto LFLinkType. Source name, target name and description are read
 * and assigned directly on the wrapped object, Id is read-only, and Delete and Update are
 * forwarded as they are.
 */
using LFSO80Lib;
namespace Obnevio.Connection.Lfso.LFSO80
{
    internal sealed class LFLinkType80 : LFLinkType
    {
        public LFLinkType80(LFSO80Lib.ILFLinkType linkType, LFConnection conn) : base(linkType, conn)
        {
		}
		private LFSO80Lib.ILFLinkType LFSO
		{
			get
			{
				return (LFSO80Lib.ILFLinkType)BackingObject;
			}
		}
		public override string SourceName
		{
			get
			{
				return LFSO.SourceName;
			}
			set
			{
				LFSO.SourceName = value;
			}
		}
		public override string TargetName
		{
			get
			{
				return LFSO.TargetName;
			}
			set
			{
				LFSO.TargetName = value;
			}
		}
		public override int Id
		{
			get
			{
				// The interface member named ID is exposed under the name Id.
				return LFSO.ID;
			}
		}
		public override string Description
		{
			get
			{
				return LFSO.Description;
			}
			set
			{
				LFSO.Description = value;
			}
		}
		public override void Delete()
		{
			LFSO.Delete();
		}
		public override void Update()
		{
			LFSO.Update();
		}
    }
}
