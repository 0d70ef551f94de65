/*
 * Runs business process entity tasks by choosing a handler from the runtime type of its options.
 * Create options go to the create handler. Update options go to the update handler, either for a
 * full update or for associated entries only. Each handler is built on the module's connection and
 * this module, used for one call and then disposed. Create and full update add their result to the
 * results list; the associated-entries path adds nothing.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Obnevio.Workflow.Activities.BusinessProcess.Runtime.Common;
using Obnevio.Connection.Lfso;
using Obnevio.Workflow.BusinessProcess.Instructions;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.BusinessProcess;
using Obnevio;
using Obnevio.Connection;
using Obnevio.Workflow.Database;


namespace Obnevio.Workflow.Activities.BusinessProcess.Runtime
{
    public sealed class EntityTaskModule : ObnevioTaskModuleImpl<EntityTaskOptionsBase>
    {
        /// <summary>
        /// Opens the connection for Business Process tasks to share based on the flag settings.
        /// </summary>
        /// <param name="profile">The profile.</param>
        /// <returns>LFConnection.</returns>
        protected override LFConnection OpenConnection(ObnevioTaskProfile profile)
        {
            // The base connection is opened only when the ShareConnection flag is set in the
            // options; otherwise this returns null and no connection is opened here.
            if ((Options.Flags & WorkflowBusinessProcessFlags.ShareConnection) == WorkflowBusinessProcessFlags.ShareConnection)
            {
                return base.OpenConnection(profile);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Called when [execute].
        /// </summary>
        /// <param name="results">The results.</param>
        protected override void OnExecute(List<object> results)
        {
            // Create options are tested first. An options type that is neither create nor update
            // is only traced, with no result and no exception.
            if(Options is CreateEntityTaskOptions)
            {   
                CreateBusinessProcess(results);
                return;
            }
            else if(Options is UpdateEntityTaskOptions)
            {
                if( ((UpdateEntityTaskOptions)Options).OnlySetAssociatedEntries)
                {
                    OnlySetAssociatedEntries(results);
                }
                else
                {
                    UpdateBusinessProcess(results);
                }
                return;
            }

            WfLog.Trace("Unknown options passed in to Entity Task Module: {0}", Options.GetType().FullName);
        }

        /// <summary>
        /// Updates the associated entries.
        /// </summary>
        /// <param name="results">The results.</param>
        private void OnlySetAssociatedEntries(List<object> results)
        {
            using (UpdateBusinessProcessHandler handler = new UpdateBusinessProcessHandler(Connection, this))
            {
                // The cast is valid because OnExecute only calls this when Options is
                // UpdateEntityTaskOptions.
                UpdateEntityTaskOptions options = (UpdateEntityTaskOptions)Options;
                handler.UpdateAssociatedEntries(options);
            }
        }

        /// <summary>
        /// Updates the business process.
        /// </summary>
        /// <param name="results">The results.</param>
        private void UpdateBusinessProcess(List<object> results)
        {
            using (UpdateBusinessProcessHandler handler = new UpdateBusinessProcessHandler(Connection, this))
            {
                UpdateEntityTaskOptions options = (UpdateEntityTaskOptions)Options;
                UpdateEntityTaskResult result = handler.UpdateBusinessProcess(options);
                results.Add(result);
            }
        }

        /// <summary>
        /// Creates the business process.
        /// </summary>
        /// <param name="results">The results.</param>
        private void CreateBusinessProcess(List<object> results)
        {
            using(CreateBusinessProcessHandler handler = new CreateBusinessProcessHandler(Connection, this))
            {
                // The cast holds because OnExecute only reaches here for CreateEntityTaskOptions;
                // the handler's returned result is what gets stored for the caller.
                CreateEntityTaskOptions options = (CreateEntityTaskOptions)Options;
                CreateEntityTaskResult result = handler.CreateBusinessProcess(options);
                results.Add(result);
            }
        }
    }
}
