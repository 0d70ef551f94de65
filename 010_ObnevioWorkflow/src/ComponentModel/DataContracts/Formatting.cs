using System;
using System.Runtime.Serialization;

namespace Obnevio.Workflow.ComponentModel.DataContracts
{
    /// <summary>What a client asks of a workflow shown read-only as HTML (KnownOperation.FormatWorkflow).</summary>
    [DataContract]
    [Serializable]
    public class FormatWorkflowData
    {
        [DataMember] public FormatWorkflowTypeData FormatType { get; set; }

        /// <summary>The culture name the page is written in.</summary>
        [DataMember] public string Language { get; set; }

        [DataMember] public FormatWorkflowOptionsData OptionFlags { get; set; }
    }

    /// <summary>The page made of a workflow: the plain one, or the business process designer's (with its starting instructions).</summary>
    [DataContract]
    public enum FormatWorkflowTypeData
    {
        [EnumMember] Html = 0,
        [EnumMember] HtmlBusinessProcessDesigner = 1,
    }

    [Flags]
    [DataContract]
    public enum FormatWorkflowOptionsData
    {
        [EnumMember] None = 0,
        /// <summary>Make the page again instead of answering with the server's cached one.</summary>
        [EnumMember] Refresh = 1,
    }

    /// <summary>What a client asks of an instance report (KnownOperation.GenerateInstanceReport).</summary>
    [DataContract]
    [Serializable]
    public class InstanceReportOptionData
    {
        [DataMember] public InstanceReportOptionFlagsData OptionFlags { get; set; }
    }

    /// <summary>What an instance report includes besides the instance, its parameters and invoked instances.</summary>
    [Flags]
    [DataContract]
    public enum InstanceReportOptionFlagsData
    {
        [EnumMember] None = 0,
        [EnumMember] IncludeActivityDetails = 1,
        [EnumMember] IncludeFutureActivityDetails = 2,
        [EnumMember] GenerateActivityExceptionDetails = 4,
        [EnumMember] IncludeSqlActivityQuery = 8,
        [EnumMember] IncludeErrorLineNumbers = 16,
    }
}
