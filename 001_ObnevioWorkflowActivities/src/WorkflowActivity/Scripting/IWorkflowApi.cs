/*
 * Scripting contract over a workflow instance: read-only identity properties, token resolution and
 * lookup, token writing at workflow or activity scope, tracking messages at three levels, and
 * completing or terminating the workflow. Many operations come as overload families, such as
 * TrackError taking a plain message, a format string with arguments, or an Exception.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace WorkflowActivity.Scripting
{
    public interface IWorkflowApi
    {
        string Initiator { get; }
        int WorkflowVersion { get; }
        Guid InstanceId { get; }
        int WorkflowId { get; }
        string WorkflowName { get; }

        object ExecuteCommand(object command);
        string ResolveToken(string textToResolve, bool makeBlank);
        object ResolveTokenToValue(string textToResolve);
        object GetTokenValueFromName(string tokenName);
        /// <summary>
        /// GetTokenAsMultiValue returns a list of values, while the AsString overloads pick one
        /// value by index, taken as int in one overload and as string in the two that also take a
        /// regular expression.
        /// </summary>
        List<object> GetTokenAsMultiValue(string tokenName);
        string GetTokenValueFromNameAsString(string tokenName, int index);
        string GetTokenValueFromNameAsString(string tokenName, string regExp, string index);
        string GetTokenValueFromNameAsString(string tokenName, string regExp, string index, string format);
        /// <summary>
        /// SetTokenValue and SetActivityTokenValue share signatures, the bool variants adding a
        /// convertToString choice; the SetMultiValue methods take an ICollection instead of a
        /// single value.
        /// </summary>
        void SetTokenValue(string tokenName, object tokenValue);
        void SetTokenValue(string tokenName, object tokenValue, bool convertToString);
        void SetActivityTokenValue(string tokenName, object tokenValue, bool convertToString);
        void SetActivityTokenValue(string tokenName, object tokenValue);
        void TrackError(string message);
        void TrackError(string message, params object[] formatArgs);
        void TrackError(Exception error);
        void TrackWarning(string message);
        void TrackWarning(string message, params object[] formatArgs);
        void TrackWarning(Exception error);
        void TrackInformation(string message);
        void TrackInformation(string message, params object[] formatArgs);
        void TrackEntry(int entryId, string entryFullpath, string entryRepository, string entryServer, Guid entryGUID);
        void Track(string trackingKey, object trackingData);
        void TerminateWorkflow();
        void TerminateWorkflow(string reason);
        void CompleteWorkflow();
        void CompleteWorkflow(string reason);
        bool IsScriptAssembly(string assemblyName);
        void SetMultiValueToken(string tokenName, ICollection collection, bool convertToString);
        void SetMultiValueActivityToken(string tokenName, ICollection collection, bool convertToString);
    }
}
