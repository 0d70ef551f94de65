/*
 * Closes out a business process step. CloseEntityStep opens a step transaction and calls
 * UpdateParticipants, which records the new participants in the database, delegates each role's
 * open participant to its replacement and returns the full participant list. If an entity id is
 * given, that list, plus optional instructions and a due date, is then written into the matching
 * step of the repository entity's user instructions XML. The transaction commits only after both
 * parts finish; any rethrown failure rolls it back. CreateJournalEntry and BuildJournalMessage
 * serialize an EntityStepMessage and append it to the entity's journal.
 */
using System;
using System.Collections.Generic;
using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.Workflow.Activities.LookupUser.Runtime;
using Obnevio.Workflow.BusinessProcess;
using Obnevio.Workflow.BusinessProcess.Instructions;
using Obnevio.Workflow.BusinessProcess.Messages;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts.BusinessProcesses;
using Obnevio.Workflow.Database;

namespace Obnevio.Workflow.Activities.BusinessProcess.Runtime.Common
{
    internal class UpdateBusinessProcessStepHandler : BusinessProcessStepHandlerBase
    {
        public UpdateBusinessProcessStepHandler(LFConnection connection, IObnevioTaskModule module)
            : base(connection, module)
        {
        }

        #region actions

        public EntityStepTaskResults CloseEntityStep(EntityStepTaskOptions options)
        {
            // UpdateParticipants fills this object's Trustees map, so it is returned even when the
            // entity part is skipped.
            EntityStepTaskResults results = new EntityStepTaskResults();

            // Open Database transaction
            using (BusinessProcessTransaction tx = DatabaseAccessor.StartTransactionForStepUpdate(options.StepId))
            {
                try
                {
                    // Both flags are read once here, so every matching step record gets the same
                    // updates.
                    bool updateInstructions = options.UpdateFlags.HasFlag(EntityStepTaskUpdateFlags.UpdateInstructions);
                    bool updateDueDate = options.UpdateFlags.HasFlag(EntityStepTaskUpdateFlags.UpdateDueDate);

                    // Get list of users that were previously delegated to on this step (log-in first)
                    List<StepParticipant> sids = UpdateParticipants(options, tx, results);


                    // An entity id of zero or below skips the repository entity, so only the
                    // database participants change.
                    if (options.EntityId > 0)
                    {
                        try
                        {
                            // Update step info on the entity
                            using (var bpDatabase = Connection.Repository.GetBusinessProcessDatabase())
                            {
                                using (var entity = bpDatabase.LookupEntityByID(options.EntityId))
                                {
                                    //Update the lists
                                    UserInstructionsDocument usrInstructions = new UserInstructionsDocument();
                                    usrInstructions.LoadXml(entity.UserInstructions);

                                    // Every instruction record whose StepId equals the
                                    // transaction's step is updated, not just the first. If none
                                    // match, the XML is saved back unchanged.
                                    foreach (StepInstructions step in usrInstructions.Instructions)
                                    {
                                        // Find the record that corresponds to the one being updated
                                        if (step.StepId == tx.StepId)
                                        {
                                            // This replaces the stored participant list with the
                                            // list UpdateParticipants built, new participants
                                            // first and then the remaining undelegated ones.
                                            step.Participants = sids;
                                            if (updateInstructions)
                                            {
                                                step.Text = options.Instructions;
                                            }
                                            if (updateDueDate)
                                            {
                                                step.DueDateUTC = options.DueDate;
                                            }
                                        }
                                    }
                                    entity.UserInstructions = usrInstructions.SaveXml();
                                    entity.Update();
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            //  This CR occurs when the instance has already been deleted from BPIs
                            if (LFSOException.IsCRException(ex, CrErrorEnum.RelatedCopyRecordNotFound))
                            {
                                // Only the RelatedCopyRecordNotFound error is turned into a
                                // warning. The transaction then still commits with the participant
                                // changes.
                                Module.Warnings.Add(new LFSOException(ex));
                            }
                            else
                            {
                                // Any other repository error reaches the outer catch, which rolls
                                // back the participant inserts and delegations.
                                throw;
                            }
                        }
                    }

                    // Commit transaction
                    tx.Commit();
                }
                catch
                {
                    tx.Rollback();
                    // A bare throw keeps the original exception and stack trace after the
                    // rollback.
                    throw;
                }
            }
            return results;
        }

        #endregion

        /// <summary>
        /// Builds a new participant list for the step and writes each change through the same
        /// transaction, so a later rollback undoes every insert and delegation.
        /// </summary>
        private List<StepParticipant> UpdateParticipants(EntityStepTaskOptions options, BusinessProcessTransaction transaction, EntityStepTaskResults results)
        {
            //Gather what participants are in the database
            List<BusinessProcessParticipantData> participants = transaction.Accessor.GetStepParticipants(transaction, false);

            //Create a list of all the trustee ids
            List<StepParticipant> trusteeList = new List<StepParticipant>();

            // Groups existing participants by role id. Participants with no role never enter this
            // map, so they are never picked as the previous participant for a new one.
            Dictionary<int, List<BusinessProcessParticipantData>> roleMap = new Dictionary<int, List<BusinessProcessParticipantData>>();
            // Keyed by participant id, this holds participants that have not been delegated. It is
            // built before any insert, so new participants never appear in it.
            Dictionary<long, BusinessProcessParticipantData> delegateless = new Dictionary<long, BusinessProcessParticipantData>();
            foreach (BusinessProcessParticipantData part in participants)
            {
                if (part.RoleId.HasValue)
                {
                    List<BusinessProcessParticipantData> parts;
                    if (!roleMap.TryGetValue(part.RoleId.Value, out parts))
                    {
                        parts = new List<BusinessProcessParticipantData>();
                        roleMap[part.RoleId.Value] = parts;
                    }
                    parts.Add(part);
                }

                if (!part.DelegateToId.HasValue)
                {
                    delegateless[part.Id] = part;
                }
            }
            // For each new participant, the trustee is resolved, a trustee and participant row are
            // inserted, and the role's open participant, if any, is delegated to it.
            foreach (var newParticipant in options.Participants)
            {
                Obnevio.Workflow.Activities.LookupUser.Runtime.LookupTrustee trustee = newParticipant.Trustee;
                if (newParticipant.RequiresLookup)
                {
                    trustee = FindTrustee(newParticipant.Trustee.AccountName, newParticipant.Trustee.Id);
                }
                // The trustee is stored under its role name even when it is null. A repeated role
                // name overwrites the earlier entry.
                results.Trustees[newParticipant.RoleName] = trustee;

                if (trustee == null)
                {
                    Module.Warnings.Add(WER.FormatTrackingMessage(WFErr.ParticipantCouldNotBeFoundFromValue, newParticipant.Trustee.AccountName));
                    // An unresolved trustee is skipped: nothing is inserted, no one is delegated,
                    // and the warning names the account.
                    continue;
                }

                //find the existing participant, and delegate it to the new in DB
                BusinessProcessParticipantData previousParticipant = null;
                long? delegateeId = null;
                List<BusinessProcessParticipantData> roleParts;
                if (roleMap.TryGetValue(newParticipant.DatabaseRoleId, out roleParts))
                {
                    // StartDate may be null here, in which case the default is taken;
                    // startTime itself is not used afterwards.
                    DateTime startTime = options.StartDate.GetValueOrDefault();
                    // The loop does not stop early, so the last open participant wins. For
                    // example, with roles list [A ended, B open, C open], C becomes the previous
                    // participant and its id is passed as delegateeId.
                    foreach (BusinessProcessParticipantData part in roleParts)
                    {
                        if (!part.EndTime.HasValue)
                        {
                            previousParticipant = part;
                            delegateeId = part.Id;
                        }
                    }
                }

                //Add the accounts as new required participants for this step.
                var sid = transaction.Accessor.InsertBusinessProcessTrustee(
                    trustee.Id,
                    trustee.AccountName, trustee.DisplayName, trustee.Email, trustee.IsGroup);

                // The new row takes the previous participant's id as its delegatee id, or null if
                // the role had no open participant.
                var participantId = transaction.Accessor.InsertBusinessProcessParticipant(
                    transaction, newParticipant.DatabaseRoleId, sid,
                    delegateeId, (int)BusinessProcessParticipantDataFlags.None
                    );
                trusteeList.Add(new StepParticipant()
                {
                    SID = trustee.Id,
                    RoleName = newParticipant.RoleName,
                    AccountName = trustee.AccountName,
                });
                if (previousParticipant != null)
                {
                    // Removing the replaced participant here keeps it out of the returned list.
                    // The delegation is stamped with the transaction's UTC time.
                    delegateless.Remove(previousParticipant.Id);
                    transaction.Accessor.DelegateParticipant(
                        transaction,
                        previousParticipant.Id,
                        participantId,
                        transaction.TimeStampUTC,
                        true);
                }
            }

            //need to process the delgates that did not exist
            foreach (BusinessProcessParticipantData remainingParticipant in delegateless.Values)
            {
                // Participants that were undelegated before this call and were not replaced are
                // kept, with SID, role and account taken from their stored data.
                StepParticipant participant = new StepParticipant()
                {
                    SID = remainingParticipant.TrusteeData.SID,
                    RoleName = remainingParticipant.RoleData.RoleName,
                    AccountName = remainingParticipant.TrusteeData.AccountName,
                };
                trusteeList.Add(participant);
            }

            return trusteeList;
        }

        private void CreateJournalEntry(DateTime startTime, DateTime endDate, long stepID,
            TimeSpan stepAverage, EntityStepTaskOptions options)
        {
            string message = BuildJournalMessage(startTime, endDate, stepID, stepAverage, options);
            string schema = BusinessProcessMessage.CreateJournalSchema("application/x-wf-entity-step", "Workflow 9.0");

            //Create Journal Message
            LFJournal journal = Connection.Repository.CreateJournal();
            // The journal is named by the entity id with a "BPENTITY$" prefix, and the entry is
            // saved only when Commit runs.
            journal.CreateJournal(string.Format("BPENTITY${0}", options.EntityId));
            journal.AppendEntry(schema, message);
            journal.Commit();
        }

        private string BuildJournalMessage(DateTime startTime, DateTime endDate, long stepId, TimeSpan stepAverage, EntityStepTaskOptions options)
        {
            // Step name comes from the reporting options and the resolution message from the
            // instructions. A missing parent step id is stored as zero.
            var message = new EntityStepMessage
            {
                StartTimeUTC = startTime,
                EndTimeUTC = endDate,
                ResolutionMessage = options.Instructions,
                StepId = stepId,
                StepAverage = stepAverage,
                StepName = options.ReportingOptions.StepName,
                DueDateUTC = options.DueDate,
                ParentStepId = options.ParentStep ?? 0,
                ParentStepName = options.ParentStepName,
            };
            return message.SaveXml();
        }
    }
}
