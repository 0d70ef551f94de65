namespace Obnevio.Workflow.Activities.Data
{
    /// <summary>
    /// The error codes under the names DataActivity gives them, pointed at the WFErr codes whose texts they stand for.
    /// </summary>
    internal enum CommonWFErrorCode { QueueThreadServiceNotFound = WFErr.FailedToFindService }

    internal enum DataActivityErrors { MissingDataSource = WFErr.DataSourceNotFound, ColumnLargerThanLimit = WFErr.FieldTooLong }

    internal enum EWSResource { Common_Error_InvalidPositiveNonzeroNumberOfInt32 = WFErr.FieldNotANumber }
}
