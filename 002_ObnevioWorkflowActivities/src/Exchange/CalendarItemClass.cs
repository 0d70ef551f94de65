namespace Obnevio.Workflow.Activities.Exchange
{
    /// <summary>
    /// The class of an iCalendar item (its CLASS property).
    /// </summary>
    public enum CalendarItemClass
    {
        [Obnevio.Workflow.SRDisplayName("ExchangeCalendarItemClass_Public")]
        Public,
        [Obnevio.Workflow.SRDisplayName("ExchangeCalendarItemClass_Private")]
        Private,
        [Obnevio.Workflow.SRDisplayName("ExchangeCalendarItemClass_Confidential")]
        Confidential
    }
}
