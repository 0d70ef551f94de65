/*
 * Forwards the account name and SID conversion of a library AccountReference held as the backing
 * object.
 */
using Obnevio.RepositoryAccess;
using System.Security.Principal;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
    internal class LFAccountReferenceRA : LFAccountReference
    {
        public LFAccountReferenceRA(AccountReference accountReference, LFConnection connection) : base(accountReference, connection) { }

        public override string AccountName
        {
            get
            {
                return Info.AccountName;
            }
        }

        protected AccountReference Info
        {
            get
            {
                return (AccountReference)BackingObject;
            }
        }

        /// <summary>
        /// Delegates to the backing AccountReference on every call; nothing is cached here.
        /// </summary>
        public override SecurityIdentifier ToSecurityIdentifier()
        {
            return Info.ToSecurityIdentifier();
        }
    }
}
