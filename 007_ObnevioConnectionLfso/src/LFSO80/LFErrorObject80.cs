/*
 * Exposes an error record from LFSO80Lib through the shared LFErrorObject API. The error code,
 * error text and object name are read from the wrapped object on every access, and nothing is
 * cached.
 */
using LFSO80Lib;
using Obnevio.Workflow;
namespace Obnevio.Connection.Lfso.LFSO80
{
	internal sealed class LFErrorObject80 : LFErrorObject
	{
		public LFErrorObject80(LFSO80Lib.ILFErrorObject errorObject, LFConnection conn) : base(errorObject, conn)
		{
		}
		private LFSO80Lib.ILFErrorObject LFSO
		{
			get
			{
				return (LFSO80Lib.ILFErrorObject)BackingObject;
			}
		}

		public override int ErrorCode
		{
			get
			{
				return LFSO.ErrorCode;
			}
		}
		public override string ErrorString
		{
			get
			{
				return LFSO.ErrorString;
			}
		}
		public override string ObjectName
		{
			get
			{
				return LFSO.ObjectName;
			}
		}
	}
}
