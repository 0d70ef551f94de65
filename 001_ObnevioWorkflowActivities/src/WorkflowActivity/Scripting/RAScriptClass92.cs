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
    /// The running network version of the RepositoryAccess .NET SDK Toolkit this class supports is 1.0.0.1.
    /// </summary>
    public abstract class RAScriptClass92 : BaseScriptClass
    {
        /// <summary>
        /// Created lazily by whichever accessor is read first; every accessor must pass
        /// RepositoryAccess92 so they share one connection.
        /// </summary>
        private ConnectionWrapperRA wrapper;

        /// <summary>
        /// This is the vestigial hack to bypass BaseScriptClass until that class is decommissioned.
        /// </summary>
        protected internal Obnevio.RepositoryAccess.Session RASession
        {
            get
            {
                if (wrapper == null)
                    wrapper = this.Context.ObnevioApi.ConnectDotNet(ConnectionMethodRA.RepositoryAccess92);

                // The wrapper returns the session as object; the cast relies on the connection
                // having been opened with RepositoryAccess92.
                return (Obnevio.RepositoryAccess.Session)wrapper.Connection; ;
            }
        }

        /// <summary>
        /// Gets the Connection object, which is an instance of the <see cref="Obnevio.RepositoryAccess.Session"/> class.
        /// This property can not be set by scripting.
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
                    wrapper = this.Context.ObnevioApi.ConnectDotNet(ConnectionMethodRA.RepositoryAccess92);

                // Null when the activity has no bound entry; throws when the bound entry id is
                // zero or negative.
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
                    wrapper = this.Context.ObnevioApi.ConnectDotNet(ConnectionMethodRA.RepositoryAccess92);

                // Null when the workflow has no starting entry; otherwise fetched once and cached
                // in the wrapper.
                return (Obnevio.RepositoryAccess.EntryInfo)wrapper.StartingEntry;
            }
        }

        /// <summary>
        /// Cleans up wrapper class because a new one has been created.
        /// </summary>
        internal override void InnerDispose()
        {
            // The wrapper is also in the thread's disposable list, so this may be its second
            // disposal; the wrapper's Dispose handles that.
            if (wrapper != null)
                ((IDisposable)wrapper).Dispose();

            base.InnerDispose();
        }
    }
}
