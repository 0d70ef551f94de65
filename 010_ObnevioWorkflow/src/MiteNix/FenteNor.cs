/*
 * Runs the workflow server as a Windows service. OnStart hands startup to a thread-pool worker and
 * waits up to ten seconds for a signal that the workflow manager and management host are running.
 * The remaining hosts start after that signal, and a failed attempt retries from the step after
 * the last one completed, as counted in startedSteps. The creation host is not started by that
 * worker but by the licensing-changed handler hooked in the constructor. OnStop shuts the hosts
 * down in roughly the reverse order and tags any failure with the stage it reached.
 */
using System;
using System.ServiceProcess;
using System.Threading;
using System.Diagnostics;
using System.Reflection;

using Obnevio.Workflow;
using Obnevio.Workflow.Runtime;
using Obnevio.Workflow.Runtime.Services;

namespace MiteNix
{
    public class FenteNor : ServiceBase
    {
        private System.ComponentModel.IContainer components;

        // Number of startup steps completed, so a retry resumes after the last one that succeeded.
        private int startedSteps;

        static FenteNor()
        {
        }

        #region Overrides
        public FenteNor()
        {
            InitializeComponent();
            // Subscribing here, before OnStart, means CreationServiceHost is started or stopped
            // whenever the server's licensing state changes, independently of the startup worker.
            ServerApplication.Instance.LicensingChanged += ServerLicensingChanged;
        }

        // The main entry point for the process (required for our logging to be set up properly)
        protected override void OnStart(string[] args)
        {
            // The event starts unsignalled and StartService sets it once its first two steps are
            // done; if they take longer than ten seconds or keep failing, the wait times out and
            // OnStart returns while startup carries on in the background.
            ManualResetEvent manualEvent = new ManualResetEvent(false);
            // Reset so that a new start runs every step again instead of resuming from an earlier
            // run's count.
            startedSteps = 0;
            ThreadPool.QueueUserWorkItem(StartService, manualEvent);

            //Never give up too fast.
            manualEvent.WaitOne(TimeSpan.FromSeconds(10));
        }

        protected override void OnStop()
        {
            // Records which stop step was reached: if NotificationServiceHost.StopService throws,
            // i is 2, that value is stored in the exception's data as "level", and the hosts after
            // it are not stopped.
            int i = 0;
            try
            {
                Stopwatch stopWatch = new Stopwatch();

                //Stop queue services...
                i = 1;
                stopWatch.Restart();
                // Queue hosts stop first, then the management host, then the workflow manager, the
                // reverse of the order StartService brings them up.
                CreationServiceHost.StopService(true);
                WfLog.Trace("Creation service stopped: {0}", CommonWorkflowSR.Convert.ConvertTimeSpanToShortString(stopWatch.Elapsed));

                i = 2;
                stopWatch.Restart();
                NotificationServiceHost.StopService(true);
                WfLog.Trace("Notification service stopped: {0}", CommonWorkflowSR.Convert.ConvertTimeSpanToShortString(stopWatch.Elapsed));

                i = 3;
                stopWatch.Restart();
                SubscriberTracingServiceHost.StopService();
                WfLog.Trace("Subscriber tracing service service stopped: {0}", CommonWorkflowSR.Convert.ConvertTimeSpanToShortString(stopWatch.Elapsed));

                //Stop remaining connections...
                i = 4;
                stopWatch.Restart();
                WorkflowManagementServiceHost.StopService();
                WfLog.Trace("Workflow management service service stopped: {0}", CommonWorkflowSR.Convert.ConvertTimeSpanToShortString(stopWatch.Elapsed));

                i = 5;
                stopWatch.Restart();
                WorkflowManager.Instance.Stop();
                WfLog.Trace("Workflow manager service stopped: {0}", CommonWorkflowSR.Convert.ConvertTimeSpanToShortString(stopWatch.Elapsed));

                i = 6;
            }
            catch (Exception ex)
            {
                ex.Data["level"] = i;
                WfLog.HandleException(ex);
            }
        }

        private void StartService(object state)
        {
            ManualResetEvent manualEvent = (ManualResetEvent)state;
            try
            {
                object[] o = Assembly.GetEntryAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyFileVersionAttribute), false);

                // Falls back to "9.0" when the entry assembly has no file version attribute; the
                // version is read again on every attempt.
                string version = o.Length == 0 ? "9.0" : ((AssemblyFileVersionAttribute)o[0]).Version;

                if (startedSteps < 1)
                {
                    WorkflowManager.Instance.Start();
                    startedSteps = 1;
                }
                if (startedSteps < 2)
                {
                    WorkflowManagementServiceHost.StartService();
                    startedSteps = 2;
                }

                // Signals OnStart once the manager and management host are up; a retry reaches
                // this again, where setting an already-set event changes nothing, and the two log
                // lines below are written on each pass that gets here.
                manualEvent.Set();

                WfLog.Log(String.Format("Version: {0}.", version));
                WfLog.Log("Communication service started.");

                if (startedSteps < 3)
                {
                    NotificationServiceHost.StartService();
                    startedSteps = 3;
                }
                // Not guarded by a step, so if it throws, the retry calls it again while skipping
                // steps one to three.
                SubscriberTracingServiceHost.StartService();
            }
            catch (Exception ex)
            {
                WfLog.HandleException(ex);
                // Retries every 60 seconds with the same event, indefinitely; a retry skips the
                // steps that already completed.
                Thread.Sleep(TimeSpan.FromSeconds(60));
                ThreadPool.QueueUserWorkItem(StartService, state);
            }
        }

        private void ServerLicensingChanged(
            object sender,
            EventArgs e)
        {
            WfLog.Log("Server Licensed changed: Server Is Licensed: " + ServerApplication.Instance.IsServerLicensed
                + ", Queues are configured: " + ServerApplication.Instance.AreServerQueuesConfigured);
            // Licensed with queues configured starts the creation host, licensed without queues
            // only logs, and unlicensed stops it, passing false where OnStop passes true.
            if (ServerApplication.Instance.IsServerLicensed)
            {
                if (ServerApplication.Instance.AreServerQueuesConfigured)
                {
                    CreationServiceHost.StartService();
                }
                else
                {
                    WfLog.Log("Queue services have not been started because the workflow server is not configured.");
                }
            }
            else
            {
                CreationServiceHost.StopService(false);
            }
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets the same service name, LFWFServer, that LfInstaller registers.
        /// </summary>
        private void InitializeComponent()
        {
            this.ServiceName = "LFWFServer";
        }
    }
}
