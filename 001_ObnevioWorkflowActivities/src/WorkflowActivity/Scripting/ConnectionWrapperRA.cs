/*
 * Holds the details for opening a repository session, opens that session lazily on first use, and
 * hands scripts the session and the starting and bound entries as untyped backing objects. The
 * constructor registers the wrapper with ScriptBase, so the thread's cleanup pass after a script
 * runs can release it, in addition to any explicit Dispose from the owning script class. Entries
 * are fetched through the same lazily opened connection and cached until disposal. Disposal
 * releases the entries before the connection.
 */
using System;
using System.Xml.XPath;
using System.Security;
using System.Security.Permissions;
using System.Runtime.Remoting;
using System.Runtime.Serialization.Formatters.Binary;
using Obnevio.Connection;
using Obnevio.Connection.Lfso;

namespace WorkflowActivity.Scripting
{
    /// <summary>
    /// A class for managing the Repository Access session object.
    /// </summary>
    [Serializable]
    public class ConnectionWrapperRA : IDisposable
    {
        /// <summary>
        /// The live session and entries are marked NonSerialized, so serializing keeps only info
        /// and obnevioApi; a deserialized copy has no session and opens one from info through
        /// InnerConnection.
        /// </summary>
        [NonSerialized]
        private LFConnection connection;
        [NonSerialized]
        private ILFEntry startingEntry;
        [NonSerialized]
        private ILFEntry boundEntry;
        private IObnevioApi obnevioApi;
        private ConnectionInfo info;

        internal ConnectionWrapperRA(ConnectionInfo info, IObnevioApi obnevioAPI)
        {
            this.info = info;
            this.obnevioApi = obnevioAPI;
            // Registration lets the thread's cleanup dispose this wrapper even if the script never
            // does; a second Dispose call is harmless because each field is nulled after release.
            ScriptBase.AddDisposableItem(this);
        }

        /// <summary>
        /// Gets the Connection object.  The return object is an instance of the Obnevio Session class.
        /// </summary>
        /// <value>The connection.</value>
        public object Connection
        {
            get
            {
                return this.InnerConnection.BackingObject;
            }
        }

        /// <summary>
        /// Returns the entry that the "Starting entry" activity field or activity token specifies.
        /// </summary>
        /// <value>The starting entry.</value>
        public object StartingEntry
        {
            get
            {
                if (!this.obnevioApi.HasStartingEntry)
                {
                    return null;
                }

                // An entry is configured but its id is not positive, for example 0 or -1, so this
                // throws instead of returning null.
                if (this.obnevioApi.StartingEntryId <= 0)
                {
                    throw Obnevio.Workflow.WER.NewInvalidOperationException(
                        Obnevio.Workflow.WFErr.NoEntrySpecified);
                }

                // The first lookup is cached, and later reads return the same backing object until
                // Dispose clears the field.
                if (this.startingEntry == null)
                {
                    this.startingEntry = this.InnerConnection.Repository.GetEntryById(this.obnevioApi.StartingEntryId);
                }
                return this.startingEntry.BackingObject;
            }
        }

        /// <summary>
        /// Returns the entry that the "..\General\Script\Entry" activity field or activity token specifies.
        /// </summary>
        /// <value>The scripted entry.</value>
        public object BoundEntry
        {
            get
            {
                if (!this.obnevioApi.HasBoundEntry)
                {
                    return null;
                }

                if (this.obnevioApi.BoundEntryId <= 0)
                {
                    throw Obnevio.Workflow.WER.NewInvalidOperationException(
                        Obnevio.Workflow.WFErr.NoEntrySpecified);
                }

                if (this.boundEntry == null)
                {
                    this.boundEntry = this.InnerConnection.Repository.GetEntryById(this.obnevioApi.BoundEntryId);
                }
                return this.boundEntry.BackingObject;
            }
        }

        void IDisposable.Dispose()
        {
            // Each release has its own try so that a failure in one still lets the others run.
            try
            {
                if (this.startingEntry != null)
                {
                    this.startingEntry.Dispose();
                    this.startingEntry = null;
                }
            }
            catch { }
            try
            {
                if (this.boundEntry != null)
                {
                    this.boundEntry.Dispose();
                    this.boundEntry = null;
                }
            }
            catch { }
            try
            {
                if (this.connection != null)
                {
                    this.connection.Dispose();
                    this.connection = null;
                }
            }
            catch { }
            GC.SuppressFinalize(this);
        }

        private LFConnection InnerConnection
        {
            get
            {
                // A session is opened only when none exists and info is present. With null info
                // this returns null. After Dispose, info is still set, so a later read opens a new
                // session.
                if (connection == null && info != null)
                {
                    connection = LFConnection.OpenConnection(info, info.Version);
                }
                return connection;
            }
        }
    }
}
