/*
 * Creates a business process instance in the workflow database and, when the options ask for it, a
 * matching business process entity in the repository. CreateBusinessProcess opens one
 * instance-creation transaction, inserts the instance row, a status event and submitter data, and
 * returns a reference built from the transaction's internal id. With CreateEntityFlag set,
 * CreateObnevioBusinessProcessEntity resolves the process id, creates the repository entity,
 * optionally journals its status and records a link event. Without it, associated entries are only
 * stored against the database instance.
 */
using System;
using System.Globalization;

using Obnevio.Connection.Lfso;
using Obnevio.Workflow;
using Obnevio.Workflow.Activities.BusinessProcess;
using Obnevio.Workflow.BusinessProcess.Messages;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.BusinessProcess;
using Obnevio.Workflow.Database;

namespace Obnevio.Workflow.Activities.BusinessProcess.Runtime.Common
{
  /// <summary>
  /// This class provides logic for creating business processes.
  /// </summary>
  internal class CreateBusinessProcessHandler : BusinessProcessHandlerBase
  {
    /// <summary>
    /// Message id passed to WER when no business process id can be resolved for the definition.
    /// </summary>
    private const int CreateProcessErrorMessageId = 687;

    #region Constructor

    public CreateBusinessProcessHandler(LFConnection connection, ComponentModel.IObnevioTaskModule module)
            : base(connection, module, null)
    {
    }

    #endregion

    #region Create Business Process and Steps

    /// <summary>
    /// Create a business process with a given name.
    /// </summary>
    /// <param name="options">The options describing the business process to create.</param>
    /// <returns>A wrapper around the business process being created.</returns>
    public CreateEntityTaskResult CreateBusinessProcess(CreateEntityTaskOptions options)
    {
      // Stays null only if an exception leaves the method; otherwise it wraps a reference whose
      // DatabaseId is the transaction's internal id.
      CreateEntityTaskResult result = null;
      using (var transaction = DatabaseAccessor.StartTransactionForInstanceCreation(options.InstanceId))
      {
        try
        {
          var entityName = options.EntityName;
          long? processDatabaseId;
          processDatabaseId = null;

          // Status is empty unless SetStatus is set, and an empty status means no STATUS event is
          // written below.
          var status = options.SetStatus ? options.Status : string.Empty;
          if (options.ParentEntityId > 0)
          {
            processDatabaseId = options.ParentDatabaseId;
          }

          // An instance with no activities to execute is inserted already closed at the
          // transaction's UTC timestamp.
          if (!options.NoActivitiesToExecute)
          {
            DatabaseAccessor.InsertBusinessProcessInstance(transaction, transaction.InternalId, entityName, status, options.Definition.DatabaseId, 0,
                null, TimeSpan.Zero);
          }
          else
          {
            DatabaseAccessor.InsertBusinessProcessInstanceAsClosed(transaction, transaction.InternalId, entityName, status, options.Definition.DatabaseId, transaction.TimeStampUTC, 0,
                null, TimeSpan.Zero);
          }

          if (!string.IsNullOrEmpty(status))
          {
            var instanceEventId = DatabaseAccessor.InsertBusinessProcessEvent(transaction, "STATUS", string.Empty, status, null);
          }

          // Submitter name and SID are written together, only when the name is not blank; the SID
          // itself is not checked.
          if (!string.IsNullOrWhiteSpace(options.SubmitterName))
          {
            DatabaseAccessor.InsertBusinessProcessData(transaction, null, "$SUBMITTER", options.SubmitterName, null);
            DatabaseAccessor.InsertBusinessProcessData(transaction, null, "$SUBMITTER_SID", options.SubmitterSID, null);
          }

          BusinessProcessEntityReference entityReference = BusinessProcessEntityReference.Create(entityName, status);
          entityReference.DatabaseId = transaction.InternalId;
          result = new CreateEntityTaskResult(entityReference);

          // Associated entries are gathered once, then attached either through the repository
          // entity path or directly to the database instance, in Append mode either way.
          var associatedEntryCollection = GetAssociatedEntries(options.AssociatedEntries, options.AssociatedEntryFiles);

          if (options.Flags.HasFlag(WorkflowBusinessProcessFlags.CreateEntityFlag))
          {
            this.CreateObnevioBusinessProcessEntity(options, transaction, entityReference, associatedEntryCollection);
          }
          else
          {
            this.SetAssociatedEntryIds(transaction, associatedEntryCollection, UpdateEntityOptionsBase.AssociateMethod.Append, false,
                entityReference.DatabaseId, true, options.Definition.DatabaseId);
          }

        }
        catch
        {
          transaction.Rollback();
          throw;
        }//catch
        finally
        {
          transaction?.Commit();
        }//finally
      }//usign

      return result;
    }

    /// <summary>
    /// Expects reference.DatabaseId to already hold the transaction's internal id. On success it
    /// sets ProfileId and EntityId on the reference, the same object the caller's result wraps.
    /// </summary>
    private void CreateObnevioBusinessProcessEntity(CreateEntityTaskOptions options, BusinessProcessTransaction transaction, BusinessProcessEntityReference reference,
        EntryInformationCollection associatedEntries)
    {
      using (var bpDatabase = Connection.Repository.GetBusinessProcessDatabase())
      {
        using (var entity = bpDatabase.CreateBusinessProcessEntity())
        {
          try
          {
            // The entity is exposed through ObnevioEntity only while it is being filled in, and
            // is cleared in finally even when creation throws.
            this.ObnevioEntity = entity;

            // Resolved first so that a missing process id throws before the entity is created.
            SetObnevioBusinessProcessId(options, bpDatabase, entity);

            this.SetAssociatedEntryIds(transaction, associatedEntries, UpdateEntityOptionsBase.AssociateMethod.Append, false, reference.DatabaseId, true, options.Definition.DatabaseId);

            entity.SetNameSafe(reference.EntityName);
            if (options.ParentEntityId > 0)
            {
              entity.ParentEntityId = options.ParentEntityId;
            }
            entity.SetStatusSafe(reference.EntityStatus);
            entity.SourceID = options.SourceId;
            // The entity starts at the transaction's timestamp; with no activities to execute it
            // also ends at that moment.
            entity.StartDate = transaction.TimeStamp;
            if (options.NoActivitiesToExecute)
            {
              entity.EndDate = entity.StartDate;
            }

            // Journaling and the reference's ids need the entity to exist, so they come after
            // Create.
            entity.Create();

            this.RecordMilestoneEvent(options, transaction.TimeStamp, entity);
            reference.ProfileId = options.Profile.ProfileId.ToString();
            reference.EntityId = entity.Id;
          }
          finally
          {
            this.ObnevioEntity = null;
          }

          try
          {
            // By this point the entity already exists, so a failure to record the link event is
            // only added as a module warning.
            DatabaseAccessor.InsertBusinessProcessEvent(transaction, "LINKED_TO_LF_ENTITY",
                Connection.Repository.ServerName, Connection.Repository.DatabaseName,
                entity.Id.ToString(CultureInfo.InvariantCulture));
          }
          catch (Exception ex)
          {
            Module.Warnings.Add(ex);
          } //catch
        }//using-entity
      }//using-database
    }

    /// <summary>
    /// Writes a status-change journal entry only when SendJournalFlag is set, with an empty old
    /// status and the entity's status as the new one at startDate. Any exception becomes a module
    /// warning, so creation does not fail.
    /// </summary>
    private void RecordMilestoneEvent(CreateEntityTaskOptions options, DateTime startDate, LFBusinessProcessEntity entity)
    {
      if (options.Flags.HasFlag(WorkflowBusinessProcessFlags.SendJournalFlag))
      {
        try
        {
          StatusUpdateMessage statusMessage = new StatusUpdateMessage(string.Empty, entity.Status, startDate);
          LFJournal journal = Connection.Repository.CreateJournal();
          journal.CreateJournal(entity);
          string schema = BusinessProcessMessage.CreateJournalSchema("application/x-wf-status-change", "Workflow 9.0");
          journal.AppendEntry(schema, statusMessage.SaveXml());
          journal.Commit();
        }
        catch (Exception ex)
        {
          Module.Warnings.Add(ex);
        }
      }
    }

    /// <summary>
    /// A positive definition Id is used directly. Otherwise the first live process with the
    /// definition's name whose Source equals "WF:" plus the service name is chosen.
    /// </summary>
    private static void SetObnevioBusinessProcessId(CreateEntityTaskOptions options, LFBusinessProcessDatabase database, LFBusinessProcessEntity entity)
    {
      var definition = options.Definition;
      if (definition != null)
      {
        if (definition.Id > 0)
        {
          entity.BusinessProcessId = definition.Id;
        }//if
        else if (!string.IsNullOrEmpty(definition.Name))
        {
          string source = string.Format("WF:{0}", ServerApplication.Instance.ServiceName);
          foreach (var process in database.GetLiveProcessesByName(definition.Name))
          {
            if (process.Source == source)
            {
              entity.BusinessProcessId = process.Id;
              break;
            }//if
          }//foreach
        }//else if
      }//if

      // Fails whenever the id is still not positive after the lookup, passing the definition's
      // name and id, or Unknown for both when there is no definition.
      if (entity.BusinessProcessId <= 0)
      {
        if (definition != null)
        {
          throw WER.NewInvalidOperationException(
              CreateProcessErrorMessageId,
              definition.Name,
              definition.Id);
        }//if
        else
        {
          throw WER.NewInvalidOperationException(
               CreateProcessErrorMessageId,
               CommonWorkflowStrings.Unknown,
               CommonWorkflowStrings.Unknown);
        }//else
      }//if
    }

    #endregion
  }//class
}//namespace
