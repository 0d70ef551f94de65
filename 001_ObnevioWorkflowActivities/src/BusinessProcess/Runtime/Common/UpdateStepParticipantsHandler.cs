/*
 * Assigns participants to the roles of one business process step inside a database transaction.
 * Current participants are read first. For each requested participant, trustee and participant
 * rows are inserted, and the role's open participant is delegated to the new one. The list of
 * added participants is then written into the entity's user instructions for that step. An
 * access-denied error from the entity work becomes a warning, while any other error rolls back and
 * is rethrown.
 */
using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts.BusinessProcesses;
using Obnevio.Workflow.Database;
using System.Collections.Generic;

namespace Obnevio.Workflow.Activities.BusinessProcess.Runtime.Common
{
    internal class UpdateStepParticipantsHandler : BusinessProcessStepHandlerBase
    {
        public UpdateStepParticipantsHandler(LFConnection connection, IObnevioTaskModule module)
            : base(connection, module)
        { }

        public EntityStepTaskResults UpdateParticipants(EntityStepTaskOptions options)
        {
            var results = new EntityStepTaskResults();
            using (var transaction = DatabaseAccessor.StartTransactionForStepUpdate(options.StepId))
            {
                try
                {
                    // The participant rows must be written first, because the list they return is
                    // what gets copied into the entity's instructions.
                    var instructionsParticipants = UpdateParticipants(options, transaction, results);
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
                                    foreach (var step in instructionsDoc.Instructions)
                                    {
                                        if (step.StepId == transaction.StepId)
                                        {
                                            // The step's participant list is replaced with only
                                            // the participants added in this call. The entity is
                                            // saved whenever its ID is positive, even if no step
                                            // matched.
                                            step.Participants = instructionsParticipants;
                                        }
                                    }
                                    entity.UserInstructions = instructionsDoc.SaveXml();
                                    entity.Update();
                                }
                            }
                        }
                        catch (System.Exception ex)
                        {
                            // Allow users who cannot modify the instructions for an entity to update
                            // assigned participants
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
        /// Returns one instructions participant for each requested participant whose trustee was
        /// found, in request order. It also records every resolved trustee, or null, in
        /// results.Trustees by role name.
        /// </summary>
        private List<Workflow.BusinessProcess.Instructions.StepParticipant> UpdateParticipants(
            EntityStepTaskOptions options,
            BusinessProcessTransaction transaction,
            EntityStepTaskResults results)
        {
            List<BusinessProcessParticipantData> participants = transaction.Accessor.GetStepParticipants(
                transaction, false);
            var reportingOptions = options.ReportingOptions;
            var instructionsParticipants = new List<Workflow.BusinessProcess.Instructions.StepParticipant>();

            // Groups the step's current participant rows by role ID, so the open holder of each
            // role can be found below. Rows without a role are not grouped.
            var roleParticipantMap = new Dictionary<int, List<BusinessProcessParticipantData>>();
            var particpantsToRemove = new Dictionary<long, BusinessProcessParticipantData>();

            foreach (BusinessProcessParticipantData participant in participants)
            {
                if (participant.RoleId != null)
                {
                    List<BusinessProcessParticipantData> roleParticipants;
                    if (!roleParticipantMap.TryGetValue(participant.RoleId.Value, out roleParticipants))
                    {
                        roleParticipants = new List<BusinessProcessParticipantData>();
                        roleParticipantMap[participant.RoleId.Value] = roleParticipants;
                    }
                    roleParticipants.Add(participant);
                }
                if (participant.DelegateToId == null)
                {
                    particpantsToRemove[participant.Id] = participant;
                }
            }

            foreach (var participant in options.Participants)
            {
                var trustee = participant.Trustee;
                // The trustee is looked up by account name and ID only when the request asks for
                // it. Otherwise the supplied trustee is used as given.
                if (participant.RequiresLookup)
                {
                    trustee = FindTrustee(participant.Trustee.AccountName, participant.Trustee.Id);
                }

                // A null trustee is recorded too, and a later participant with the same role name
                // overwrites an earlier one.
                results.Trustees[participant.RoleName] = trustee;
                // An unresolved trustee becomes a warning and writes no rows for that participant.
                if (trustee == null)
                {
                    Module.Warnings.Add(WER.FormatTrackingMessage(
                        WFErr.ParticipantCouldNotBeFoundFromValue,
                        participant.Trustee.AccountName));
                }
                else
                {
                    BusinessProcessParticipantData currentParticipant = null;
                    long? currentParticipantId = null;
					List<BusinessProcessParticipantData> roleParticipants;
					if (roleParticipantMap.TryGetValue(participant.DatabaseRoleId, out roleParticipants))
					{
						// StartDate must have a value whenever the role already has participants,
						// because reading Value throws otherwise.
						var startTime = options.StartDate.Value;
						// The role's open participant is one without an end time. If several are
						// open, the last one in the list is taken.
						foreach (var p in roleParticipants)
						{
							if (p.EndTime == null)
							{
								currentParticipant = p;
								currentParticipantId = p.Id;
							}
						}
					}

					// The trustee row is inserted first so its ID can be used for the participant
					// row. The open participant's ID, or null, is passed along with it.
					var trusteeId = transaction.Accessor.InsertBusinessProcessTrustee(trustee.Id, trustee.AccountName, trustee.DisplayName, trustee.Email, trustee.IsGroup);
					long participantId = transaction.Accessor.InsertBusinessProcessParticipant(
						transaction, participant.DatabaseRoleId, trusteeId, currentParticipantId,
						0);

					instructionsParticipants.Add(new Workflow.BusinessProcess.Instructions.StepParticipant
					{
						SID = trustee.Id,
						RoleName = participant.RoleName,
						AccountName = trustee.AccountName
					});

					// An existing open holder is delegated to the new participant at the
					// transaction's timestamp.
					if (currentParticipant != default(BusinessProcessParticipantData))
					{
						particpantsToRemove.Remove(currentParticipant.Id);
						transaction.Accessor.DelegateParticipant(
							transaction, currentParticipant.Id, participantId,
							transaction.TimeStampUTC, true);
					}

				}
            }
            return instructionsParticipants;
        }
    }
}
