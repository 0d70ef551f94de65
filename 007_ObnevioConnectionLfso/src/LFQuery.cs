using System.Linq;

namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// The LFQuery class allows you to find a list of entries matching certain criteria 
    /// using either the repository table search or search expression.
    /// </summary>
    public abstract class LFQuery : LFObject
    {
        #region Public Methods

        /// <summary>
        /// Protected, so only a derived class for one library version can create a query. The
        /// backing COM object and connection go to the base class unchanged. The derived class must
        /// supply every abstract member below, including a search that can block or run in the
        /// background.
        /// </summary>
        protected LFQuery(object backingObject, LFConnection connection) : base(backingObject, connection) { }
        

        /// <summary>
        /// Starts executing a query without waiting until it completes. 
        /// For non-synchronous searches, the results are not returned 
        /// until the search has finished. You can call the UpdateSearchStatus() 
        /// to find out how much work has been done so far and the Cancel() 
        /// method to abort.
        /// </summary>
        /// <param name="waitUntilFinished">True to block and wait until the query is complete, False to execute the query asynchronously.</param>
        public abstract void BeginSearch(bool waitUntilFinished);

        /// <summary>
        /// Cancels an outstanding search.
        /// </summary>
        public abstract void Cancel();

        /// <summary>
        /// Returns the LFEntryCollection from this LFQuery.
        /// </summary>
        public abstract object GetResult();

        /// <summary>
        /// Throws an exception if there was an error with this Query's command.
        /// </summary>
        public abstract void ThrowLastError();

        /// <summary>
        /// This method is called to resynchonize this object with the server.
        /// </summary>
        public abstract void Update();

        /// <summary>
        /// Updates the search status for this Query.  This allows you to find out the status 
        /// of the progress when the query is being executed with the BeginSearch(false).
        /// </summary>
        public abstract LFSearchStatus UpdateSearchStatus();

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the command to execute.
        /// </summary>
        public abstract string Command { get; set; }

        /// <summary>
        /// Returns the database that this Query is executing on.
        /// </summary>
        public abstract object Database { get; }

        /// <summary>
        /// The output LFSearchStatus of the query.
        /// </summary>
        public abstract LFSearchStatus SearchStatus { get; }

        /// <summary>
        /// Unique identifier generated for each search.
        /// </summary>
        public abstract string UUID { get; }

        #endregion
    }
}
