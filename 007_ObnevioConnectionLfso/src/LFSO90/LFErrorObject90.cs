/*
 * Exposes an LFSO90Lib error object's code, message and object name through the LFErrorObject base
 * type, reading each value from the wrapped object on every access.
 */
using LFSO90Lib;

namespace Obnevio.Connection.Lfso.LFSO90
{
    internal sealed class LFErrorObject90 : LFErrorObject
    {
        public LFErrorObject90(LFSO90Lib.ILFErrorObject errorObject, LFConnection conn) : base(errorObject, conn)
        {
        }

        private LFSO90Lib.ILFErrorObject LFSO
        {
            get { return (LFSO90Lib.ILFErrorObject)BackingObject; }
        }

        public override int ErrorCode
        {
            get { return LFSO.ErrorCode; }
        }

        public override string ErrorString
        {
            get { return LFSO.ErrorString; }
        }

        public override string ObjectName
        {
            get { return LFSO.ObjectName; }
        }
    }
}
