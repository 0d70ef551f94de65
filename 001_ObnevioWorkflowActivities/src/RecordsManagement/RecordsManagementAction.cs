/*
 * Records-management actions numbered 0 to 8 in declaration order, each paired with a localized
 * display-name key; None is the zero default.
 */
namespace Obnevio.Workflow.Activities.RecordsManagement
{
    /// <summary>
    /// Values are implicit, so inserting a member mid-list renumbers every member after it.
    /// </summary>
    public enum RecordsManagementAction
    {
        [SRDisplayName("Records_Management_None")]
        None = 0,
        [SRDisplayName("Records_Management_Set_Filing_Date")]
        SetFilingDate,
        [SRDisplayName("Records_Management_Set_Event_Dates")]
        SetEventDates,
        [SRDisplayName("Records_Management_Cut_Off")]
        Cutoff,
        [SRDisplayName("Records_Management_Set_Retention_Schedule")]
        SetRetentionSchedule,
        /// <summary>
        /// AddFreeze, value 5, is shown through the Add_Hold display key, and DeleteFreeze, value
        /// 6, through Remove_Hold.
        /// </summary>
        [SRDisplayName("Records_Management_Add_Hold")]
        AddFreeze,
        [SRDisplayName("Records_Management_Remove_Hold")]
        DeleteFreeze,
        [SRDisplayName("Records_Management_Assign_Cutoff_Instruction")]
        AssignCutoffInstruction,
        [SRDisplayName("Records_Management_UnCut_Off")]
        UnCutoff,
    }
}
