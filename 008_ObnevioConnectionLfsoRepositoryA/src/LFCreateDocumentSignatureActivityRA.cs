/*
 * Exposes a document-signature audit activity through the LFCreateDocumentSignatureActivity API.
 * Each property takes its value from CachedData by an LFActivityProperty key when that snapshot
 * exists; otherwise it reads the wrapped RA CreateDocumentSignatureActivity through Activity. The
 * constructor that is used picks which of the two sources applies.
 */
using Obnevio.RepositoryAccess;
using Obnevio.RepositoryAccess.Activity;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
    internal class LFCreateDocumentSignatureActivityRA : LFCreateDocumentSignatureActivity
    {
        internal LFCreateDocumentSignatureActivityRA(CreateDocumentSignatureActivity activity, LFConnection connection) : base(activity, connection)
        {
        }

        internal LFCreateDocumentSignatureActivityRA(LFActivityData data, LFConnection connection) : base(data, connection)
        {
        }

        public override ILFEntry Entry
        {
            // With cached data the entry is fetched through the connection's repository by id;
            // otherwise the base class resolves it.
            get
            {
                var data = CachedData;
                if (data != null)
                {
                    int id = data.GetProperty<int>(LFActivityProperty.EntryId);
                    return Connection.Repository.GetEntryById(id);
                }
                return base.Entry;
            }
        }

        public override string EntryGUID
        {
            get
            {
                var data = CachedData;
                if (data != null)
                {
                    return data.GetProperty<string>(LFActivityProperty.EntryGuid);
                }
                else
                {
                    // The RA Uuid is turned into a string so that both paths return the same type.
                    return Activity.EntryUuid.ToString();
                }
            }
        }

        public override int EntryId
        {
            get
            {
                var data = CachedData;
                if (data != null)
                {
                    return data.GetProperty<int>(LFActivityProperty.EntryId);
                }
                else
                {
                    return Activity.EntryId;
                }
            }
        }

        public override string EntryPath
        {
            get
            {
                var data = CachedData;
                if (data != null)
                {
                    return data.GetProperty<string>(LFActivityProperty.EntryPath);
                }
                else
                {
                    return Activity.EntryPath;
                }
            }
        }

        public override int SignatureId
        {
            get
            {
                var data = CachedData;
                if (data != null)
                {
                    // Cached and live paths both give the integer signature id recorded with the
                    // activity.
                    return data.GetProperty<int>(LFActivityProperty.SignatureId);
                }
                else
                {
                    return Activity.SignatureId;
                }
            }
        }

        public override long SequenceNumber
        {
            get
            {
                var data = CachedData;
                if (data != null)
                {
                    return data.SequenceNumber;
                }
                return Activity.SequenceNumber;
            }
        }

        public override string SID
        {
            get
            {
                var data = CachedData;
                if (data != null)
                {
                    // The snapshot stores the SID as a string already, so no conversion is needed.
                    return data.UserSID;
                }
                return Activity.UserSid.Value;
            }
        }

        public override string UserName
        {
            get
            {
                var data = CachedData;
                if (data != null)
                {
                    return GetCachedUserName(this, true);
                }
                // Resolves the acting user's SID to a display name through the current session.
                return Activity.UserSid.GetTrusteeDisplayName(this.GetSession());
            }
        }

        /// <summary>
        /// Typed view of BackingObject; it is reached only when CachedData is null.
        /// </summary>
        CreateDocumentSignatureActivity Activity
        {
            get { return (CreateDocumentSignatureActivity) BackingObject; }
        }

    }
}
