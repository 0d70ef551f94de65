using System;
using System.Collections.Generic;

namespace Obnevio.Workflow.Runtime
{
    /// <summary>
    /// Passes a task's cancellation, messages, progress and errors to callbacks that the caller
    /// supplies. Any callback may be null.
    /// </summary>
    public class SystemLoggingContext
    {
        public SystemLoggingContext(Func<object, bool> cancelCallback, Action<string, object> messageCallback, Action<string, float, float, object> progressCallback)
        {
            this.cancelCallback = cancelCallback;
            this.messageCallback = messageCallback;
            this.progressCallback = progressCallback;
        }

        private Func<object, bool> cancelCallback;
        private Action<string, object> messageCallback;
        private Action<string, float, float, object> progressCallback;
        private List<Exception> errors = new List<Exception>();
        private bool isCancelled;

        /// <summary>
        /// The state of the underlying task
        /// </summary>
        public object UserState { get; set; }

        /// <summary>
        /// The first error encountered during the task
        /// </summary>
        public Exception FirstError
        {
            get
            {
                if (errors != null && errors.Count > 0)
                    return errors[0];
                else
                    return null;
            }
        }

        /// <summary>
        /// The task has been requested to be cancelled
        /// </summary>
        public bool IsCancelled
        {
            get
            {
                // Cancellation can come from either the callback or MarkAsCancelled. The callback
                // is asked again on every read.
                if (cancelCallback != null && cancelCallback(UserState))
                    return true;
                return isCancelled;
            }
        }

        /// <summary>
        /// Indicates whether message logging is available.
        /// </summary>
        public bool IsLoggingMessages { get { return messageCallback != null; } }
        
        /// <summary>
        /// Signal to the task that it should cancel
        /// </summary>
        public void MarkAsCancelled()
        {
            // An OperationCanceledException is recorded, so if no error came first, FirstError
            // reports the cancellation.
            Exception ex = new OperationCanceledException();
            errors.Add(ex);
            isCancelled = true;
        }

        /// <summary>
        /// Write a log message for the task. The recipient of this message
        /// will determine if the message should be saved to any persistant media.
        /// </summary>
        /// <param name="message">The base message</param>
        /// <param name="formatArgs">Arguments to format the message</param>
        public void WriteMessage(string message, params object[] formatArgs)
        {
            if (messageCallback != null)
            {
                // Format runs only when arguments are given, so a message with literal braces and
                // no arguments is passed through unchanged.
                if (formatArgs != null && formatArgs.Length > 0)
                {
                    message = string.Format(message, formatArgs);
                }
                messageCallback(message, UserState);
            }
        }

        /// <summary>
        /// Report the progress for the task.
        /// </summary>
        /// <param name="currentProgress">Current progress within the task</param>
        /// <param name="totalProgress">Expected total progress of the task</param>
        /// <param name="message">The base message</param>
        /// <param name="formatArgs">Arguments to format the message</param>
        public void ReportProgress(float currentProgress, float totalProgress, string message, params object[] formatArgs)
        {
            if (progressCallback != null)
            {
                // The message is formatted only when a callback exists, so a bad format string
                // throws only then.
                if (formatArgs != null && formatArgs.Length > 0)
                {
                    message = string.Format(message, formatArgs);
                }
                progressCallback(message, currentProgress, totalProgress, UserState);
            }
        }

        /// <summary>
        /// Report a non-fatal error that the task encounters
        /// </summary>
        /// <param name="error">The exception to report</param>
        public void AddError(Exception error)
        {
            this.errors.Add(error);
        }

        /// <summary>
        /// Get error that occured during the run of the task
        /// </summary>
        /// <returns>An enumerable list of exceptions</returns>
        public IEnumerable<Exception> GetErrors()
        {
            // Returns a copy, so callers cannot change the internal list and later errors do not
            // appear in it.
            return new List<Exception>(errors);
        }
    }
}
