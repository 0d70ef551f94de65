/*
 * Records one tracking message against a workflow instance's activity. Initialize requires an
 * instance id, an activity name, a key and a message, and it rejects any that are missing or
 * empty; the extension is optional. Execute trims the message to the server's configured size
 * limit and the key to 64 characters, then writes the record with the current UTC time.
 */
using System;
using System.Workflow.ComponentModel.Design;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Runtime;
using Obnevio.Workflow.ComponentModel.DataContracts;

namespace Obnevio.Workflow.Operations.Tracking
{
    /// <summary>
    /// WCF operation for TrackingData.
    /// </summary>
    internal class TrackingDataOperation : Connection.WcfOperationBase
    {

    #region Fields
        /// <summary>
        /// Nullable so Initialize can tell a missing id apart; after Initialize it always has a
        /// value.
        /// </summary>
        private Guid? instanceId;
        private string activityName;
        private string key;
        private string message;
        /// <summary>
        /// Optional and never checked, so it may be null when passed on to the provider.
        /// </summary>
        private string extension;
    #endregion

    #region Private properties

        protected override Connection.KnownOperation Operation
        {
            get { return Connection.KnownOperation.TrackingData; }
        }

    #endregion

    #region Private methods

        public override void Initialize(Connection.WcfOperationContext context)
        {
            this.instanceId = context.Parameters.GetNullableParameter<Guid>("InstanceId");
            if (!this.instanceId.HasValue)
            {
                throw WER.NewArgumentNullException("InstanceId");
            }

            this.activityName = context.Parameters.GetNameParameter();
            if (string.IsNullOrEmpty(this.activityName))
            {
                throw WER.NewArgumentNullException("Name");
            }

            this.key = context.Parameters.GetParameter<string>("Key");
            if (string.IsNullOrEmpty(this.key))
            {
                throw WER.NewArgumentNullException("Key");
            }

            this.message = context.Parameters.GetParameter<string>("Value");
            if (string.IsNullOrEmpty(this.message))
            {
                throw WER.NewArgumentNullException("Value");
            }

            this.extension = context.Parameters.GetParameter<string>("Extension");

            base.Initialize(context);
        }

        /// <summary>
        /// Called when the client attempts to execute this operation.
        /// </summary>
        public override Connection.WcfOperationResult Execute(Connection.WcfOperationContext context)
        {
            // The limit is read from the server options on every call. A message longer than the
            // limit keeps only its first characters: a 500-character message with a limit of 200
            // keeps its first 200.
            int maxMessageLength = (int)ServerApplication.GetOptions().GetServerOption(
                ComponentModel.WorkflowServerOptionType.WFSOTrackingSizeLimit);

            if (maxMessageLength < this.message.Length)
            {
                this.message = this.message.Substring(0, maxMessageLength);
            }

            // Keys are cut to at most 64 characters; shorter keys pass unchanged.
            if (this.key.Length > 64)
            {
                this.key = this.key.Substring(0, 64);
            }

            var searchProvider = Database.SearchTrackingDatabaseProvider.Instance;

            // The public instance id is mapped to the provider's internal id before the record is
            // written, and the timestamp is taken at the moment of execution.
            searchProvider.RecordActivityMessage(
                searchProvider.GetInternalId(this.instanceId.Value, false),
                this.activityName, Guid.Empty, this.key, this.message, this.extension,
                DateTime.UtcNow, false, -1L, false);

            return Connection.WcfOperationResult.DefaultSuccess;
        }
    #endregion
    }
}
