using System.Xml.XPath;
using System.Security;
using System.Security.Permissions;
using System.Runtime.Remoting;
using System.Runtime.Serialization.Formatters.Binary;

namespace WorkflowActivity.Scripting
{
    /// <summary>
    /// SDKScriptClass82 is the base class in which SDK (network) script or script rule execution takes place.
    /// </summary>
    public abstract class SDKScriptClass82 : BaseScriptClass
    {
        /// <summary>
        /// Created on first read of Connection or Entry and shared by both; released in
        /// Dispose(bool).
        /// </summary>
        private ConnectionWrapper wrapper;

        /// <summary>
        /// Gets the Connection object, which is an instance of the Obnevio Database class.
        /// This property can not be set by scripting
        /// </summary>
        protected internal LFSO82Lib.ILFConnection Connection
        {
            get
            {
                if (wrapper == null)
                    wrapper = this.Context.ObnevioApi.Connect82();
                // The cast expects an 8.2 connection object, which Connect82 is relied on to
                // supply.
                return (LFSO82Lib.ILFConnection)wrapper.Connection;
            }
            // Assigning is accepted so older scripts still compile, but the value is discarded.
            set { /* This is here for legacy.  It really does nothing */ }
        }

        /// <summary>
        /// Gets a Database object.
        /// </summary>
        protected LFSO82Lib.ILFDatabase Database
        {
            get
            {
                // Each read goes through Connection, which opens the wrapper on first use.
                return Connection.Database;
            }
        }

        /// <summary>
        /// Gets a Database or Repository object.
        /// </summary>
        protected LFSO82Lib.ILFDatabase Repository
        {
            get
            {
                return Database;
            }
        }

        /// <summary>
        /// Returns the entry that the "..\General\Script\Entry" activity field or activity token specifies.
        /// This property can not be set by scripting
        /// </summary>
        protected internal LFSO82Lib.ILFEntry Entry
        {
            get
            {
                if (wrapper == null)
                    wrapper = this.Context.ObnevioApi.Connect82();
                // Null when the activity has no bound entry; throws when the bound entry id is
                // zero or negative.
                return (LFSO82Lib.ILFEntry)wrapper.BoundEntry;
            }
            set { /* This is here for legacy.  It really does nothing */ }
        }

        /// <summary>
        /// Releases object references.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Nulling the field after disposal makes repeated calls safe and lets a later read
            // reconnect.
            if (wrapper != null)
            {
                wrapper.Dispose();
                wrapper = null;
            }
            base.Dispose(disposing);
        }
    }
}
