namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// Version-control state of a document. The nested Default class answers for repositories
    /// without version control, so they get the same API as versioned ones.
    /// </summary>
    public abstract class LFVersionControlInfo : LFObject
    {
        #region Inner classes

        // This version of the class is for repositories that were
        // created prior to Version control
        internal class Default : LFVersionControlInfo
        {
            // Constructor
            public Default(object backingObject, LFConnection connection)
                : base(backingObject, connection)
            {
            }

            /// <summary>
            /// Every member of Default returns a fixed answer and never touches the backing object.
            /// </summary>
            public override bool IsUnderVersionControl
            {
                get { return false; }
            }

            public override bool IsCheckedOut
            {
                // Non-version repositories do not record the data to retrieve this, thus we return false
                get { return false; }
            }

            public override bool IsCheckedOutByMe
            {
                // Non-version repositories do not record the data to retrieve this, thus we return false.
                get { return false; }
            }

            // If the document is not under version control, then
            // the latest version is 1
            public override int LatestVersionNumber
            {
                get { return 1; }
            }

            /// <summary>
            /// This returns without an error and without changing state. Check
            /// IsUnderVersionControl afterwards rather than assuming the call worked.
            /// </summary>
            public override void PutUnderVersionControl()
            {
                // Not allowed in non-version repositories. Just quit silently
                return;
            }
        }

        #endregion

        #region Constructors

        public LFVersionControlInfo(object backingObject, LFConnection connection)
            : base(backingObject, connection)
        {
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Subclasses should keep these consistent. Default reports false for all three flags and
        /// version 1.
        /// </summary>
        public abstract bool IsUnderVersionControl { get; }
        public abstract bool IsCheckedOut { get; }
        public abstract bool IsCheckedOutByMe { get; }
        public abstract int LatestVersionNumber { get; }

        #endregion

        #region Public Methods

        public abstract void PutUnderVersionControl();

        #endregion
    }
}
