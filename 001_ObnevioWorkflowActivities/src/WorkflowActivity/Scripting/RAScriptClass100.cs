using System;
using System.Xml.XPath;
using System.Security;
using System.Security.Permissions;
using System.Runtime.Remoting;
using System.Runtime.Serialization.Formatters.Binary;
using Obnevio.Connection.Lfso;

namespace WorkflowActivity.Scripting
{
    /// <summary>
    /// The running network version of the RepositoryAccess .NET SDK Toolkit this class supports is 1.0.0.0.
    /// </summary>
    public abstract class RAScriptClass100 : BaseScriptClass
    {
        /// <summary>
        /// Created on first use by any of the accessors below and shared by all of them, so one
        /// script run opens a single connection for SDK 1.0.0.0.
        /// </summary>
        private ConnectionWrapperRA wrapper;

        // This is the vestigial hack to bypass BaseScriptClass until that class is decommissioned.
        protected internal Obnevio.RepositoryAccess.Session RASession
        {
            get
            {
                if (wrapper == null)
                    wrapper = this.Context.ObnevioApi.ConnectDotNet(ConnectionMethodRA.RepositoryAccess100);
                
                // The wrapper exposes the session as object; the cast fails if the connection
                // method yields another session type.
                Obnevio.RepositoryAccess.Session ittRASession = (Obnevio.RepositoryAccess.Session)wrapper.Connection;
                // The result is never used; this lookup of entry 1 only makes a round trip on the
                // session each time the property is read.
                Obnevio.RepositoryAccess.EntryInfo ittRAEntryInfo = Obnevio.RepositoryAccess.Entry.GetEntryInfo(1, ittRASession);
                return ittRASession;
            }
        }

        /// <summary>
        /// Gets the Connection object, which is an instance of the <see cref="Obnevio.RepositoryAccess.Session"/> class.
        /// This property can not be set by scripting
        /// </summary>
        protected internal Obnevio.RepositoryAccess.Session Connection
        {
            get
            {
                return RASession;
            }
        }

        /// <summary>
        /// Returns the entry that the "..\General\Script\Entry" activity field or activity token specifies.
        /// </summary>
        /// <value>The scripted entry.</value>
        protected internal Obnevio.RepositoryAccess.EntryInfo BoundEntryInfo
        {
            get
            {
                return ScriptEntryInfo;
            }
        }



        /// <summary>
        /// Returns the entry that the "..\General\Script\Entry" activity field or activity token specifies.
        /// </summary>
        /// <value>The scripted entry.</value>
        protected internal Obnevio.RepositoryAccess.EntryInfo ScriptEntryInfo
        {
            get
            {
                if (wrapper == null)
                    wrapper = this.Context.ObnevioApi.ConnectDotNet(ConnectionMethodRA.RepositoryAccess100);

                // Null when the activity has no bound entry; throws when a bound entry is flagged
                // but its id is zero or negative.
                return (Obnevio.RepositoryAccess.EntryInfo)wrapper.BoundEntry;
            }
        }

        /// <summary>
        /// Returns the entry that the "Starting entry" activity field or activity token specifies.
        /// </summary>
        /// <value>The starting entry.</value>
        protected internal Obnevio.RepositoryAccess.EntryInfo StartingEntryInfo
        {
            get
            {
                if (wrapper == null)
                    wrapper = this.Context.ObnevioApi.ConnectDotNet(ConnectionMethodRA.RepositoryAccess100);

                // Null when the workflow has no starting entry; the entry is fetched once and
                // cached by the wrapper.
                return (Obnevio.RepositoryAccess.EntryInfo)wrapper.StartingEntry;
            }
        }

        /// <summary>
        /// Cleans up wrapper class because a new one has been created.
        /// </summary>
        internal override void InnerDispose()
        {
            // The wrapper also registered itself for disposal after the script runs, so it may be
            // disposed twice; its Dispose nulls each field and tolerates this.
            if (wrapper != null)
                ((IDisposable)wrapper).Dispose();

            // The base cleanup runs last so the connection is released before anything the base
            // class owns.
            base.InnerDispose();
        }
    }
}
