namespace Obnevio.Workflow.BusinessProcess.Parameters
{
    /// <summary>
    /// Checkboxes require MultiValued true and RadioButtons require it false. DropDownList is 2 and
    /// Unknown is last, at 3.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum ChoiceInstructionStyle
    {
        /// <summary>
        /// The parameter is rendered using a set of CheckBoxes. MultiValued = true required.
        /// </summary>
        [SRDisplayName("Checkboxes")]
        Checkboxes,

        /// <summary>
        /// The parameter is renedered using a set of RadioButtons. MultiValued = false required.
        /// </summary>
        [SRDisplayName("RadioButtons")]
        RadioButtons,

        /// <summary>
        /// The parameter is rendered using a dropdown list.
        /// </summary>
        [SRDisplayName("DropDownList")]
        DropDownList,

        /// <summary>
        /// Represents a ChoiceInstructionStyle not yet known to this assembly version.
        /// </summary>
        [SRDisplayName("Unknown")]
        Unknown
    }
}
