namespace Obnevio.Workflow.Activities.Data
{
    /// <summary>The statement a data activity runs (the lookup proxy names its kind Select).</summary>
    public enum DataQueryType
    {
        Lookup,
        Select = Lookup,
        Update,
        Insert,
        Custom,
    }

    /// <summary>Whose command timeout a query runs with.</summary>
    public enum QueryTimeoutOption
    {
        DBMSDefault,
        ActivitySpecified,
    }
}
