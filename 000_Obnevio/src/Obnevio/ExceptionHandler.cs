using System;
using System.Diagnostics;

namespace Obnevio
{
    /// <summary>Reports exceptions that are caught and not shown to the user, to the trace listeners.</summary>
    public static class ExceptionHandler
    {
        /// <summary>Traces an exception kept for diagnosis only.</summary>
        public static void DiagnosticException(Exception exception)
        {
            if (exception != null)
                Trace.TraceWarning("{0}", exception);
        }

        /// <summary>Traces an error of the user interface that is not shown in a message.</summary>
        public static void ReportSilentUIError(Exception exception)
        {
            if (exception != null)
                Trace.TraceError("{0}", exception);
        }
    }
}
