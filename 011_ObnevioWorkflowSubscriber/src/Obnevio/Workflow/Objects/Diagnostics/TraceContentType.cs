namespace Obnevio.Workflow.Objects.Diagnostics
{
    /// <summary>
    /// What a subscriber trace sent to the server holds; the value travels as the trace type of
    /// ISubscriberTracingService.Trace.
    /// </summary>
    public enum TraceContentType
    {
        /// <summary>Nothing is traced.</summary>
        None = 0,
        /// <summary>The event's entry information.</summary>
        Event = 1,
        /// <summary>The starting rules evaluated for the event.</summary>
        Rule = 2,
        /// <summary>Every wait condition evaluated for the event.</summary>
        AllConditionContent = 3,
        /// <summary>The parent conditions evaluated for the event.</summary>
        ConditionRulesDetails = 4,
        /// <summary>The wait conditions evaluated for the event, when conditions are not traced in full.</summary>
        Summary = 5,
    }
}
