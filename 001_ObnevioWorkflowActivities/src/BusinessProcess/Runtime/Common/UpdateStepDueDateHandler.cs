/*
 * Changes the due date of one business process step inside a transaction. When an entity id is
 * given, it also copies the new date into the matching steps of that entity's user-instructions
 * XML. The step update and the entity update share the transaction's outcome: any failure rolls
 * both back. The one exception is an invalid-volume error on the entity, which becomes a module
 * warning and lets the step update commit.
 */
using System;
using Obnevio.Workflow.Database;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Connection.Lfso;
using Obnevio.Connection;
using Obnevio.Workflow.BusinessProcess.Instructions;

namespace Obnevio.Workflow.Activities.BusinessProcess.Runtime.Common
{
    internal class UpdateStepDueDateHandler : BusinessProcessStepHandlerBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateStepDueDateHandler"/> class.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="module">The module.</param>
        public UpdateStepDueDateHandler(LFConnection connection, IObnevioTaskModule module ) : base(connection, module)
        {
        }

        /// <summary>
        /// Updates the due date.
        /// </summary>
        /// <param name="options">The options.</param>
        /// <returns>EntityStepTaskResults.</returns>
        public EntityStepTaskResults UpdateDueDate(EntityStepTaskOptions options)
        {
            // The returned results are created here with default values and are not filled in by
            // this method.
            EntityStepTaskResults results = new EntityStepTaskResults();

            using (BusinessProcessTransaction t = DatabaseAccessor.StartTransactionForStepUpdate(options.StepId))
            {
                try
                {
                    t.Accessor.UpdateStepDueDate(t, options.DueDate, true);
                    // Only a positive entity id updates the entity; 0 or a negative id skips
                    // straight to Commit.
                    if (options.EntityId > 0L)
                    {
                        // We need to update the entry too
                        try
                        {
                            using (LFBusinessProcessDatabase bpd = Connection.Repository.GetBusinessProcessDatabase())
                            {
                                using (LFBusinessProcessEntity e = bpd.LookupEntityByID(options.EntityId))
                                {
                                    // Find the step
                                    UserInstructionsDocument instructions = new UserInstructionsDocument();
                                    instructions.LoadXml(e.UserInstructions);

                                    bool match = false;
                                    // Every step whose id equals the transaction's step id gets
                                    // the new date, so duplicates are all updated; the loop does
                                    // not stop at the first match.
                                    foreach (StepInstructions step in instructions.Instructions)
                                    {
                                        if (step.StepId == t.StepId)
                                        {
                                            match = true;
                                            step.DueDateUTC = options.DueDate;
                                        }
                                    }

                                    // The entity is written back only if some step matched, so an
                                    // entity without this step is left untouched.
                                    if (match)
                                    {
                                        e.UserInstructions = instructions.SaveXml();
                                        e.Update();
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Other exceptions are rethrown to the outer catch, which also rolls
                            // back the step's due-date change.
                            if (LFSOException.IsCRException(ex, CrErrorEnum.InvalidVolumeID))
                            {
                                // Silently continue, since the task may have data on another repository
                                this.Module.Warnings.Add(new LFSOException(ex));
                            }
                            else
                            {
                                throw;
                            }
                        }
                    }
                    t.Commit();
                }
                catch
                {
                    t.Rollback();
                    throw;
                }
            }

            return results;
        }

    }
}
