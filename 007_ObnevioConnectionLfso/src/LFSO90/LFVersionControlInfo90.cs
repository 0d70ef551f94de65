/*
 * Reports and changes the version-control state of a 90-library item as LFVersionControlInfo,
 * forwarding each member to the backing version-control object.
 */
using Obnevio.Connection.Properties;

namespace Obnevio.Connection.Lfso.LFSO90
{
    class LFVersionControlInfo90 : LFVersionControlInfo
    {
        public LFVersionControlInfo90(LFSO90Lib.ILFVersionControlInfo backingObject, LFConnection connection)
            : base(backingObject, connection)
        {
        }

        /// <summary>
        /// Returns the library's IsVersionControlled flag under the connection's name for it.
        /// </summary>
        public override bool IsUnderVersionControl
        {
            get { return this.VersionInfo.IsVersionControlled; }
        }

        public override bool IsCheckedOut
        {
            get { return this.VersionInfo.IsCheckedOut; }
        }

        public override bool IsCheckedOutByMe
        {
            get { return this.VersionInfo.IsCheckedOutByMe; }
        }

        public override int LatestVersionNumber
        {
            get
            {
                // The latest version number is taken as the count of entries in the version
                // history, so a history with three entries gives 3.
                return ((LFSO90Lib.ILFVersionHistory)this.VersionInfo.VersionHistory).Count;
            }
        }

        LFSO90Lib.ILFVersionControlInfo VersionInfo
        {
            get
            {
                return (LFSO90Lib.ILFVersionControlInfo)this.BackingObject;
            }
        }

        public override void PutUnderVersionControl()
        {
            this.VersionInfo.PutUnderVersionControl();
        }
    }
}
