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
    /// A class for managing the database object.
    /// </summary>
    public class ConnectionWrapper : MarshalByRefObject, IDisposable
    {
        /// <summary>
        /// Unlike ConnectionWrapperRA, the connection is supplied already open and is not reopened.
        /// </summary>
        private LFConnection connection;
        private ILFEntry startingEntry;
        private ILFEntry boundEntry;
        private IObnevioApi obnevioApi;

        /// <summary>
        /// Nothing registers this wrapper for disposal after the script; the owning script class
        /// releases it in Dispose(bool).
        /// </summary>
        internal ConnectionWrapper(LFConnection connection, IObnevioApi obnevioApi)
        {
            this.connection = connection;
            this.obnevioApi = obnevioApi;
            
        }

        /// <summary>
        /// Gets the Connection object.  The return object is an instance of the Obnevio Database class
        /// </summary>
        /// <value>The connection.</value>
        public object Connection
        {
            get
            {
                return this.connection.BackingObject;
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
                // An activity with no starting entry gives null rather than an error.
                if (!this.obnevioApi.HasStartingEntry)
                {
                    return null;
                }

                // A starting entry that is flagged but has an id of zero or less is treated as
                // invalid.
                if (this.obnevioApi.StartingEntryId <= 0)
                {
                    throw Obnevio.Workflow.WER.NewInvalidOperationException(
                        Obnevio.Workflow.WFErr.NoEntrySpecified);
                }

                if (this.startingEntry == null)
                {
                    // Fetched once and cached; later reads return the same entry until Dispose.
                    this.startingEntry = this.connection.Repository.GetEntryById(this.obnevioApi.StartingEntryId);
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
                // An activity with no bound entry gives null rather than an error.
                if (!this.obnevioApi.HasBoundEntry)
                {
                    return null;
                }

                // A bound entry that is flagged but has an id of zero or less is treated as
                // invalid.
                if (this.obnevioApi.BoundEntryId <= 0)
                {
                    throw Obnevio.Workflow.WER.NewInvalidOperationException(
                        Obnevio.Workflow.WFErr.NoEntrySpecified);
                }

                if (this.boundEntry == null)
                {
                    this.boundEntry = this.connection.Repository.GetEntryById(this.obnevioApi.BoundEntryId);
                }
                return this.boundEntry.BackingObject;
            }
        }

        /// <summary>
        /// The fields are not nulled here, so a second call disposes the same objects again. Here
        /// the connection is disposed before the entries.
        /// </summary>
        public void Dispose()
        {
            if(this.connection != null)
            {
                this.connection.Dispose();
            }
            if(this.startingEntry != null)
            {
                this.startingEntry.Dispose();
            }
            if (this.boundEntry != null)
            {
                this.boundEntry.Dispose();
            }
            GC.SuppressFinalize(this);
        }
    }
}
