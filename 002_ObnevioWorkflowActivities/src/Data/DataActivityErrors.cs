namespace Obnevio.Workflow.Activities.Data
{
    /// <summary>
    /// The error codes under the names DataActivity gives them, pointed at the WFErr codes whose texts they stand for.
    /// </summary>
    internal enum CommonWFErrorCode { QueueThreadServiceNotFound = WFErr.FailedToFindService }

    internal enum DataActivityErrors { MissingDataSource = WFErr.DataSourceNotFound, ColumnLargerThanLimit = WFErr.FieldTooLong }

    internal enum EWSResource { Common_Error_InvalidPositiveNonzeroNumberOfInt32 = WFErr.FieldNotANumber }

    /// <summary>The error numbers of the update step's property checks; no file gives their values, so they count from 0.</summary>
    internal enum PropertyErrorMessage { PropertyNotSet, WhereColumnNotSpecified, DataColumnInvalid }
}
