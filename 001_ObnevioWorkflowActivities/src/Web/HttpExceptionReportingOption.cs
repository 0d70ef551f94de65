/*
 * Three reporting levels numbered 0 to 2, None being the default.
 */
namespace Obnevio.Workflow.Activities.Web
{
    public enum HttpExceptionReportingOption
    {
        None = 0,
        ReportAWarning,
        ThrowAnError
    }
}
