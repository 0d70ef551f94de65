namespace Obnevio.Workflow.BusinessProcess.Parameters
{
    /// <summary>
    /// Unknown (0) is the fallback when XML carries a Type this version cannot name. The factory
    /// still builds a parameter for it, and ReadXml flags it when it is required with no default.
    /// Members are numbered in order, so new ones belong at the end.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum InstructionParameterType
    {
        /// <summary>
        /// Represents a parameter type not known to this assembly version.
        /// </summary>
        [SRDisplayName("Parameter_Unknown")]
        Unknown = 0,

        /// <summary>
        /// A single-lined piece of text that is rendered as a label on the start form.
        /// Physically, the value is not stored and this type of parameter is ignored.
        /// </summary>
        [SRDisplayName("Parameter_Label")]
        Label,

        /// <summary>
        /// Single or multi-line string data.
        /// </summary>
        [SRDisplayName("Parameter_Text")]
        Text,

        /// <summary>
        /// A set of string values where only certain values can be chosen.
        /// </summary>
        [SRDisplayName("Parameter_Choice")]
        Choice,

        /// <summary>
        /// Integer or decimal data.
        /// </summary>
        [SRDisplayName("Parameter_Number")]
        Number,

        /// <summary>
        /// Date, time, or date and time data.
        /// </summary>
        [SRDisplayName("Parameter_DateTime")]
        DateTime,

        /// <summary>
        /// True, false, or indeterminate data.
        /// </summary>
        [SRDisplayName("Parameter_Boolean")]
        Boolean,

        /// <summary>
        /// Data which represents a person's security identification.
        /// </summary>
        [SRDisplayName("Parameter_Trustee")]
        Trustee,

        /// <summary>
        /// A file.
        /// </summary>
        [SRDisplayName("Parameter_Attachment")]
        Attachment,

        /// <summary>
        /// A header component.
        /// </summary>
        [SRDisplayName("Parameter_SectionHeader")]
        SectionHeader,

        /// <summary>
        /// An image component.
        /// </summary>
        [SRDisplayName("Parameter_ImageHeader")]
        ImageHeader,
    }
}
