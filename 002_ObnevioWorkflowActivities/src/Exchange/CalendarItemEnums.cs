using System.ComponentModel;

namespace Obnevio.Workflow.Activities.Exchange
{
    /// <summary>Whether an Exchange item activity creates a new item or updates an existing one.</summary>
    public enum ActivityAction
    {
        Create,
        Update
    }

    /// <summary>The PRIORITY of an iCalendar item.</summary>
    public enum CalendarItemPriority
    {
        Undefined,
        High,
        Medium,
        Low
    }

    /// <summary>The STATUS of an iCalendar event; the default value is the text written.</summary>
    public enum CalendarEventItemStatus
    {
        [Obnevio.Workflow.SRDisplayName("ICalendarStatus_Tentative")]
        [DefaultValue("TENTATIVE")]
        Tentative,
        [Obnevio.Workflow.SRDisplayName("ICalendarStatus_Confirmed")]
        [DefaultValue("CONFIRMED")]
        Confirmed,
        [Obnevio.Workflow.SRDisplayName("ICalendarStatus_Cancelled")]
        [DefaultValue("CANCELLED")]
        Cancelled
    }

    /// <summary>The STATUS of an iCalendar to-do.</summary>
    public enum CalendarTodoItemStatus
    {
        [Obnevio.Workflow.SRDisplayName("ICalendarStatus_NeedsAction")]
        [DefaultValue("NEEDS-ACTION")]
        NeedsAction,
        [Obnevio.Workflow.SRDisplayName("ICalendarStatus_Completed")]
        [DefaultValue("COMPLETED")]
        Completed,
        [Obnevio.Workflow.SRDisplayName("ICalendarStatus_InProcess")]
        [DefaultValue("IN-PROCESS")]
        InProcess,
        [Obnevio.Workflow.SRDisplayName("ICalendarStatus_Cancelled")]
        [DefaultValue("CANCELLED")]
        Cancelled
    }

    /// <summary>The TRANSP of an iCalendar event.</summary>
    public enum CalendarItemTransparency
    {
        [Obnevio.Workflow.SRDisplayName("ICalendarTransparency_Opaque")]
        [DefaultValue("OPAQUE")]
        Opaque,
        [Obnevio.Workflow.SRDisplayName("ICalendarTransparency_Transparent")]
        [DefaultValue("TRANSPARENT")]
        Transparent
    }

    /// <summary>The METHOD of an iCalendar file.</summary>
    public enum CalendarEventItemMethod
    {
        [Obnevio.Workflow.SRDisplayName("ICalendarMethod_Request")]
        [DefaultValue("REQUEST")]
        Request
    }
}
