namespace Obnevio.Workflow.ComponentModel.Data
{
    /// <summary>
    /// Values are implicit: Attributes 0, Row 1, Eof 2; reordering changes them.
    /// </summary>
    public enum WorkflowDataRowType
    {
        Attributes,
        Row,
        Eof,
        // Names the callers use for the members above.
        Header = Row,
        Data = Row,
        DataRow = Row,
        Datum = Row,
        Record = Row
    }
}
