using System;
using System.Collections.Generic;
using System.Security.Principal;

using Obnevio.Workflow.ComponentModel.DataContracts.BusinessProcesses;

namespace Obnevio.Workflow.Database
{
    public interface IBusinessProcessDBAccessor : IDisposable
    {
        /// <summary>
        /// Starts a transaction for creating a new instance.
        /// </summary>
        /// <param name="instanceId">The instance id</param>
        /// <returns>The BusinessProcessTransaction</returns>
        BusinessProcessTransaction StartTransactionForInstanceCreation(Guid instanceId);

        /// <summary>
        /// Starts a transaction for updating an existing instance.
        /// </summary>
        /// <param name="internalId">The internal id of the instance</param>
        /// <returns>The BusinessProcessTransaction</returns>
        BusinessProcessTransaction StartTransactionForInstanceUpdate(long internalId);

        /// <summary>
        /// Starts a transaction for updating an existing step or inserting a new one if it doesn't exist.
        /// </summary>
        /// <param name="internalId">The internal id of the instance</param>
        /// <param name="name">The name of the step</param>
        /// <param name="reportingId">The reporting id of the step</param>
        /// <param name="dueDate">The due date of the step</param>
        /// <param name="instructions">The instructions of the step</param>
        /// <param name="parentStep">The parent id of the step</param>
        /// <param name="flags">The step flags</param>
        /// <returns>The BusinessProcessTransaction</returns>
        BusinessProcessTransaction StartTransactionForStepCreation(long internalId, string name, string reportingId, DateTime? dueDate, string instructions, long? parentStep, int flags);

        /// <summary>
        /// Links a step to the activity that created it.
        /// </summary>
        /// <param name="transaction">The business process transaction</param>
        /// <param name="activityName">The qualified activity name</param>
        void LinkStepToActivity(BusinessProcessTransaction transaction, string activityName);

        /// <summary>
        /// Links an event to the activity that created it.
        /// </summary>
        /// <param name="transaction">The business process transaction</param>
        /// <param name="activityName">The qualified activity name</param>
        /// <param name="eventId">The event id</param>
        void LinkEventToActivity(BusinessProcessTransaction transaction, string activityName, long eventId);

        /// <summary>
        /// Starts a transaction for updating an existing step created by an interactive activity.
        /// </summary>
        /// <param name="stepId">The step id</param>
        /// <returns>The BusinessProcessTransaction</returns>
        BusinessProcessTransaction StartTransactionForStepUpdate(long stepId);

        /// <summary>
        /// Returns the running time stats for a given instance of a business process. Instances are considered to be the same if they have the same reporting id.
        /// </summary>
        /// <param name="reportingId">The reporting id</param>
        /// <returns>Running time stats</returns>
        RunningTimeStats GetEntityStepStats(string reportingId);

        /// <summary>
        /// Returns the running time stats for a given instance of a business process using the given transaction if necessary. Instances are considered to 
        /// be the same if they have the same reporting id.
        /// </summary>
        /// <param name="reportingId">The reporting id</param>
        /// <param name="transaction">The transaction</param>
        /// <returns>Running time stats</returns>
        RunningTimeStats GetEntityStepStats(string reportingId, BusinessProcessTransaction transaction);

        /// <summary>
        /// Updates the business process record for the instance with the given id with the new values. If a value is null, the record
        /// for that instance will not be updated with it.
        /// </summary>
        /// <param name="instanceId">The instance id</param>
        /// <param name="endDate">The instance end date</param>
        /// <param name="status">The instance status</param>
        /// <param name="name">The instance name</param>
        /// <param name="flags">The instance flags. The end date should be updated if it's being set for the first time.</param>
        /// <param name="dueDate">The instance due date</param>
        /// <param name="averageDuration">The instance's knows average duration</param>
        void UpdateBusinessProcess(long instanceId, DateTime? endDate, string status, string name, int flags, DateTime? dueDate, TimeSpan averageDuration);

        /// <summary>
        /// Updates the business process record for the instance with the given transaction with the new values. If a value is null, the record
        /// for that instance will not be updated with it.
        /// </summary>
        /// <param name="transaction">The business process transaction</param>
        /// <param name="endDate">The instance end date</param>
        /// <param name="status">The instance status</param>
        /// <param name="name">The instance name</param>
        /// <param name="flags">The instance flags. The end date should be updated if it's being set for the first time.</param>
        /// <param name="dueDate">The instance due date</param>
        /// <param name="averageDuration">The instance's knows average duration</param>
        void UpdateBusinessProcess(BusinessProcessTransaction transaction, DateTime? endDate, string status, string name, int flags, DateTime? dueDate, TimeSpan averageDuration);

        /// <summary>
        /// Updates the business process data for the given transaction with the specified fields. If a business process data item with the given
        /// type and step id already exists, just the integer value is updated. If one does not exist, it will be inserted with a null string value.
        /// 
        /// If the step id is null, the BP data will be a top level BP data.
        /// </summary>
        /// <param name="transaction">The business process transaction</param>
        /// <param name="type">The BP data type</param>
        /// <param name="stepId">The step id</param>
        /// <param name="stringValue">The string value</param>
        /// <param name="integerValue">The integer value</param>
        void UpdateByIntegerOrInsertBusinessProcessData(BusinessProcessTransaction transaction, string type, long? stepId, string stringValue, int integerValue);

        /// <summary>
        /// Inserts a new business process trustee that corresponds to an AD group. If a duplicate record has already been inserted,
        /// this will just return the the id of that previous value (this also means that the display name will not be updated, even
        /// if it has changed).
        /// </summary>
        /// <param name="sddlValue">The SDDL value of the trustee</param>
        /// <param name="displayName">The display of the trustee</param>
        /// <param name="email">The email of the trustee</param>
        /// <param name="isGroup">True whether or not the trustee is a group, false otherwise</param>
        /// <returns>The id of the new or inserted value</returns>
        int InsertBusinessProcessTrustee(string sddlValue, string accountName, string displayName, string email, bool isGroup);

        /// <summary>
        /// Inserts a new business process trustee that corresponds to an AD group. If a duplicate record has already been inserted,
        /// this will just return the the id of that previous value (this also means that the display name will not be updated, even
        /// if it has changed).
        /// </summary>
        /// <param name="sid">The SID value of the trustee</param>
        /// <param name="displayName">The display of the trustee</param>
        /// <param name="email">The email of the trustee</param>
        /// <param name="isGroup">True whether or not the trustee is a group, false otherwise</param>
        /// <returns>The id of the new or inserted value</returns>
        int InsertBusinessProcessTrustee(SecurityIdentifier sid, string accountName, string displayName, string email, bool isGroup);

        /// <summary>
        /// Removes all business process data records with the given type and step id.
        /// </summary>
        /// <param name="transaction">The business process transaction</param>
        /// <param name="type">The BP data type</param>
        /// <param name="stepId">The step id</param>
        void ClearBusinessProcessData(BusinessProcessTransaction transaction, string type, long? stepId);

        /// <summary>
        /// Deletes all business process data records with the given type, step id, and integer value.
        /// </summary>
        /// <param name="transaction">The business process transaction</param>
        /// <param name="type">The BP data type</param>
        /// <param name="stepId">The step id</param>
        /// <param name="integerValue">The integer value</param>
        void DeleteBusinessProcessDataByTypeAndInteger(BusinessProcessTransaction transaction, string type, long? stepId, int integerValue);

        /// <summary>
        /// Marks the business process step as ended using the given transaction.
        /// </summary>
        /// <param name="transaction">The business process transaction</param>
        /// <param name="endTime">The end time</param>
        /// <param name="duration">The duration of the transaction</param>
        /// <param name="flags">The step flags</param>
        /// <param name="resolution">The resolution</param>
        /// <param name="avgDurationInMs">The average duration as of this completion</param>
        void CloseBusinessProcessStep(BusinessProcessTransaction transaction, DateTime endTime, TimeSpan duration, int flags, string resolution, long? avgDurationInMs);

        /// <summary>
        /// Assigns an end time to the participants of this step.
        /// </summary>
        /// <param name="transaction">The business process transaction</param>
        void CloseBusinessProcessStepParticipants(BusinessProcessTransaction transaction);

        #region Data Getters

        /// <summary>
        /// Gets the business process instance with the given id.
        /// </summary>
        /// <param name="instanceId">The instance id</param>
        /// <param name="isSystemCall">True if the function is being called outside of a workflow user's context. This will bypass certain security checks
        /// that normal users in workflow do not have access to.</param>
        /// <returns>The business process instance</returns>
        BusinessProcessInstanceData GetInstance(long instanceId, bool isSystemCall);

        /// <summary>
        /// Gets a list of all the events that have occurred from the beginning to the end of the given instance.
        /// </summary>
        /// <param name="instanceId">The instance id</param>
        /// <param name="isSystemCall">True if the function is being called outside of a workflow user's context. This will bypass certain security checks
        /// that normal users in workflow do not have access to.</param>
        /// <returns>The list of events</returns>
        List<BusinessProcessEventData> GetInstanceEvents(long instanceId, bool isSystemCall);

        /// <summary>
        /// Gets a list of all the participants of all the steps of the given instance.
        /// </summary>
        /// <param name="instanceId">The instance id</param>
        /// <param name="isSystemCall">True if the function is being called outside of a workflow user's context. This will bypass certain security checks
        /// that normal users in workflow do not have access to.</param>
        /// <returns>The list of participants</returns>
        List<BusinessProcessParticipantData> GetInstanceParticipants(long instanceId, bool isSystemCall);

        /// <summary>
        /// Gets a list of all the steps for the given instance.
        /// </summary>
        /// <param name="instanceId">The instance id</param>
        /// <param name="isSystemCall">True if the function is being called outside of a workflow user's context. This will bypass certain security checks
        /// that normal users in workflow do not have access to.</param>
        /// <returns>The list of steps</returns>
        List<BusinessProcessStepData> GetInstanceSteps(long instanceId, bool isSystemCall);

        /// <summary>
        /// Retrieves all the notification related data in preparation for generating and sending email notifications.
        /// </summary>
        /// <returns>The notification data list</returns>
        List<StepNotificationData> GetNotificationData();

        #endregion

        #region Data Inserters

        /// <summary>
        /// Inserts a new business process data row with the given attributes.
        /// </summary>
        /// <param name="transaction">The business process transaction</param>
        /// <param name="stepId">The step id</param>
        /// <param name="type">The BP data type</param>
        /// <param name="data">The string value</param>
        /// <param name="integerData">The integer value</param>
        /// <returns>The inserted value's id</returns>
        long InsertBusinessProcessData(BusinessProcessTransaction transaction, long? stepId, string type, string data, int? integerData);

        /// <summary>
        /// Inserts a new business process event.
        /// </summary>
        /// <param name="instanceId">The instance id</param>
        /// <param name="type">The BP event type</param>
        /// <param name="data1">The business process event data</param>
        /// <param name="data2">The business process event data</param>
        /// <param name="data3">The business process event data</param>
        /// <returns>The inserted value's id</returns>
        long InsertBusinessProcessEvent(long instanceId, string type, string data1, string data2, string data3);

        /// <summary>
        /// Inserts a new business process event with the given fields using the given transaction.
        /// </summary>
        /// <param name="transaction">The business process transaction</param>
        /// <param name="type">The BP event type</param>
        /// <param name="data1">The business process event data</param>
        /// <param name="data2">The business process event data</param>
        /// <param name="data3">The business process event data</param>
        /// <returns>The inserted value's id</returns>
        long InsertBusinessProcessEvent(BusinessProcessTransaction transaction, string type, string data1, string data2, string data3);

        /// <summary>
        /// Inserts a new business process instance.
        /// </summary>
        /// <param name="transaction">The business process transaction</param>
        /// <param name="instanceId">The instance id</param>
        /// <param name="name">The instance name</param>
        /// <param name="status">The instance status</param>
        /// <param name="workflowId">The workflow id</param>
        /// <param name="flags">The instance flags</param>
        /// <param name="dueDate">The instance due date</param>
        /// <param name="averageDuration">The known average duration of the instance after insertion</param>
        void InsertBusinessProcessInstance(BusinessProcessTransaction transaction, long instanceId, string name, string status, int workflowId, int flags, DateTime? dueDate, TimeSpan averageDuration);

        /// <summary>
        /// Inserts a new business process instance that is considered closed. It will not be associated with an end time at first.
        /// </summary>
        /// <param name="transaction">The business process transaction</param>
        /// <param name="instanceId">The instance id</param>
        /// <param name="name">The instance name</param>
        /// <param name="status">The instance status</param>
        /// <param name="workflowId">The workflow id</param>
        /// <param name="timestamp">The timestamp during the workflow definition that appears best suited as the initial completion time</param>
        /// <param name="flags">The instance flags</param>
        /// <param name="dueDate">The instance due date</param>
        /// <param name="averageDuration">The known average duration of the instance after insertion</param>
        void InsertBusinessProcessInstanceAsClosed(BusinessProcessTransaction transaction, long instanceId, string name, string status, int workflowId, DateTime timestamp, int flags, DateTime? dueDate, TimeSpan averageDuration);

        /// <summary>
        /// Inserts a new business process participant with the given properties in the given transaction.
        /// </summary>
        /// <param name="transaction">The business process transaction</param>
        /// <param name="roleId">The business process role id</param>
        /// <param name="trusteeId">The business process trustee id</param>
        /// <param name="delegatedFromId">The id of the previous participant that this was delegated from</param>
        /// <param name="flags">The participant's flags</param>
        /// <returns>The inserted participant's id</returns>
        long InsertBusinessProcessParticipant(BusinessProcessTransaction transaction, int roleId, int trusteeId, long? delegatedFromId, int flags);

        /// <summary>
        /// Inserts a new business process role with the given properties.
        /// </summary>
        /// <param name="workflowId">The workflow id</param>
        /// <param name="name">The name of the step</param>
        /// <param name="flags">The step flags</param>
        int InsertBusinessProcessRole(int workflowId, string name, int flags);

        /// <summary>
        /// Inserts a new business process step with the given details.
        /// </summary>
        /// <param name="instanceId">The parent instance's id</param>
        /// <param name="name">The name of the step</param>
        /// <param name="reportId">The reporting id of the step</param>
        /// <param name="dueDate">The due date of the step</param>
        /// <param name="instructions">The instructions of the step</param>
        /// <param name="parentId">The id of the parent step</param>
        /// <param name="flags">The step flags</param>
        /// <param name="avgDurationInMs">The average duration that this step has taken in milliseconds</param>
        /// <returns>The inserted step's id</returns>
        long InsertBusinessProcessStep(long instanceId, string name, string reportId, DateTime? dueDate, string instructions, long? parentId, int flags, long? avgDurationInMs);

        #endregion

        #region Specialty Data Getters/Setters

        /// <summary>
        /// Gets the participants of the given transaction.
        /// </summary>
        /// <param name="transaction">The business process transaction</param>
        /// <param name="activeStepsOnly">Whether or not the participants should only come from active steps of the transaction</param>
        /// <returns>The list of participants</returns>
        List<BusinessProcessParticipantData> GetStepParticipants(BusinessProcessTransaction transaction, bool activeStepsOnly);

        /// <summary>
        /// Completes the given participant in the transaction and creates another participant record in its place that isn't completed.
        /// </summary>
        /// <param name="transaction">The business process transaction</param>
        /// <param name="existingParticipantId">The existing participant id</param>
        /// <param name="newParticipantId">The new participant id</param>
        /// <param name="dateTime">The time that it was delegated</param>
        /// <param name="isSystemCall">True if the function is being called outside of a workflow user's context. This will bypass certain security checks
        /// that normal users in workflow do not have access to.</param>
        void DelegateParticipant(BusinessProcessTransaction transaction, long existingParticipantId, long newParticipantId, DateTime dateTime, bool isSystemCall);

        /// <summary>
        /// Changes the instructions of the step in the given transaction.
        /// </summary>
        /// <param name="transaction">The business process transaction</param>
        /// <param name="newInstructions">The new instructions</param>
        /// <param name="isSystemCall">True if the function is being called outside of a workflow user's context. This will bypass certain security checks
        /// that normal users in workflow do not have access to.</param>
        void UpdateStepInstructions(BusinessProcessTransaction transaction, string newInstructions, bool isSystemCall);

        /// <summary>
        /// Changes the due date of the step in the given transaction.
        /// </summary>
        /// <param name="transaction">The business process transaction</param>
        /// <param name="newDueDate">The new due date</param>
        /// <param name="isSystemCall">True if the function is being called outside of a workflow user's context. This will bypass certain security checks
        /// that normal users in workflow do not have access to.</param>
        void UpdateStepDueDate(BusinessProcessTransaction transaction, DateTime? newDueDate, bool isSystemCall);

        /// <summary>
        /// Returns the running time stats for a given workflow id.
        /// </summary>
        /// <param name="workflowId">The workflow id</param>
        /// <returns>Running time stats</returns>
        RunningTimeStats GetEntityStats(int workflowId);

        /// <summary>
        /// Returns the running time stats for a given workflow id using the given transaction if necessary.
        /// </summary>
        /// <param name="workflowId">The workflow id</param>
        /// <param name="transaction">The transaction</param>
        /// <returns>Running time stats</returns>
        RunningTimeStats GetEntityStats(int workflowId, BusinessProcessTransaction transaction);

        #endregion
    }
}
