/*
 * Adapts an LFSO81 error object to the LFErrorObject base, exposing its code, message and object
 * name read-only from the backing object. LFFieldData81 exposes these as the items of its
 * BadFieldValues collection.
 */
namespace Obnevio.Connection.Lfso.LFSO81
{
    #region Using Statements


    #endregion Using Statements

    internal sealed class LFErrorObject81 : LFErrorObject
    {
        #region Constructors

        public LFErrorObject81(LFSO81Lib.ILFErrorObject errorObject, LFConnection conn)
            : base(errorObject, conn)
        {
        }

        #endregion Constructors

        #region Properties

        private LFSO81Lib.ILFErrorObject LFSO
        {
            get { return (LFSO81Lib.ILFErrorObject)this.BackingObject; }
        }

        /// <summary>
        /// Passed through unchanged, with no mapping to a library-neutral code.
        /// </summary>
        public override int ErrorCode
        {
            get { return this.LFSO.ErrorCode; }
        }

        public override string ErrorString
        {
            get { return this.LFSO.ErrorString; }
        }

        public override string ObjectName
        {
            get { return this.LFSO.ObjectName; }
        }

        #endregion Properties
    }
}
