/*
 * Gives an LFSO80Lib object that carries a template access to its field data and template, through
 * new 80-series wrappers on the same connection.
 */
using LFSO80Lib;
using Obnevio.Workflow;
namespace Obnevio.Connection.Lfso.LFSO80
{
	internal sealed class LFHasTemplate80 : LFObject, ILFHasTemplate
	{
		public LFHasTemplate80(LFSO80Lib.ILFHasTemplate hasTemplate, LFConnection conn) : base(hasTemplate, conn)
		{
		}
		private LFSO80Lib.ILFHasTemplate LFSO
		{
			get
			{
				return (LFSO80Lib.ILFHasTemplate)BackingObject;
			}
		}

		public LFFieldData FieldData
		{
			get
			{
				return new LFFieldData80((LFSO80Lib.ILFFieldData)LFSO.FieldData, Connection);
			}
		}

		public LFTemplate Template
		{
			get
			{
				// A missing template gives null instead of a wrapper.
				if (LFSO.Template != null)
				{
					return new LFTemplate80((LFSO80Lib.ILFTemplate)LFSO.Template, Connection);
				}
				return null;
			}
		}

		public LFFieldData PreloadFields()
		{
			// Differs from FieldData only in calling get_FieldDataEx with true.
			return new LFFieldData80((LFSO80Lib.ILFFieldData)LFSO.get_FieldDataEx(true), Connection);
		}
	}
}
