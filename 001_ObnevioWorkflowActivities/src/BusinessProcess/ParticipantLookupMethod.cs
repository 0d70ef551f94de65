namespace Obnevio.Workflow.Activities.BusinessProcess
{
    public enum ParticipantLookupMethod
    {
        // Must be set first (default value)
        ByName = 0,
        FromActivity = 1,
        Initiator = 2
    }
}
