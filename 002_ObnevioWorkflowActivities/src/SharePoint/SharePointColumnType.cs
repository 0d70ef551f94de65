using Obnevio.ComponentModel;

namespace Obnevio.Workflow.Activities.SharePoint
{
    /// <summary>
    /// The type of a SharePoint list column, by the name SharePoint gives it in a list's field Type.
    /// DesignerVisible marks the types a list item step can fill.
    /// </summary>
    public enum SharePointColumnType
    {
        Unknown,
        [DesignerVisible(true)] Text,
        [DesignerVisible(true)] Note,
        [DesignerVisible(true)] Number,
        [DesignerVisible(true)] Integer,
        [DesignerVisible(true)] Currency,
        [DesignerVisible(true)] DateTime,
        [DesignerVisible(true)] Boolean,
        [DesignerVisible(true)] Choice,
        [DesignerVisible(true)] MultiChoice,
        [DesignerVisible(true)] User,
        [DesignerVisible(true)] UserMulti,
        [DesignerVisible(true)] Url,
        [DesignerVisible(true)] Guid,
        [DesignerVisible(true)] File,
        [DesignerVisible(true)] AllDayEvent,
        [DesignerVisible(true)] CrossProjectLink,
        WorkflowStatus,
        Attachments,
    }
}
