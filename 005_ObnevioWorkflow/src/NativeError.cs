/*
 * Repeats four WFErr codes as public constants with the same values; being const, they are
 * compiled into each caller, so callers need rebuilding when WFErr values change.
 */
namespace Obnevio.Workflow
{
    /// <summary>
    /// WFErr codes as 009's workflow deletion names them.
    /// </summary>
    public static class NativeError
    {
        public const int SystemError_DBDeleteHasRunningInstance = WFErr.SystemError_DBDeleteHasRunningInstance;
        public const int SystemError_UnableToDeleteLastVersion = WFErr.SystemError_UnableToDeleteLastVersion;
        public const int SystemError_UnableToDeleteMaxVersion = WFErr.SystemError_UnableToDeleteMaxVersion;
        public const int WorkflowDeleted_BusinessProcessFound = WFErr.WorkflowDeleted_BusinessProcessFound;
    }
}
