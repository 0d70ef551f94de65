/*
 * Reports and changes the version-control state of a document through the DocumentInfo held as the
 * backing object. Every property reads directly from that object, and PutUnderVersionControl
 * forwards the call to it.
 */
using Obnevio.RepositoryAccess;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
    internal class LFVersionControlInfoRA : LFVersionControlInfo
    {
        #region Fields

        #region Properties

        private DocumentInfo Info
        {
            get { return (DocumentInfo)this.BackingObject; }
        }

        internal LFVersionControlInfoRA(DocumentInfo info, LFConnection connection)
            : base(info, connection)
        {
        }

        #endregion Properties

        #endregion Fields

        #region LFVersionControlInfoBase

        public override bool IsUnderVersionControl
        {
            get { return Info.IsUnderVersionControl; }
        }

        #endregion LFLocationBase

        #region LFVersionControlInfo

        public override bool IsCheckedOut
        {
            get { return Info.IsCheckedOut; }
        }

        public override bool IsCheckedOutByMe
        {
            // Compares the recorded checker-out with the user identity of the session the document
            // belongs to, using ==.
            get { return Info.CheckedOutBy == Info.Session.UserIdentity; }
        }

        public override int LatestVersionNumber
        {
            // The document's current version number is reported as the latest version.
            get { return Info.CurrentVersion; }
        }

        #endregion LFVersionControlInfo

        #region LFVersionControlInfoEntrySystem

        public override void PutUnderVersionControl()
        {
            Info.PutUnderVersionControl();
        }

        #endregion LFVersionControl
    }
}
