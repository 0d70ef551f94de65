using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using System;
using System.Collections.Generic;
using System.Workflow.ComponentModel;
using System.Threading.Tasks;
using Obnevio.Workflow.Runtime;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>
    /// Defines the interface for a Obnevio Task.
    /// </summary>
    public interface IObnevioTaskModule : IDisposable
    {
        bool Cancelled { get; set; }

        List<object> Warnings { get; }

        List<string> Messages { get; }

        List<object> Execute(IObnevioTaskOptions options);

        void ModifyTaskRetryOptions(Obnevio.Workflow.Activities.TaskRetryOptions options);
    }
}

namespace Obnevio.Workflow.Activities
{
    /// <summary>
    /// Base class for building Obnevio Tasks.
    /// </summary>
    public abstract class ObnevioTaskModuleBase : IObnevioTaskModule
    {
        List<object> warnings = new List<object>();
        List<string> messages = new List<string>();

        /// <summary>
        /// Defines the method that a derived class must implement.
        /// </summary>
        /// <param name="options"></param>
        /// <returns>A list of objects that the derived executor wants to return to the caller.</returns>
        protected abstract void OnExecute(IObnevioTaskOptions options, List<object> results);

        private List<IDisposable> objectsToDispose = new List<IDisposable>();

        public List<object> Warnings
        {
            get { return warnings; }
        }

        public List<string> Messages
        {
            get { return this.messages; }
        }

        bool cancelled;

        public bool Cancelled
        {
            get { return cancelled; }
            set { cancelled = value; }
        }

        /// <summary>
        /// The name of the option that appears in an error message if a problem occurs during execution.
        /// </summary>
        protected virtual string UserErrorOptionName { get { return this.GetType().Name; } }

        /// <summary>
        /// Executes the Executor code implemented in an executor derived from ObnevioTaskBase.
        /// </summary>
        /// <param name="options"></param>
        /// <returns></returns>
        public List<object> Execute(IObnevioTaskOptions options)
        {
            // Results are collected in a list local to this call; on a reconnect retry it is
            // cleared so a partial first attempt leaves nothing behind.
            List<Object> results = new List<Object>();
            try
            {
                OnExecute(options, results);
            }
            catch (Exception ex)
            {
                if (LFSOException.IsLFSOException(ex))
                {
                    // A repository exception whose message reports success carries no useful
                    // cause, so it is wrapped with a clearer message.
                    if (ex.Message == "The operation completed successfully")
                    {
                        throw new LFSOException(new Exception("The Obnevio Server could not complete the operation.", ex));
                    }
                    LFSOException lfsoex = new LFSOException(ex);
                    // 9067 means a lost connection
                    if (lfsoex.ErrorCode == (int)LfsoErrorEnum.InvalidConnection || lfsoex.ErrorCode == (int)CrErrorEnum.LFCR_E_SESSION_TERMINATED) //connection pool has been closed
                    {
                        checkForTermination = true;
                        results.Clear();
                        OnExecute(options, results);
                        return results;
                    }
                    
                }
                throw;
            }

            return results;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Called when an exception is thrown during execution and the task should be 
        /// allowed to resume the task without retriggering.
        /// This can be useful for tasks that still perform valid operations even if an exception is thrown.
        /// </summary>
        /// <param name="error">The exception that was thrown.</param>
        public virtual void NotifyOfWarning(Exception error)
        {
            AddWarning(error);
        }

        /// <summary>
        /// Called when a user error occurs and the task should be 
        /// allowed to resume the task without retriggering.
        /// This can be useful for tasks that still perform valid operations even if an error occurs.
        /// </summary>
        /// <param name="error">The error message.</param>
        public virtual void NotifyOfWarning(string error)
        {
            AddWarning(error);
        }

        public virtual void ModifyTaskRetryOptions(TaskRetryOptions options)
        {
        }
        private bool checkForTermination = false;

        protected virtual LFConnection OpenConnection(ObnevioTaskProfile profile)
        {
            ConnectionInfo info = profile.Profile.ToConnectionInfo();
            // Set only after a lost connection in Execute, so that the next connection checks for
            // termination.
            info.CheckForTermination = checkForTermination;
            BeforeOpenConnection(info);
            LFConnection connection = LFConnection.OpenConnection(info, info.Version);
            ProcessConnectionErrors(connection);
            return connection;
        }

        protected virtual void ProcessConnectionErrors(LFConnection connection)
        {
            // Connection errors are always cleared, but they are only reported as warnings or
            // messages when the server option to show authentication provider information is set.
            if (connection.ConnectionErrors != null && connection.ConnectionErrors.Count > 0)
            {
                if ((Boolean)ServerApplication.GetOptions().GetServerOption(WorkflowServerOptionType.ShowAuthenticationProviderInformation))
                {
                    foreach (LFConnectionError errorData in connection.ConnectionErrors)
                    {
                        if (errorData.IsError)
                            AddWarning(errorData.Message);
                        else
                            AddMessage(errorData.Message);
                    }
                }
                connection.ConnectionErrors.Clear();
            }
        }

        protected virtual void BeforeOpenConnection(ConnectionInfo connectionInformation)
        {

        }

        protected virtual void Dispose(bool disposing)
        {
            // Items queued with QueueItemDispose are disposed in the order they were added. The
            // list is not cleared, so calling Dispose again disposes them again.
            foreach (IDisposable objToDispose in objectsToDispose)
                objToDispose.Dispose();
        }

        protected virtual void AddWarning(Exception warning)
        {
            this.warnings.Add(warning);
        }
        
        /// <summary>
        /// Adds a warnign message to the task execution result. 
        /// Warnings will not auto retry but will result in an error message on the workflow execution history.
        /// </summary>
        /// <param name="warning"></param>
        protected virtual void AddWarning(string warning)
        {
            this.warnings.Add(warning);
        }
        protected virtual void AddMessage(string message)
        {
            this.messages.Add(message);
        }
        protected virtual void QueueItemDispose(IDisposable item)
        {
            this.objectsToDispose.Add(item);
        }
    }

    /// <summary>
    /// Abstract class that defines an execution interface for Workflow Tasks.
    /// Tasks derived from this interface can be run regardless of repository specific functions.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class ObnevioTaskModuleBase<T> : ObnevioTaskModuleBase where T : IObnevioTaskOptions
    {
        /// <summary>
        /// Defines the method that a derived class implements to execute.
        /// </summary>
        /// <returns>
        /// Returns a list of objects that should be returned to the caller.
        /// </returns>
        protected abstract void OnExecute(T options, List<object> results);

        protected sealed override void OnExecute(IObnevioTaskOptions options, List<object> results)
        {
            // Throws an InvalidCastException when the options are not of type T.
            this.OnExecute((T)options, results);
        }

    }
    /// <summary>
    /// Abstract class that extends the ObnevioTaskBase adding additional functionality common in Workflow Task Executors.
    /// </summary>
    /// <typeparam name="T">An object that implements the <see cref="Obnevio.Workflow.ComponentModel.IObnevioTaskOptions"/> interface.</typeparam>
    public abstract class ObnevioTaskModuleImpl<T> : ObnevioTaskModuleBase<T> where T : IObnevioTaskOptions
    {
        /// <summary>
        /// Defines the method that a derived class implements to execute the code.
        /// </summary>
        /// <returns>
        /// Returns a list of objects that should be returned to the caller.
        /// </returns>
        protected abstract void OnExecute(List<object> results);

        private T options;

        protected T Options
        {
            get { return options; }
        }

        private LFConnection connection;

        protected LFConnection Connection
        {
            get { return connection; }
            set { connection = value; }
        }

        private LFDatabase database;

        protected LFDatabase Database
        {
            get { return database; }
            set { database = value; }
        }

        protected override void OnExecute(T options, List<Object> results)
        {
            this.options = options;
            ObnevioTaskProfile profile = GetTaskProfile();
            // With no profile, Connection and Database stay null and OnExecute(results) still
            // runs.
            if (profile != null)
            {
                this.connection = OpenConnection(profile);
                if (connection != null)
                {
                    this.database = connection.Repository;
                }
            }
            try
            {
                OnExecute(results);
            }
            catch (Exception ex)
            {
                // A derived class returns true to swallow the exception. Any results added up to
                // that point are kept.
                if (!HandleExecuteException(ex))
                    throw;
            }
        }
        protected virtual Boolean HandleExecuteException(Exception error)
        {
            return false;
        }

        protected override void Dispose(bool disposing)
        {
            if (connection != null)
            {
                connection.Dispose();
                connection = null;
            }
            database = null;
            base.Dispose(disposing);
        }

        protected ILFEntry GetEntryById(int entryId, bool resolveShortcut)
        {
            ILFEntry entry;
            entry = this.Database.GetEntryById(entryId);
            if (resolveShortcut)
            {
                // The shortcut object is disposed once the entry it points to has been fetched. A
                // null entry from the database throws here.
                if (entry.IsShortcut)
                {
                    ILFShortcut shortcut = (ILFShortcut)entry;
                    entry = shortcut.EntryReferenced;
                    ((IDisposable)shortcut).Dispose();
                }
            }
            return entry;
        }

        protected virtual ObnevioTaskProfile GetTaskProfile()
        {
            return this.options.Profile;
        }
    }
    public class TaskRetryOptions
    {
        public int CurrentRetryCount { get; set; }
        public int MaxRetryAttempts { get; set; }
        public TimeSpan? RetryTime { get; set; }
        public bool Retry { get; set; }
        public Exception CriticalError { get; set; }
    }
}
