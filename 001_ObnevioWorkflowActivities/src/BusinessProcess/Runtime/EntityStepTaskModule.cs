/*
 * Runs one business process step operation on the server and adds its result to the caller's
 * results list. Options.Phase selects the operation: starting a step, closing it (used for both
 * completion and canceling), or updating its participants, instructions or due date.
 * OpenConnection decides from Options.Flags whether a connection is opened at all. Each operation
 * is handed the module's Connection and the module itself, and each handler is disposed once it
 * has returned its EntityStepTaskResults.
 */
using System;
using System.Collections.Generic;
using Obnevio.RepositoryAccess;
using System.Windows.Forms;
using Obnevio.Workflow.Activities.BusinessProcess.Runtime.Common;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel.BusinessProcess;
using Obnevio.Workflow.Activities.LookupUser.Runtime;
using Obnevio.Connection.Lfso;

namespace Obnevio.Workflow.Activities.BusinessProcess.Runtime
{
    /// <summary>
    /// Starting or completing a business process step
    /// </summary>
    public class EntityStepTaskModule : ObnevioTaskModuleImpl<EntityStepTaskOptions>
    {
        /// <summary>
        /// Opens the connection.
        /// </summary>
        /// <param name="profile">The profile.</param>
        /// <returns></returns>
        protected override Obnevio.Connection.Lfso.LFConnection OpenConnection(Obnevio.Workflow.ComponentModel.ObnevioTaskProfile profile)
        {
            //if the runtime config has changed to require a connection
            //then open it.
            if (Options.Flags.HasFlag(WorkflowBusinessProcessFlags.PropertyValuesRequireConnection))
            {
                // The base class opens the connection only when the options carry the
                // PropertyValuesRequireConnection flag.
                return base.OpenConnection(profile);
            }
            else
            {
                // Without that flag no connection is opened and null is returned.
                return null;
            }
        }

        /// <summary>
        /// Executed when the activity runs on the server.
        /// </summary>
        /// <param name="results">The list of results to return.</param>
        protected override void OnExecute(List<object> results)
        {
            // The phase checks are exclusive, and each branch returns after adding its result. So
            // at most one handler runs and at most one result is added per execution. A phase
            // value that matches no branch adds nothing.
            if (Options.Phase == EntityStepTaskOptions.Phase_Starting)
            {
                // The using block disposes the handler as soon as the step has been created.
                using (StartBusinessProcessStepHandler command = new StartBusinessProcessStepHandler(Connection, this))
                {
                    EntityStepTaskResults output = command.CreateEntityStep(Options);
                    results.Add(output);
                }
                return;
            }

            // Completion and canceling both go through CloseEntityStep with the same Options. Any
            // difference between the two comes only from what that method reads from Options.
            if (Options.Phase == EntityStepTaskOptions.Phase_Completion)
            {
                using (CloseBusinessProcessStepHandler command = new CloseBusinessProcessStepHandler(Connection, this))
                {
                    EntityStepTaskResults output = command.CloseEntityStep(Options);
                    results.Add(output);
                }
                return;
            }

            if (Options.Phase == EntityStepTaskOptions.Phase_Canceling)
            {
                using (CloseBusinessProcessStepHandler command = new CloseBusinessProcessStepHandler(Connection, this))
                {
                    EntityStepTaskResults output = command.CloseEntityStep(Options);
                    results.Add(output);
                }
                return;
            }

            // The three update phases each use their own handler, and each handler changes one
            // aspect of the step.
            if (Options.Phase == EntityStepTaskOptions.Phase_UpdatingParticipants)
            {
                using (UpdateStepParticipantsHandler command = new UpdateStepParticipantsHandler(Connection, this))
                {
                    EntityStepTaskResults output = command.UpdateParticipants(Options);
                    results.Add(output);
                }
                return;
            }

            if (Options.Phase == EntityStepTaskOptions.Phase_UpdatingInstructions)
            {
                using (UpdateStepInstructionsHandler command = new UpdateStepInstructionsHandler(Connection, this))
                {
                    EntityStepTaskResults output = command.UpdateInstructions(Options);
                    results.Add(output);
                }
                return;
            }

            // Phase_UpdatingDueDate (6) is the last phase this method checks.
            if (Options.Phase == EntityStepTaskOptions.Phase_UpdatingDueDate)
            {
                using (UpdateStepDueDateHandler command = new UpdateStepDueDateHandler(Connection, this))
                {
                    EntityStepTaskResults output = command.UpdateDueDate(Options);
                    results.Add(output);
                }
                return;
            }
        }
    }
}
