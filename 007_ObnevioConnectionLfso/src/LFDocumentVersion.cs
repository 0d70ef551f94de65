using System;
using System.Collections.Generic;
using Obnevio.Connection.Lfso;
using System.Xml.Schema;
using System.Security.Principal;
using System.Diagnostics.CodeAnalysis;

namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// One version of a document. The version, its history and its change report each hold their
    /// own COM object. Each one releases it on Dispose.
    /// </summary>
    public abstract class LFDocumentVersion : LFObject
    {
        /// <summary>
        /// The connection is kept so that Repository resolves through it. Without it, Repository
        /// returns null.
        /// </summary>
        protected LFDocumentVersion(object backingObject, LFConnection connection)
            : base(backingObject, connection) { }

        #region Version Info Properties

        /// <summary>
        /// Gets the comments that are stored with the version that it represents.
        /// </summary>
        public abstract string Comment { get; }

        /// <summary>
        /// Gets the date the version was created.
        /// </summary>
        public abstract DateTime CreateDate { get; }

        /// <summary>
        /// Gets the date on which the version was created in UTC.
        /// </summary>
        public abstract DateTime CreateDateUtc { get; }

        /// <summary>
        /// Gets the user who created the version represented.
        /// </summary>
        public abstract string Creator { get; }

        /// <summary>
        /// Gets the number assigned to the version.
        /// </summary>
        public abstract int Version { get; }

        /// <summary>
        /// Gets the subject name in subject alternative name field of the certificate of the user who signed this document version.
        /// </summary>
        public virtual ICollection<string> SignerSubjects { get { throw new NotSupportedException(); } }

        /// <summary>
        /// Gets the security identifier of the creator of the document version.
        /// </summary>
        public abstract SecurityIdentifier CreatorSid { get; }

        /// <summary>
        /// Gets a collection of labels saved with the document version.
        /// </summary>
        public abstract ICollection<string> Labels { get; }

        #endregion

        /// <summary>
        /// [Retrieves Document Change Report for Current Document Version]
        /// </summary>
        public abstract LFDocumentDifferenceReport ChangeReport { get; }
    }
}
