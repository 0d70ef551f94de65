using System;
using System.Collections.Generic;
using System.Management.Instrumentation;
using System.Threading;
using CommonWorkflowSR = Obnevio.Workflow.CommonWorkflowSR;

namespace Obnevio.Workflow.Subscriber
{
    /// <summary>
    /// Provides a thread with the ability to stop the thread and automatically dispose the thread when complete
    /// </summary>
    /// <remarks>
    /// <example>
    /// <code>
    /// class ExampleThread : ThreadBase
    /// {
    /// 
    ///     protected override void Run(object state)
    ///     {
    ///         while(true)
    ///         {
    ///             this.WaitForOtherEvent(this.someEvent);
    ///         }
    ///     }
    /// }
    /// 
    /// class UsageExample
    /// {
    ///     static void RunExample()
    ///     {
    ///          // Starts a thread, and it will stop the thread when disposed
    ///          using(ExampleThread thread = new ExampleThread())
    ///          {
    ///                 object someState;
    ///                 // Thread state is passed to run as 'state'
    ///                 thread.Start(someState);
    ///                 
    ///                 // some logic here
    /// 
    ///                 // gracefully signal the thread to stop. This function will wait until the thread stops or until
    ///                 // no new events occur. 
    ///                 thread.Stop();      
    ///         }
    ///     }
    /// }
    /// 
    /// </code>
    /// </example>
    /// </remarks>
    public abstract class ThreadBase : IDisposable
    {

        #region - private/protected members

        /// <summary>
        /// Will be shortly when the application process is closing
        /// </summary>
        private static ManualResetEventSlim appClosingEvent;

        /// <summary>
        /// Keeps track of the number of reference created threads.
        /// </summary>
        private static int threadRefCount = 0;

        /// <summary>
        /// Keep track of all thread currently allocated.
        /// </summary>
        private static List<ThreadBase> threads = new List<ThreadBase>();


        /// <summary>
        /// Event to signal stopping the thread
        /// </summary>
        private ManualResetEventSlim stopThread;

        /// <summary>
        /// Event to signal whether the thread has stopped
        /// </summary>
        private ManualResetEventSlim threadStopped;


        /// <summary>
        /// The thread used by this class.
        /// </summary>
        private Thread thread;



        /// <summary>
        /// Name of thread. If null or empty no name is assigned.
        /// </summary>
        private string name;

        #endregion

        #region - construction

        /// <summary>
        /// A single closing event is shared by all threads. Once set, StopRequested becomes true on
        /// every ThreadBase.
        /// </summary>
        static ThreadBase()
        {
            appClosingEvent = new ManualResetEventSlim(false);
        }

        /// <summary>
        /// Constructs a ThreadBase class
        /// </summary>
        public ThreadBase()
        {
            // The thread is registered on construction, so ShutdownAll reaches it even if it is
            // never started.
            AddRef(this);
            this.thread = new Thread(this.InternalRun);
            this.stopThread = new ManualResetEventSlim(false);
            this.threadStopped = new ManualResetEventSlim(true);
        }
        #endregion

        #region - static members

        /// <summary>
        /// All threads that are currently alive.
        /// </summary>
        public static IEnumerable<ThreadBase> Threads
        {
            get
            {
                lock (threads)
                {
                    return threads.ToArray();
                }
            }
        }

        #endregion
        #region - Properties

        /// <summary>
        /// Gets whether the thread is currently running
        /// </summary>
        public bool IsRunning
        {
            get
            {
                if (this.thread != null)
                {
                    ThreadState state = this.thread.ThreadState;
                    return this.thread.IsAlive;
                }
                return false;

            }
        }

        /// <summary>
        /// Gets or sets the thread name. The thread name is intended to make debugging easier. Null or empty values
        /// are ignored
        /// </summary>
        public virtual string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        /// <summary>
        /// Gets the managed thread id.
        /// </summary>
        public virtual int ThreadId
        {
            get
            {
                if (this.thread != null)
                    return this.thread.ManagedThreadId;
                return 0;
            }
        }

        /// <summary>
        /// Gets or sets whether the thread should be a background thread.
        /// </summary>
        public bool IsBackground
        {
            get
            {
                return this.thread.IsBackground;
            }
            set
            {
                this.thread.IsBackground = value;
            }
        }

        /// <summary>
        /// Gets the state of the underlying thread.
        /// </summary>
        public ThreadState State
        {
            get
            {
                if (this.thread == null)
                    return ThreadState.Stopped;

                return this.thread.ThreadState;
            }
        }

        /// <summary>
        /// Returns whether this thread has been disposed.
        /// </summary>
        public bool IsDisposed
        {
            get
            {
                return (this.thread == null);
            }
        }

        /// <summary>
        /// Gets whether a thread stop has been requested. This property is true after
        /// <see cref="Stop"/> has been called or the thread has been disposed.
        /// </summary>
        protected bool StopRequested
        {
            get
            {
                // A stop counts as requested by this thread's own event, by a process-wide
                // Shutdown, or by disposal.
                return this.IsDisposed || this.stopThread.IsSet || appClosingEvent.IsSet;
            }
        }

        /// <summary>
        /// Gets the object to pass to Run via the ThreadStart method.
        /// </summary>
        protected virtual object ThreadStateObject
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Gets an mechanism to stop the thread. Allows subclasses to wait for a stop.
        /// </summary>
        protected ManualResetEventSlim StopEvent
        {
            get
            {
                return this.stopThread;
            }
        }
        #endregion

        static public void Shutdown()
        {
            if (appClosingEvent != null)
            {
                //
                // WARNING!!
                // 
                // DO NOT CALL RELEASE EVENT
                // 
                // The wait handle can not destroyed manually because 
                // of the extra threading infrastructure built into waithandles.
                // 
                // doing it can destoy the whole process and all activation data
                // throughout the whole domain. the effects can be that the application
                // that is using Obnevio.Workflow.Subscriber.dll will crash as well.
                //
                appClosingEvent.Set();
            }
        }

        /// <summary>
        /// Calls stop event to stop the thread.
        /// </summary>
        /// <remarks>The wait is for upto 1.5 seconds for the thread to stop</remarks>
        public bool Stop()
        {
            // Send stop request
            stopThread.Set();
            // OnStop runs after the stop event is set, so subclasses can unblock waits that do not
            // watch the stop event.
            this.OnStop();

            // Wait for thread to stop
            return this.threadStopped.Wait(1500);
        }
        /// <summary>
        /// Calls stop event to stop the thread (waits for a stop event)
        /// </summary>
        /// <param name="timeOut">Time in milliseconds to wait for a reply. -1 means wait forever.</param>
        public bool Stop(int timeOut)
        {
            // Send stop request
            stopThread.Set();
            this.OnStop();

            // Wait for thread to stop
            return this.threadStopped.Wait(timeOut);
        }

        /// <summary>
        /// Starts the thread
        /// </summary>
        /// <remarks>Safe to call repeatedly</remarks>
        public void Start()
        {
            this.Initialize();

            if (!string.IsNullOrEmpty(this.name) && this.thread.Name == null)
                this.thread.Name = this.name;

            // Start only starts the thread while it is in the Unstarted state, so repeated calls
            // initialize again but never start it twice.
            if ((this.thread.ThreadState & ThreadState.Unstarted) == ThreadState.Unstarted)
            {

                // The stopped event is created just before starting, so InternalRun captures the
                // event for this run.
                this.threadStopped = new ManualResetEventSlim(false);
                this.thread.Start(this.ThreadStateObject);

            }

        }

        /// <summary>
        /// Begins a thread stop operation.
        /// </summary>
        public virtual IAsyncResult BeginStop()
        {
            // The result is built before signalling, so CompletedSynchronously reports whether the
            // thread had already finished before this request.
            IAsyncResult result = new StopResultClass(this.thread, threadStopped);

            stopThread.Set();

            return result;
        }

        #region - IDisposable Members


        /// <summary>
        /// Stops the thread and releases resources used by this class.
        /// </summary>
        /// <remarks>
        /// This function might have to wait for the thread to exit.
        /// </remarks>
        public void Dispose()
        {
            if (thread != null)
            {
                if (IsRunning)
                {
                    // Stop waits up to 1.5 seconds. The events are disposed afterwards even if the
                    // thread has not finished.
                    Stop();
                }

                if (stopThread != null)
                    stopThread.Dispose();

                if (threadStopped != null)
                    threadStopped.Dispose();

                // Setting thread to null is what makes IsDisposed and StopRequested report true.
                thread = null;
            }

            Release(this);

            Dispose(true);
        }

        #endregion

        /// <summary>
        /// Calls dispose on managed and unmanaged resources in subclasses based on state of disposing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Does nothing by default. Called before the main thread is created.
        /// </summary>
        protected virtual void Initialize()
        {
        }

        /// <summary>
        /// Called on the thread calling Stop(). Use to signal blocking events that will stop the thread from running.
        /// </summary>
        protected virtual void OnStop()
        {
        }

        /// <summary>
        /// Implement to perform thread work.
        /// </summary>
        protected abstract void Run(object state);

        /// <summary>
        /// Wait for a timeout OR a stop event to be signalled. Returns true when the thread should stop.
        /// </summary>
        protected virtual bool WaitForStopEvent(TimeSpan timeout, bool exitContext)
        {
            if (IsDisposed)
                return true;

            // This returns true when the stop event or the application closing event fires and
            // false when the timeout elapses.
            return WaitHandle.WaitAny(new WaitHandle[] { StopEvent.WaitHandle, appClosingEvent.WaitHandle }, timeout, exitContext) != WaitHandle.WaitTimeout;
        }

        /// <summary>
        /// Wait on another event to break a waiting thread.
        /// </summary>
        /// <remarks>
        /// This ignores the thread object. If you call Stop, the thread may not exit immediately
        /// if it's stuck waiting on something that doesn't call WorkerSignalled.
        /// </remarks>
        protected virtual bool WaitForOtherEvent(System.Threading.WaitHandle waitHandle)
        {
            return waitHandle.WaitOne();
        }

        /// <summary>
        /// Waits for a message on a WaitHandle or Timeout
        /// </summary>
        protected virtual bool WaitForOtherEvent(System.Threading.WaitHandle waitHandle, TimeSpan timeout, bool exitContext)
        {
            return waitHandle.WaitOne(timeout, exitContext);
        }

        #region - private functions



        /// <summary>
        /// Adds a reference to this thread.
        /// </summary>
        private static void AddRef(ThreadBase thread)
        {
            // The threads list is locked, so adds and removes from several threads do not
            // overlap. The counter is updated atomically.
            lock (threads)
            {
                threads.Add(thread);
            }
            Interlocked.Increment(ref threadRefCount);
        }

        /// <summary>
        /// Releases the reference for this object.
        /// </summary>
        private static void Release(ThreadBase thread)
        {
            Interlocked.Decrement(ref threadRefCount);
            lock (threads)
            {
                threads.Remove(thread);
            }
        }


        /// <summary>
        /// Does wrapping and calls inner Run function
        /// </summary>
        private void InternalRun(object state)
        {
            // The event is captured at start, so completion is signalled on the event belonging to
            // this run.
            ManualResetEventSlim stopped = this.threadStopped;

            try
            {
                this.Run(state);
            }
            finally
            {
                try
                {
                    if (stopped != null && stopped.WaitHandle != null)
                    {
                        // Signal the completion of this thread stopping.
                        if (!stopped.WaitHandle.SafeWaitHandle.IsClosed)
                            stopped.Set();
                    }
                }
                catch
                {
                }
            }
        }
        #endregion
        #region StopResultClass

        /// <summary>
        /// Asynchronous result for when a thread stops.
        /// </summary>
        private class StopResultClass : IAsyncResult
        {
            /// <summary>
            /// The thread being stopped.
            /// </summary>
            private Thread thread;

            /// <summary>
            /// An object to monitor for when the thread stops.
            /// </summary>
            private ManualResetEventSlim threadStopped;

            /// <summary>
            /// Whether the stop request was satisfied synchronously.
            /// </summary>
            private bool completedSync;

            /// <summary>
            /// Constructs a new stop result
            /// </summary>
            public StopResultClass(Thread thread, ManualResetEventSlim threadStopped)
            {
                this.thread = thread;
                this.threadStopped = threadStopped;
                // This is true only when the thread had already stopped before the stop request
                // was made.
                this.completedSync = this.threadStopped.IsSet;
            }

            #region - IAsyncResult Members

            /// <summary>
            /// Gets the thread being stopped.
            /// </summary>
            public object AsyncState
            {
                get
                {
                    return this.thread;
                }
            }

            /// <summary>
            /// Gets an object that manages the event of the thread stopping
            /// </summary>
            public WaitHandle AsyncWaitHandle
            {
                get
                {
                    return this.threadStopped.WaitHandle;
                }
            }

            /// <summary>
            /// Gets whether the stop request was satisfied synchronously.
            /// </summary>
            public bool CompletedSynchronously
            {
                get { return completedSync; }
            }

            /// <summary>
            /// Gets whether the thread has stopped.
            /// </summary>
            public bool IsCompleted
            {
                get
                {
                    return this.threadStopped.IsSet;
                }
            }

            #endregion
        }
        #endregion
    }
}
