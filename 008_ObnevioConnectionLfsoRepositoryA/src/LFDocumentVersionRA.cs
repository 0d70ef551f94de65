/*
 * Presents a repository-access document version through the LFDocumentVersion abstraction and
 * reads each property from the backing object through Item. The change report is the only value
 * that gets wrapped instead of being returned directly.
 */
using System;
using System.Collections.Generic;
using System.Security.Principal;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
    internal class LFDocumentVersionRA : LFDocumentVersion
    {
        public LFDocumentVersionRA(Obnevio.RepositoryAccess.DocumentVersion backingObject, LFConnection connection)
            : base(backingObject, connection)
        {
        }

        /// <summary>
        /// Uses the same explicit cast as the difference report wrapper, so it throws
        /// InvalidCastException if BackingObject is not a DocumentVersion.
        /// </summary>
        private Obnevio.RepositoryAccess.DocumentVersion Item
        {
            get { return (Obnevio.RepositoryAccess.DocumentVersion)(BackingObject); } 
        }

        public override string Comment
        {
            get { return Item.Comment; }
        }

        public override global::System.DateTime CreateDate
        {
            get { return Item.CreateDate; }
        }

        public override global::System.DateTime CreateDateUtc
        {
            get { return Item.CreateDateUtc; }
        }

        public override int Version
        {
            get { return Item.Version; }
        }

        public override string Creator
        {
            get { return Item.Creator; }
        }

        public override SecurityIdentifier CreatorSid
        {
            get { return Item.CreatorSid; }
        }

        public override ICollection<string> SignerSubjects
        {
            get { return Item.SignerSubjects; }
        }

        public override ICollection<string> Labels
        {
            get { return Item.Labels; }
        }

        /// <summary>
        /// Builds a new LFDocumentDifferenceReportRA on every read, so repeated reads give separate
        /// wrappers over Item.ChangeReport, and each one shares this version's Connection.
        /// </summary>
        public override LFDocumentDifferenceReport ChangeReport
        {
            get { return new LFDocumentDifferenceReportRA(Item.ChangeReport, Connection); }
        }
    }
}
