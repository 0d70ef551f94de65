/*
 * Abstract wrappers that pass a backing object and a connection to the LFObject base. An account
 * reference yields a name and a SecurityIdentifier. An access rule pairs an identity, given as an
 * IdentityReference or an account reference, with rights, an allow or deny type, and an entry
 * scope.
 */
using System.Security.AccessControl;
using System.Security.Principal;

namespace Obnevio.Connection.Lfso
{
    public abstract class LFAccountReference : LFObject
    {
        public abstract string AccountName
        {
            get;
        }

        public abstract SecurityIdentifier ToSecurityIdentifier();

        protected LFAccountReference(object backingObject, LFConnection conn) : base(backingObject, conn)
        {
        }
    }

    public abstract class LFEntryAccessRule : LFObject
    {
        public abstract IdentityReference IdentityReference
        { get; set; }

        /// <summary>
        /// Settable beside IdentityReference; this base does not keep the two in step.
        /// </summary>
        public abstract LFAccountReference AccountReference
        { get; set; }

        public abstract LFAccessRight AccessRights
        {
            get;
        }

        public abstract AccessControlType AccessControlType
        {
            get;
        }

        public abstract LFEntryAceScope Scope
        {
            get;
        }

        protected LFEntryAccessRule(object backingObject, LFConnection connection) : base(backingObject, connection)
        { }
    }
}
