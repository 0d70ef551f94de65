/*
 * Closes a business process step in one database transaction. It fixes the step's start and end
 * times, updates the running step average through the stats cache handler, and writes the closing
 * row and closes the step's participants. For a step tied to an entity, it then removes that
 * step's instructions from the entity's user instructions and can append a journal entry. An
 * access-denied error from the entity work becomes a warning, while any other error rolls back the
 * transaction and is rethrown.
 */
using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.Workflow.BusinessProcess.Instructions;
using Obnevio.Workflow.BusinessProcess.Messages;
using Obnevio.Workflow.ComponentModel.BusinessProcess;
using Obnevio.Workflow.Database;
using Obnevio.Workflow.Runtime.Caching;
using System;

namespace Obnevio.Workflow.Activities.BusinessProcess.Runtime.Common
{
    internal class CloseBusinessProcessStepHandler : BusinessProcessStepHandlerBase
    {
        public CloseBusinessProcessStepHandler(LFConnection connection, Workflow.ComponentModel.IObnevioTaskModule module)
            : base(connection, module)
        { }

        public EntityStepTaskResults CloseEntityStep(EntityStepTaskOptions options)
        {
            var results = new EntityStepTaskResults();
            using (var transaction = DatabaseAccessor.StartTransactionForStepUpdate(options.StepId))
            {
                try
                {
                    // The end time defaults to the transaction's timestamp and the start time
                    // defaults to the end time. A start later than the end pushes the end up to
                    // the start, so the elapsed time is never negative. For example, a start of
                    // 10:05 with an end of 10:00 becomes 10:05 to 10:05.
                    var endTime = options.EndDate != null ? options.EndDate.GetValueOrDefault() : transaction.TimeStampUTC;
                    var startTime = options.StartDate != null ? options.StartDate.GetValueOrDefault() : endTime;
                    if (startTime > endTime)
                    {
                        endTime = startTime;
                    }
                    results.EndTime = endTime;
                    results.StartTime = startTime;
                    results.StepId = options.StepId;

                    // The average is updated with the full elapsed time, including substeps. The
                    // value it returns is stored in milliseconds and also goes into the journal
                    // entry.
                    var average = TypeKernel.Get<IEntityStepStatsCacheHandler>().UpdateStepAverage(
                        options.ReportingOptions.ReportingId, endTime - startTime, transaction);

                    // The stored step duration leaves out time spent in substeps and is floored at
                    // zero. For example, 30 minutes elapsed with 40 minutes of substeps gives a
                    // duration of zero.
                    var stepDuration = endTime - startTime - options.SubstepDuration;
                    if (stepDuration < TimeSpan.Zero)
                        stepDuration = TimeSpan.Zero;

                    this.DatabaseAccessor.CloseBusinessProcessStep(transaction,
                        endTime, stepDuration, 0, options.Instructions,
                        (long)average.TotalMilliseconds);
                    this.DatabaseAccessor.CloseBusinessProcessStepParticipants(transaction);

                    // Entity work is done only for a positive entity ID. The step's own database
                    // rows are written either way.
                    if (options.EntityId > 0)
                    {
                        try
                        {
                            using (var databaseWrapper = Connection.Repository.GetBusinessProcessDatabase())
                            {
                                using (var entity = databaseWrapper.LookupEntityByID(options.EntityId))
                                {
                                    var instructionsDoc = new Workflow.BusinessProcess.Instructions.UserInstructionsDocument();
                                    // The entity's instructions XML is loaded, this step's block
                                    // is removed, and the result is saved back before the entity
                                    // is updated.
                                    instructionsDoc.LoadXml(entity.UserInstructions);
                                    instructionsDoc.RemoveStepInstructions(options.StepId);
                                    entity.UserInstructions = instructionsDoc.SaveXml();
                                    entity.Update();
                                }
                            }

                            // The journal entry is written inside the same try as the entity
                            // update. If the update is denied, no journal entry is written either.
                            if (options.Flags.HasFlag(WorkflowBusinessProcessFlags.JournalProcessStep))
                            {
                                this.CreateJournalEntry(
                                    startTime: startTime,
                                    endDate: endTime,
                                    stepID: options.StepId,
                                    stepAverage: average,
                                    options: options);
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
                    // The transaction commits only after the entity work has succeeded or been
                    // turned into a warning. Any error that is rethrown rolls back all the step
                    // rows.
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

        /// <summary>
        /// The journal is named after the entity ("BPENTITY$" followed by the entity ID), receives
        /// one entry built with the step schema, and is committed separately from the database
        /// transaction.
        /// </summary>
        private void CreateJournalEntry(DateTime startTime, DateTime endDate, long stepID, TimeSpan stepAverage, EntityStepTaskOptions options)
        {
            var xml = BuildJournalMessage(startTime, endDate, stepID, stepAverage, options);
            var schema = BusinessProcessMessage.CreateJournalSchema(
                "application/x-wf-entity-step", "Workflow 9.0");
            var journal = Connection.Repository.CreateJournal();
            journal.CreateJournal(string.Format("BPENTITY${0}", options.EntityId));
            journal.AppendEntry(schema, xml);
            journal.Commit();
        }

        /// <summary>
        /// The message records the step's times, average, name, due date, the instructions text as
        /// the resolution, and its parent step. A step with no parent is recorded as parent 0.
        /// </summary>
        private string BuildJournalMessage(DateTime startTime, DateTime endDate, long stepId, TimeSpan stepAverage, EntityStepTaskOptions options)
        {
            var messageContent = new EntityStepMessage();
            messageContent.StartTimeUTC = startTime;
            messageContent.EndTimeUTC = endDate;
            messageContent.ResolutionMessage = options.Instructions;
            messageContent.StepId = stepId;
            messageContent.StepAverage = stepAverage;
            messageContent.StepName = options.ReportingOptions.StepName;
            messageContent.DueDateUTC = options.DueDate;
            messageContent.ParentStepId = options.ParentStep ?? 0;
            messageContent.ParentStepName = options.ParentStepName;

            return messageContent.SaveXml();
        }
    }
}
