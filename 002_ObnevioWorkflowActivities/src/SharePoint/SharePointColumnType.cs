namespace Obnevio.Workflow.Activities.SharePoint
{
    /// <summary>The type of a SharePoint list column, by the name SharePoint gives it in a list's field Type.</summary>
    public enum SharePointColumnType
    {
        Unknown,
        Text,
        Note,
        Number,
        Integer,
        Currency,
        DateTime,
        Boolean,
        Choice,
        MultiChoice,
        User,
        UserMulti,
        Url,
        Guid,
        File,
        AllDayEvent,
        CrossProjectLink,
        WorkflowStatus,
    }
}
