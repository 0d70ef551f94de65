/*
 * Declares the COM contract for a starting-instructions document, which is filled from XML by
 * LoadXml. An entry can be tested against the document's entry filter, a workflow can be started,
 * and the outcome is read from the returned response. ResponseErrorCode classifies that outcome,
 * with Success as 0.
 */
namespace Obnevio.Workflow.BusinessProcess
{
    using System;
    using System.Runtime.InteropServices;
    using Obnevio.Workflow.BusinessProcess.Filters;

    /// <summary>
    /// Represents the starting step instructions document that reside on the step.  
    /// </summary>
    [ComVisible(true)]
    [Guid("8165A718-14CE-4C8F-A45D-315B882F17D5")]
    public interface IStartingInstructionsDocument
    {
        bool IsActive { get; }
        string StartingParameterFormURL { get; }
        int IconIndex { get; set; }
        string Instructions { get; }
        IProcessInformation StartingWorkflowInformation { get; }
        /// <summary>
        /// Two ways to test an entry exist: this one uses path and kind flags alone.
        /// MatchesEntryFilterEx takes the full IEntryFilterData bundle, which also carries
        /// template, extension, MIME type, page count and user.
        /// </summary>
        bool MatchesEntryFilter(string fullEntryPath, EntryTypeChoices entryType);
        bool MatchesEntryFilterEx(IEntryFilterData entryFilterData);

        void LoadXml(string documentXml);
        /// <summary>
        /// Parameter names are marshaled as a COM SAFEARRAY of BSTR elements and values as a
        /// SAFEARRAY of VARIANT elements.
        /// </summary>
        IStartWorkflowResponse StartWorkflow(IStartingWorkflowInformation startingWorkflowInformation, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)]string[] parameterNames, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_VARIANT)]object[] parameterValues);
    }

    /// <summary>
    /// Represents the response from attempting to start a workflow
    /// </summary>
    [Guid("4460A955-39B4-4F76-85F2-4D4506C3ABBE")]
    public interface IStartWorkflowResponse
    {
        ResponseErrorCode ResponseErrorCode { get; set; }
        int DetailedErrorCode { get; set; }
        string DetailedErrorMessage { get; set; }
        string WorkflowInstanceId { get; set; }
    }

    [Guid("A9FCF2DB-ACDA-4AA6-985C-2181988C914A")]
    public enum ResponseErrorCode
    {
        Success = 0,
        PreconditionFailed = 1,
        ObnevioError  = 2,
        WorkflowError  = 3,
        NetworkError  = 4,
        /// <summary>
        /// UnknownError is 100, not 5, leaving a gap after NetworkError (4).
        /// </summary>
        UnknownError  = 100
    }

}
