namespace Obnevio.Workflow.BusinessProcess.Filters
{
    /// <summary>
    /// String is 0 and the rest follow in order, so new members belong at the end. Short holds
    /// 16-bit values and Long holds 32-bit values.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum MetadataFieldType
    {
        /// <summary>
        /// A simple string field.
        /// </summary>
        [SRDisplayName("FieldType_String")]
        String,

        /// <summary>
        /// A date field.
        /// </summary>
        [SRDisplayName("FieldType_Date")]
        Date,

        /// <summary>
        /// A time field.
        /// </summary>
        [SRDisplayName("FieldType_Time")]
        Time,

        /// <summary>
        /// A date and time field.
        /// </summary>
        [SRDisplayName("FieldType_DateTime")]
        DateTime,

        /// <summary>
        /// A field with a predefined set of values.
        /// </summary>
        [SRDisplayName("FieldType_List")]
        List,

        /// <summary>
        /// A field with a decimal or integral value that can be bounded
        /// by a lower and upper limit, have a display format mask applied 
        /// to it, and use units and calculation types on it.
        /// </summary>
        [SRDisplayName("FieldType_Numeric")]
        Numeric,

        /// <summary>
        /// An image or blob of binary data.
        /// </summary>
        [SRDisplayName("FieldType_Binary")]
        Binary,

        /// <summary>
        /// A 16-bit integral field.
        /// </summary>
        [SRDisplayName("FieldType_Short")]
        Short,

        /// <summary>
        /// A 32-bit integral field.
        /// </summary>
        [SRDisplayName("FieldType_Long")]
        Long,
    }
}
