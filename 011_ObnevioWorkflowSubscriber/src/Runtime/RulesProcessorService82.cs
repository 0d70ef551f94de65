/*
 * Hosts the workflow subscriber as a Windows service. OnStart fetches the shared
 * ObnevioSubscriber82 instance, keeps it in a field and starts it. OnStop first calls ShutdownAll
 * and then stops the kept instance. Exceptions in either step are passed to WfLog.HandleException
 * and not rethrown, so the service control manager sees start and stop succeed even when the
 * subscriber failed.
 */
using System;
using System.Messaging;
using Obnevio.ComponentModel;
using Obnevio.Connection;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Subscriber.Runtime
{
    internal class RulesProcessorService82 : System.ServiceProcess.ServiceBase
    {
        public RulesProcessorService82()
        {
            InitializeComponent();
        }

        protected override bool CanRaiseEvents
        {
            get { return true; }
        }

        /// <summary>
        /// The field is assigned before Start is called, so a failed Start still leaves a reference
        /// that OnStop will try to stop.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            try
            {
                subscriber = ObnevioSubscriber82.Instance;
                subscriber.Start();
                WfLog.Log("Windows service started.");
            }
            catch (Exception e)
            {
                WfLog.HandleException(e);
            }
        }

        protected override void OnStop()
        {
            try
            {
                ObnevioSubscriber82.ShutdownAll();
                // The field stays null when OnStart threw before reading Instance, so the Stop
                // call is skipped in that case.
                if (subscriber != null)
                {
                    subscriber.Stop();
                }
            }
            catch (Exception e)
            {
                WfLog.HandleException(e);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.ServiceName = "LFWFSubscriber";
        }

        private ObnevioSubscriber82 subscriber = null;
        private System.ComponentModel.IContainer components = null;
    }
}
