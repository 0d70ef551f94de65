using System;
using Obnevio.Connection.Lfso;
using Obnevio.Workflow;
using Obnevio.Workflow.BusinessProcess;
using Obnevio.Workflow.BusinessProcess.Messages;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.BusinessProcess;
using Obnevio.Workflow.ComponentModel.DataContracts.BusinessProcesses;
using Obnevio.Workflow.Database;
using Obnevio.Workflow.Runtime.Caching;

namespace Obnevio.Workflow.Activities.BusinessProcess.Runtime.Common
{
    /// <summary>
    /// Updates one tracked process instance in the service database and, when an entity ID, profile
    /// and connection are all present, the matching repository entity as well, inside one
    /// transaction per call.
    /// </summary>
    internal class UpdateBusinessProcessHandler : BusinessProcessHandlerBase
    {
        #region constructor

        public UpdateBusinessProcessHandler(LFConnection connection, IObnevioTaskModule module)
            : base(connection, module, null)
        {
        }

        #endregion

        #region actions

        /// <summary>
        /// Rewrites the linked entry IDs; any exception rolls the transaction back and is rethrown,
        /// so a failed repository update leaves the database IDs unchanged.
        /// </summary>
        public void UpdateAssociatedEntries(UpdateEntityTaskOptions options)
        {
            var entries = GetAssociatedEntries(options.AssociatedEntries, options.AssociatedEntryFiles);
            // The transaction is opened with -1 and only then given the real database ID, so the
            // instance lookup at open time is not tied to options.DatabaseId.
            using (var tx = DatabaseAccessor.StartTransactionForInstanceUpdate(-1))
            {
                try
                {
                    tx.InternalId = options.DatabaseId;
                    if (options.EntityId > 0 && options.Profile != null && Connection != null)
                    {
                        using (var bpDatabase = Connection.Repository.GetBusinessProcessDatabase())
                        {
                            using (var entity = bpDatabase.LookupEntityByID(options.EntityId))
                            {
                                // ObnevioEntity is set only while SetAssociatedEntryIds runs, so
                                // the finally block clears it even when the update throws.
                                ObnevioEntity = entity;
                                try
                                {
                                    // A closed entity still gets its entries updated; the code
                                    // only adds a warning.
                                    if (entity.EndDate.HasValue)
                                    {
                                        Module.Warnings.Add(WER.FormatTrackingMessage(WFErr.BusinessProcessInstanceWasAlreadyClosed, options.EntityId));
                                    }
                                    //Update the entry IDs on the business process entity.
                                    SetAssociatedEntryIds(tx, entries, options.AssociateEntryMethod, options.WarnOnEmpty, tx.InternalId, creatingInstance: false, options.WorkflowId);
                                    entity.Update();
                                }
                                finally
                                {
                                    ObnevioEntity = null;
                                }
                            }
                        }
                    }
                    else
                    {
                        //Update the entry IDs for only the business process database.
                        SetAssociatedEntryIds(tx, entries, options.AssociateEntryMethod, options.WarnOnEmpty, tx.InternalId, creatingInstance: false, options.WorkflowId);
                    }
                    tx.Commit();
                }
                catch
                {
                    tx.Rollback();
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns a reference carrying the final name and status, with the status read before the
        /// update as OldStatus; returns null only if an exception escapes.
        /// </summary>
        public UpdateEntityTaskResult UpdateBusinessProcess(UpdateEntityTaskOptions options)
        {
            UpdateEntityTaskResult result = null;

            //Properties
            bool bNameChanged = false;
            string sStatus = string.Empty;
            string sNewName = string.Empty;
            string sNewStatus = string.Empty;
            DateTime? endDate = null;
            TimeSpan? duration = null;
            bool statusChanged = false;
            // Stays zero unless the instance is closed here; the repository process average is
            // only written when this ends up above zero.
            TimeSpan duration2 = TimeSpan.Zero;

            using (BusinessProcessTransaction tx = DatabaseAccessor.StartTransactionForInstanceUpdate(options.DatabaseId))
            {
                try
                {
                    //get the instance data from the service database directly
                    if (tx.InstanceData == null)
                    {
                        // A missing instance row is only a warning, so the repository entity can
                        // still be updated below using its own status.
                        Module.Warnings.Add(WER.FormatTrackingMessage(WFErr.BusinessProcessNotFoundNameId, options.DatabaseId));
                    }
                    else
                    {
                        //set these to the current instance name (modified below)
                        sNewName = tx.InstanceData.InstanceName;
                        sStatus = tx.InstanceData.Status;
                        sNewStatus = sStatus;

                        //set to end date in instance data if it exists
						endDate = tx.InstanceData.EndDate;

						//check if we are overwriting the process name
						if(options.UpdateProcessName && !string.IsNullOrWhiteSpace(options.ProcessName))
						{
							// This check always passes, because the outer condition already
							// rejected blank names, so the else branch never runs.
							if (!string.IsNullOrWhiteSpace(options.ProcessName))
	                        {
	                            //the name is changing, we will update the repository instance too
	                            bNameChanged = tx.InstanceData.InstanceName != options.ProcessName;
	                            sNewName = options.ProcessName;
	                        }
	                        else
	                        {
								//the user gave us a blank name; since we must always set a
								//name for the process, we must raise an error here
	                            Module.Warnings.Add(WER.NewInvalidOperationException(WFErr.NewNameWasBlank));
	                        }
	                    }

						//set the status we want to move the task to if we are supposed to
                        if (options.SetStatus)
                        {
							sNewStatus = options.Status;
                        }

						var existingEnd = tx.InstanceData.EndDate;
	                    if (existingEnd.HasValue)
	                    {
	                        // Closing an instance that already has an end date is allowed; it only
	                        // produces a warning and the end date is overwritten below.
	                        Module.Warnings.Add(WER.FormatTrackingMessage(WFErr.BusinessProcessInstanceWasAlreadyClosed, tx.InstanceData.InstanceName));
	                    }

                        // A history event is written only when the status really differs, so
                        // setting the same status twice records nothing.
                        if (tx.InstanceData.Status != sNewStatus)
                        {
                            statusChanged = true;
                            var eventId = DatabaseAccessor.InsertBusinessProcessEvent(tx, "STATUS", tx.InstanceData.Status, sNewStatus, null);
                            //link events to activities
                            if (!string.IsNullOrEmpty(options.ActivityName) && eventId > 0)
                            {
                                DatabaseAccessor.LinkEventToActivity(tx, options.ActivityName, eventId);
                            }
                        }

                        //close it if we have to
                        if (options.CloseEntity)
                        {
                            // The end time is clamped to the start time so the duration is never
                            // negative; for example, a start of 10:00:05 and a stamp of 10:00:03
                            // give a duration of zero.
                            endDate = tx.TimeStampUTC;
                            if (endDate < tx.InstanceData.StartDate)
                            {
                                endDate = tx.InstanceData.StartDate;
                            }
                            duration = endDate - tx.InstanceData.StartDate;
                            //Update the WorkflowService DB process
                            duration2 = TypeKernel.Get<IEntityStatsCacheHandler>().UpdateEntityAverage(options.WorkflowId, duration.Value, tx);
                        }

                        // endDate already holds any existing end date, so an instance that was
                        // closed before is rewritten even when nothing else changed.
                        if (bNameChanged || endDate.HasValue || statusChanged || duration.HasValue)
                        {
                            //if the process is not active or name has been changed or the user wants to close the process
                            DatabaseAccessor.UpdateBusinessProcess(tx, endDate, sNewStatus, sNewName, 0, null, duration2);
                        }
                    }


                    if (options.EntityId > 0 && options.Profile != null && Connection != null)
                    {
                        //Update the ISE Entity
                        using (var bpDatabase = Connection.Repository.GetBusinessProcessDatabase())
                        {
                            using (var entity = bpDatabase.LookupEntityByID(options.EntityId))
                            {
                                //warn if the entity has already been closed
                                if (entity.EndDate.HasValue)
                                {
                                    Module.Warnings.Add(WER.FormatTrackingMessage(WFErr.BusinessProcessInstanceWasAlreadyClosed, options.EntityId));
                                }

                                // With no service row, the old status comes from the entity so
                                // that RecordStatusEvent and OldStatus still compare against a
                                // real value.
                                if (tx.InstanceData == null)
                                {
                                    sStatus = entity.Status;
                                    //do we want to make sure that the name did not change because
                                    //the get call to LF did not match the service database?
									//the repostitory entity did not exist, the while tried to get an LF
									//entity, but did not find one.  This was treated as an error, and we
									//replaced the instance name to the process name, and made the status
									//closed.  We really don't want to do this.  We want to let the rest of
									//the code carry on, and if the name is not set in LF, then so be it...
                                    //the workflow instance so we should use it to update the data
                                    //all this information should already be available in the service database
                                    //because we just updated in the previous transaction, but we are just
                                    //making sure that the values are synchronized
                                    if (options.UpdateProcessName && !string.IsNullOrWhiteSpace(options.ProcessName))
                                    {
                                        if (!string.IsNullOrWhiteSpace(options.ProcessName))
                                        {
                                            //the name is changing, we will update the repository instance too
                                            bNameChanged = sNewName != options.ProcessName;
                                            sNewName = options.ProcessName;
                                        }
                                        else
                                        {
                                            //the user gave us a blank name; since we must always set a
                                            //name for the process, we must raise an error here
                                            Module.Warnings.Add(WER.NewInvalidOperationException(WFErr.NewNameWasBlank));
                                        }
                                    }
                                }

								//check if we are overwriting the process name
                                if (bNameChanged)
                                {
                                    //change the name for real...
                                    entity.SetNameSafe(sNewName);
                                }

                                // The entity's resulting status replaces the database value in the
                                // returned reference, so the caller sees what the repository
                                // accepted.
                                sNewStatus = SetStatus(options, entity);
                                RecordStatusEvent(options, sStatus, sNewStatus, entity);

                                if (options.CloseEntity)
                                {
									//close it if we have to
                                    endDate = tx.TimeStamp;
                                    if (endDate < entity.StartDate)
                                    {
                                        endDate = entity.StartDate;
                                    }
                                    entity.EndDate = endDate;
                                    entity.UserInstructions = null;
                                }

								//save the process entities and any changes
								//we did above
                                if (options.CloseEntity && options.Flags.HasFlag(WorkflowBusinessProcessFlags.DeleteUponCompletion))
                                {
                                    entity.Delete();
                                }
                                else
                                {
                                    entity.Update();
                                }

                                //Update LF Process if this is the last step
                                if (duration2 > TimeSpan.Zero && (bool)ServerApplication.GetOptions().GetWorkflowOption(options.WorkflowId, WorkflowServerOptionType.UpdateBusinessProcessAverageInObnevio, true))
                                {
                                    // A failure here is logged and swallowed so that the instance
                                    // update and the commit still go ahead.
                                    try
                                    {
                                        using (LFBusinessProcess process = bpDatabase.LookupProcessByID(entity.BusinessProcessId))
                                        {
                                            process.AverageDuration = duration2.TotalSeconds;
                                            process.Update();
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        //If there is a problem updating the process don't worry about it
                                        //there are some cases where this will fail due to invalid map.
                                        WfLog.HandleException(ex);
                                    }
                                }
                            }
                        }
                    }
                    BusinessProcessEntityReference entityReference = new BusinessProcessEntityReference();
                    entityReference.DatabaseId = options.DatabaseId;
                    entityReference.EntityId = options.EntityId;
                    entityReference.EntityName = sNewName;
                    entityReference.EntityStatus = sNewStatus;

                    if (options.Profile != null)
                    {
                        entityReference.ProfileId = options.Profile.ProfileId.ToString();
                    }

                    result = new UpdateEntityTaskResult(entityReference);
                    result.OldStatus = sStatus;
                    result.TimeStamp = tx.TimeStamp;

                    tx.Commit();
                }
                catch
                {
                    tx.Rollback();
                    throw;
                }
            }

            return result;
        }

        #endregion

        /// <summary>
        /// Writes a status-change journal entry only when the flag is set and the status text
        /// changed, using an ordinal comparison; a journal failure becomes a warning.
        /// </summary>
        private void RecordStatusEvent(UpdateEntityTaskOptions options, string oldStatus, string newStatus, LFBusinessProcessEntity entity)
        {
            //is a flag set?
            if (options.Flags.HasFlag(WorkflowBusinessProcessFlags.UpdateHistoryUponStatusChange))
            {
                //did the status change?
                if (!string.Equals(oldStatus, newStatus))
                {
                    try
                    {
                        //create journal
                        var message = new StatusUpdateMessage(oldStatus, entity.Status, DateTime.UtcNow);
                        LFJournal journal = Connection.Repository.CreateJournal();
                        journal.CreateJournal(entity);

                        //create entry
                        string schema = BusinessProcessMessage.CreateJournalSchema("application/x-wf-status-change", "Workflow 9.0");
                        journal.AppendEntry(schema, message.SaveXml());
                        journal.Commit();
                    }
                    catch (Exception e)
                    {
                        Module.Warnings.Add(e);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the entity's status even when no status was set, so callers always receive the
        /// current value.
        /// </summary>
        private string SetStatus(UpdateEntityTaskOptions options, LFBusinessProcessEntity entity)
        {
            if (options.SetStatus)
            {
                entity.SetStatusSafe(options.Status);
            }
            return entity.Status;
        }
    }
}
