namespace Obnevio.Connection.Lfso.LFSO82
{
    /// <summary>
    /// The error object class is used to report Obnevio server errors.
    /// </summary>
    sealed internal class LFErrorObject82 : LFErrorObject
    {
        #region Constructors

        /// <summary>
        /// Wraps one COM error object; the values are read live and not copied at construction.
        /// </summary>
        public LFErrorObject82(LFSO82Lib.ILFErrorObject errorObject, LFConnection conn) : base(errorObject, conn) { }

        #endregion Constructors

        #region Properties

        private LFSO82Lib.ILFErrorObject LFSO
        {
            get { return (LFSO82Lib.ILFErrorObject)BackingObject; }
        }

        /// <summary>
        /// Read-only property which returns the error number from the most recent repository error.
        /// </summary>
        public override int ErrorCode
        {
            get { return LFSO.ErrorCode; }
        }

        /// <summary>
        /// Read-only property which returns the error condition from the most recent repository error.
        /// </summary>
        public override string ErrorString
        {
            get { return LFSO.ErrorString; }
        }

        /// <summary>
        /// Read-only property which returns the name of the repository that issued the error.
        /// </summary>
        public override string ObjectName
        {
            get { return LFSO.ObjectName; }
        }
        #endregion
    }
}
