using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;

namespace Obnevio.Workflow
{
    /// <summary>
    /// The categories a logged exception can be filed under.
    /// </summary>
    public enum WorkflowLogLevel
    {
        Runtime,
        Communication,
        Database
    }

    /// <summary>
    /// The product's log: messages and handled exceptions go to the trace listeners, and to the
    /// console when the program runs in console mode.
    /// </summary>
    public static class WfLog
    {
        public static bool ConsoleMode { get; set; }

        public static bool ConsoleTrace { get; set; }

        public static bool ConsoleTraceVerbose { get; set; }

        public static void Log(string message)
        {
            Write("Log", message, ConsoleMode);
        }

        public static void Log(string message, bool isError)
        {
            Write(isError ? "Error" : "Log", message, ConsoleMode || isError);
        }

        public static void Trace(string format, params object[] args)
        {
            Write("Trace", Format(format, args), ConsoleMode && ConsoleTrace);
        }

        public static void Trace(Exception exception)
        {
            Write("Trace", exception.ToString(), ConsoleMode && ConsoleTrace);
        }

        /// <summary>
        /// Returns the formatted message, so callers can keep it as the step they are in.
        /// </summary>
        public static string TraceVerbose(string format, params object[] args)
        {
            string message = Format(format, args);
            Write("Verbose", message, ConsoleMode && ConsoleTraceVerbose);
            return message;
        }

        public static void TraceDatabase(string format, params object[] args)
        {
            Write("Database", Format(format, args), ConsoleMode && ConsoleTraceVerbose);
        }

        public static void TraceActivity(string message)
        {
            Write("Activity", message, ConsoleMode && ConsoleTrace);
        }

        /// <summary>
        /// Logs the exception. Returns true when the caller must rethrow it: an exception that
        /// leaves the process unable to go on is never swallowed.
        /// </summary>
        public static bool HandleException(Exception exception)
        {
            return HandleException(exception, WorkflowLogLevel.Runtime.ToString());
        }

        public static bool HandleException(Exception exception, WorkflowLogLevel level)
        {
            return HandleException(exception, level.ToString());
        }

        public static bool HandleException(Exception exception, bool noEvent)
        {
            return noEvent ? HandleExceptionNoEvent(exception) : HandleException(exception);
        }

        public static bool HandleException(Exception exception, string category)
        {
            Write("Error", category + ": " + exception, true);
            return IsCritical(exception);
        }

        public static bool HandleExceptionNoEvent(Exception exception)
        {
            Write("Error", exception.ToString(), ConsoleMode && ConsoleTrace);
            return IsCritical(exception);
        }

        /// <summary>
        /// For exceptions that are expected and change nothing: traced only.
        /// </summary>
        public static void HandleExceptionDontCare(Exception exception)
        {
            Write("Verbose", exception.ToString(), ConsoleMode && ConsoleTraceVerbose);
        }

        public static void HandleActivityError(Exception exception)
        {
            Write("ActivityError", exception.ToString(), ConsoleMode && ConsoleTrace);
        }

        public static void HandleActivityWarning(Exception exception)
        {
            Write("ActivityWarning", exception.ToString(), ConsoleMode && ConsoleTrace);
        }

        public static void HandleActivityWarning(string warning)
        {
            Write("ActivityWarning", warning, ConsoleMode && ConsoleTrace);
        }

        private static bool IsCritical(Exception exception)
        {
            return exception is OutOfMemoryException || exception is StackOverflowException
                || exception is ThreadAbortException || exception is AccessViolationException;
        }

        private static string Format(string format, object[] args)
        {
            return args == null || args.Length == 0 ? format : string.Format(CultureInfo.InvariantCulture, format, args);
        }

        private static void Write(string category, string message, bool toConsole)
        {
            string line = string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}", DateTime.Now, category, message);
            System.Diagnostics.Trace.WriteLine(line);
            if (toConsole)
                Console.WriteLine(line);
        }
    }
}
