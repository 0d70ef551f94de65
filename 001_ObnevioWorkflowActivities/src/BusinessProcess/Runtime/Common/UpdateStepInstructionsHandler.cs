/*
 * Sets the instructions text of one business process step inside a database transaction. When the
 * step belongs to an entity, the same text is copied into the matching step entries of the
 * entity's user instructions XML. The entity is saved only when some text actually differs. An
 * access-denied error from the entity work becomes a warning, while any other error rolls back the
 * step update and is rethrown. The returned results object is new and left unfilled.
 */
using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts.BusinessProcesses;
using Obnevio.Workflow.Database;

namespace Obnevio.Workflow.Activities.BusinessProcess.Runtime.Common
{
    internal class UpdateStepInstructionsHandler : BusinessProcessStepHandlerBase
    {
        public UpdateStepInstructionsHandler(LFConnection connection, IObnevioTaskModule module)
            : base(connection, module)
        { }

        public EntityStepTaskResults UpdateInstructions(EntityStepTaskOptions options)
        {
            var results = new EntityStepTaskResults();
            using (var transaction = DatabaseAccessor.StartTransactionForStepUpdate(options.StepId))
            {
                try
                {
                    transaction.Accessor.UpdateStepInstructions(transaction, options.Instructions, true);

                    // The entity's copy is kept in step only for a positive entity ID.
                    if (options.EntityId > 0)
                    {
                        try
                        {
                            using (var databaseWrapper = Connection.Repository.GetBusinessProcessDatabase())
                            {
                                using (var entity = databaseWrapper.LookupEntityByID(options.EntityId))
                                {
                                    var instructionsDoc = new Workflow.BusinessProcess.Instructions.UserInstructionsDocument();
                                    instructionsDoc.LoadXml(entity.UserInstructions);
                                    // This tracks whether any entry changed, so an entity whose
                                    // text already matches is not saved again. The comparison is
                                    // ordinal and case-sensitive.
                                    var changed = false;
                                    foreach (var step in instructionsDoc.Instructions)
                                    {
                                        // Every instructions entry carrying this step's ID is
                                        // updated, not just the first one.
                                        if (step.StepId == transaction.StepId &&
                                            !string.Equals(step.Text, options.Instructions))
                                        {
                                            changed = true;
                                            step.Text = options.Instructions;
                                        }
                                    }

                                    if (changed)
                                    {
                                        entity.UserInstructions = instructionsDoc.SaveXml();
                                        entity.Update();
                                    }
                                }
                            }
                        }
                        catch (System.Exception ex)
                        {
                            // Allow users who cannot modify the instructions for an entity to update
                            // the step instructions
                            if (LFSOException.IsCRException(ex, CrErrorEnum.EngineS_AccessDenied))
                            {
                                Module.Warnings.Add(new LFSOException(ex));
                            }
                            else
                            {
                                throw;
                            }
                        }
                    }
                    // The commit covers the step's instructions row even when the entity update
                    // was skipped because access was denied.
                    transaction.Commit();
                }
                catch
                {
                    transaction.Rollback();
                    throw;
                }
            }
            return results;
        }
    }
}
