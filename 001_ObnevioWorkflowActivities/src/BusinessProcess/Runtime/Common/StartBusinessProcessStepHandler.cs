/*
 * Starts a step of a business process: it opens a step-creation transaction, links it to its
 * activity, records each participant as trustee and participant rows, and commits. When the
 * options name a repository entity, the step's instructions, participants and timing are also
 * appended to that entity's user instructions XML and saved. Participants that need a lookup are
 * resolved through the inherited FindTrustee, and unresolved ones become warnings rather than
 * errors.
 */
using System;
using System.Collections.Generic;

using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.Workflow.Activities.BusinessProcess;
using Obnevio.Workflow.BusinessProcess.Instructions;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Database;
using Obnevio.Workflow.Runtime;

namespace Obnevio.Workflow.Activities.BusinessProcess.Runtime.Common
{
  internal class StartBusinessProcessStepHandler : BusinessProcessStepHandlerBase
  {
    /// <summary>
    /// Message id for the warning raised when a named participant cannot be resolved.
    /// </summary>
    private const int UnableToLookupParticipantMessageId = 698;

    #region Constructor

    public StartBusinessProcessStepHandler(LFConnection connection, IObnevioTaskModule module)
            : base(connection, module)
    {
    }
    
    #endregion

    #region Create Steps

    /// <summary>
    /// Returns the step id, UTC start time and the trustee found for each role. Any exception rolls
    /// back the whole step, participant rows included.
    /// </summary>
    public EntityStepTaskResults CreateEntityStep(EntityStepTaskOptions options)
    {
      EntityStepTaskResults retVal = new EntityStepTaskResults();
      var reporting = options.ReportingOptions;
      using (var transaction = DatabaseAccessor.StartTransactionForStepCreation(
          options.DatabaseEntityId, reporting.StepName, reporting.ReportingId, options.DueDate, 
          options.Instructions, options.ParentStep, 0))
      {
        try
        {
          this.DatabaseAccessor.LinkStepToActivity(transaction, options.ActivityName);
          retVal.StartTime = transaction.TimeStampUTC;
          retVal.StepId = transaction.StepId;

          // Participants are registered before the entity update because their list is written
          // into the step instructions.
          var participants = RegisterParticipants(options, transaction, retVal);

          // A step without a repository entity id only gets database rows.
          if (options.EntityId >  0)
          {
            using (var database = Connection.Repository.GetBusinessProcessDatabase())
            {
              using (var entity = database.LookupEntityByID(options.EntityId))
              {
                this.ObnevioEntity = entity;
                try
                {
                  var userInstructionsDocument = new UserInstructionsDocument();
                  // The entity's existing instructions are loaded and the new step appended, so
                  // instructions for earlier steps are kept.
                  userInstructionsDocument.LoadXml(entity.UserInstructions);

                  StepInstructions instructionsForStep = new StepInstructions();
                  instructionsForStep.StepId = transaction.StepId;
                  instructionsForStep.StepName = reporting.StepName;
                  instructionsForStep.Text = options.Instructions;
                  instructionsForStep.Participants = participants;
                  instructionsForStep.DueDateUTC = options.DueDate;
                  instructionsForStep.StartTimeUTC = transaction.TimeStampUTC;
                  // A step with no parent gets parent id 0.
                  instructionsForStep.ParentStepId = options.ParentStep.GetValueOrDefault();
                  instructionsForStep.ParentStepName = options.ParentStepName;

                  userInstructionsDocument.AddStepInstructions(instructionsForStep);

                  entity.UserInstructions = userInstructionsDocument.SaveXml();
                  entity.Update();
                }
                catch (Exception ex)
                {
                  // An e_cr_only_skactivity error is downgraded to a warning and the step still
                  // commits. Other LFSO errors are rethrown wrapped in LFSOException, and anything
                  // else is rethrown as is.
                  if (LFSOException.IsCRException(ex, CrErrorEnum.e_cr_only_skactivity))
                  {
                    Module.Warnings.Add(new LFSOException(ex));
                  }// if CrErrorEnum.e_cr_only_skactivity
                  else if (LFSOException.IsLFSOException(ex))
                  {
                    throw new LFSOException(ex);
                  }//else
                  else
                  {
                    throw;
                  }//else
                }//catch
                finally
                {
                  this.ObnevioEntity = null;
                }//finally              
              }//using-database-entity
            }//using-LF-database
          }//if

          transaction.Commit();
        }//try
        catch
        {
          transaction.Rollback();
          throw;
        }
      }//using

      return retVal;
    }//CreateEntityStep

    /// <summary>
    /// Builds the StepParticipant list that is written into the entity's step instructions.
    /// </summary>
    private List<StepParticipant> RegisterParticipants(EntityStepTaskOptions options, BusinessProcessTransaction transaction, EntityStepTaskResults results)
    {
      List<StepParticipant> participants = new List<StepParticipant>();
      var reporting = options.ReportingOptions;
      foreach (var participant in options.Participants)
      {
        var trustee = participant.Trustee;
        if (participant.RequiresLookup)
        {
          // FindTrustee's result replaces the supplied trustee even when it is null.
          trustee = FindTrustee(participant.Trustee.AccountName, participant.Trustee.Id);
        }//if
        // Each role's trustee is recorded even when null; if a role name repeats, the last
        // participant's trustee is kept.
        results.Trustees[participant.RoleName] = trustee;

        // A missing trustee with a blank account name is skipped without a warning.
        if (trustee == null && !string.IsNullOrWhiteSpace(participant.Trustee.AccountName))
        {
          Module.Warnings.Add(WER.FormatTrackingMessage(UnableToLookupParticipantMessageId, participant.Trustee.AccountName));
        }//if
        else if (trustee != null)
        {
          // The trustee row is inserted first because its returned id is what the participant row
          // refers to.
          int trusteeId = transaction.Accessor.InsertBusinessProcessTrustee(
              trustee.Id, trustee.AccountName, trustee.DisplayName, trustee.Email, trustee.IsGroup);

          transaction.Accessor.InsertBusinessProcessParticipant(
              transaction, participant.DatabaseRoleId, trusteeId, null, 0);

          StepParticipant part = new StepParticipant();
          part.SID = trustee.Id;
          part.RoleName = participant.RoleName;
          part.AccountName = trustee.AccountName;
          participants.Add(part);          
        }//else if
      }//foreach

      return participants;
    }//RegisterParticipant



    #endregion
  }//StartBusinessProcessStepHandler class
}//namespace
