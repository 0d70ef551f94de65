/*
 * Exposes a tracking query's lifecycle as four operations. Open returns a query id, which is
 * client-supplied or newly generated. Execute runs query text with parameters under that id.
 * GetResult fetches the next batch of results for it. Close ends it. State between calls is held
 * by TrackingQueryHelper and keyed by the query id, so clients must keep the id from Open and pass
 * it to every later call; Open and Close also carry the IsADOQuery flag. Every operation requires
 * the AccessServerData permission, checked after the id is validated, so a missing id fails first.
 */
using System;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.ComponentModel.DataContracts;

namespace Obnevio.Workflow.Operations.Tracking
{
    /// <summary>
    /// WCF operation to close a tracking query.
    /// </summary>
    internal sealed class CloseTrackingQueryOperation : Connection.WcfOperationBase
    {
        #region Fields

        /// <summary>
        /// Tracking query id.
        /// </summary>
        private Guid queryId;

        /// <summary>
        /// Whether the query type is ADO.NET
        /// </summary>
        private bool isADOQuery;
        #endregion

        #region Private properties

        /// <summary>
        /// Gets the workflow operation.
        /// </summary>		
        protected override Connection.KnownOperation Operation
        {
            get { return Connection.KnownOperation.TrackingQueryClose; }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Called when [initialize].
        /// </summary>
        /// <param name="context">The context.</param>
        public override void Initialize(Connection.WcfOperationContext context)
        {
            // Unlike the other operations, this reads the id from a parameter named "Id" directly.
            // A null or empty id is rejected.
            Guid? id = context.Parameters.GetNullableParameter<Guid>("Id");
            if (id == null || id == Guid.Empty)
            {
                throw WER.NewArgumentNullException("id");
            }

            // Defaults to false when the client omits the flag. It should match the value used
            // when the query was opened.
            this.isADOQuery = context.Parameters.GetNullableParameter<bool>("IsADOQuery") ?? false;

            PermissionChecker.CheckPermission(
                ComponentModel.WorkflowServerActionTypes.AccessServerData);

            this.queryId = id.Value;
            base.Initialize(context);
        }

        /// <summary>
        /// Called when the client attempts to execute this operation.
        /// </summary>
        public override Connection.WcfOperationResult Execute(Connection.WcfOperationContext context)
        {
            // Ends the helper's state for this id. Later calls with the same id go to whatever the
            // helper holds, if anything.
            Runtime.TrackingQueryHelper.CloseQuery(this.queryId, this.isADOQuery);
            return Connection.WcfOperationResult.DefaultSuccess;
        }
        #endregion
    }

    /// <summary>
    /// WCF operation to execute a tracking query.
    /// </summary>
    internal class ExecuteTrackingQueryOperation : Connection.WcfOperationBase
    {
        #region Fields

        /// <summary>
        /// String to execute.
        /// </summary>
        private string query;

        /// <summary>
        /// Tracking query id.
        /// </summary>
        private Guid queryId;

        /// <summary>
        /// Parameter array passed unchanged to the helper together with the query text.
        /// </summary>
        private Connection.Parameter[] parameters;
        #endregion

        #region Private properties

        /// <summary>
        /// Gets the workflow operation.
        /// </summary>		
        protected override Connection.KnownOperation Operation
        {
            get { return Connection.KnownOperation.TrackingQueryExecute; }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Called when [initialize].
        /// </summary>
        /// <param name="context">The context.</param>
        public override void Initialize(Connection.WcfOperationContext context)
        {
            Guid? id = context.Parameters.GetIdParameter<Guid>();
            // An empty Guid is rejected as well as a missing one, because Open never returns one.
            if (id == null || id == Guid.Empty)
            {
                throw WER.NewArgumentNullException("Id");
            }

            this.queryId = id.Value;
            this.query = context.Parameters.GetParameter<string>("Value");
            if (string.IsNullOrEmpty(this.query))
            {
                throw WER.NewArgumentNullException("Value");
            }

            this.parameters = context.Parameters.GetParameter<Connection.Parameter[]>("Parameters");
            if (string.IsNullOrEmpty(this.query))
            {
                throw WER.NewArgumentNullException("Parameters");
            }

            PermissionChecker.CheckPermission(
                ComponentModel.WorkflowServerActionTypes.AccessServerData);

            base.Initialize(context);
        }

        /// <summary>
        /// Called when the client attempts to execute this operation.
        /// </summary>
        public override Connection.WcfOperationResult Execute(Connection.WcfOperationContext context)
        {
            // Runs the query under the id from Open; the results are fetched later with
            // GetTrackingQueryResultOperation.
            Runtime.TrackingQueryHelper.ExecuteConvertedQuery(this.queryId, this.query, this.parameters);
            return Connection.WcfOperationResult.DefaultSuccess;
        }
        #endregion
    }

    /// <summary>
    /// WCF operation to get the results of a tracking query.
    /// </summary>
    internal class GetTrackingQueryResultOperation : Connection.WcfOperationBase
    {
        #region Fields

        /// <summary>
        /// Tracking query context id.
        /// </summary>
        private Guid queryId;
        /// <summary>
        /// Batch size for a single fetch.
        /// </summary>
        private int count;
        #endregion

        #region Private properties

        /// <summary>
        /// Gets the workflow operation.
        /// </summary>		
        protected override Connection.KnownOperation Operation
        {
            get { return Connection.KnownOperation.TrackingQueryGetResult; }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Called when [initialize].
        /// </summary>
        /// <param name="context">The context.</param>
        public override void Initialize(Connection.WcfOperationContext context)
        {
            Guid? id = context.Parameters.GetIdParameter<Guid>();
            if (id == null || id == Guid.Empty)
            {
                throw WER.NewArgumentNullException("Id");
            }

            this.queryId = id.Value;
            // When the client sends no size, 50 results are requested per call.
            this.count = context.Parameters.GetNullableParameter<int>("Value") ?? 50;

            PermissionChecker.CheckPermission(
                ComponentModel.WorkflowServerActionTypes.AccessServerData);

            base.Initialize(context);
        }

        /// <summary>
        /// Called when the client attempts to execute this operation.
        /// </summary>
        public override Connection.WcfOperationResult Execute(Connection.WcfOperationContext context)
        {
            // Each call returns the next batch after the previous one, so repeated calls page
            // through the results under the same id.
            return Connection.WcfOperationResult.Create(Runtime.TrackingQueryHelper.RetrieveNextResults(this.queryId, this.count));
        }
        #endregion
    }

    /// <summary>
    /// WCF operation to open a tracking query.
    /// </summary>
    internal sealed class OpenTrackingQueryOperation : Connection.WcfOperationBase
    {
        #region Fields

        /// <summary>
        /// New tracking query id.
        /// </summary>
        private Guid queryId;
        private bool isADOQuery;
        #endregion

        #region Private properties

        /// <summary>
        /// Gets the workflow operation.
        /// </summary>		
        protected override Connection.KnownOperation Operation
        {
            get { return Connection.KnownOperation.TrackingQueryOpen; }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Called when [initialize].
        /// </summary>
        /// <param name="context">The context.</param>
        public override void Initialize(Connection.WcfOperationContext context)
        {
            this.isADOQuery = context.Parameters.GetNullableParameter<bool>("IsADOQuery") ?? false;

            Guid? id = context.Parameters.GetIdParameter<Guid>();
            // A client may choose its own query id; a missing or empty one is replaced by a fresh
            // Guid.
            if (id == null || id == Guid.Empty)
            {
                id = Guid.NewGuid();
            }

            this.queryId = id.Value;

            PermissionChecker.CheckPermission(
                ComponentModel.WorkflowServerActionTypes.AccessServerData);

            base.Initialize(context);
        }

        /// <summary>
        /// Called when the client attempts to execute this operation.
        /// </summary>
        public override Connection.WcfOperationResult Execute(Connection.WcfOperationContext context)
        {
            Runtime.TrackingQueryHelper.OpenConnection(this.queryId, this.isADOQuery);
            // The id is returned so the client can pass it to the Execute, GetResult and Close
            // operations.
            return Connection.WcfOperationResult.Create(this.queryId);
        }
        #endregion
    }
}
