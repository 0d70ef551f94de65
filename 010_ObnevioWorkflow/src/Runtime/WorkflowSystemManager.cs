/*
 * Builds one ordered list of every server subsystem, made up of fixed built-in ones plus any
 * enabled ones named in configuration, and a second list of the subset that must hear about each
 * new workflow runtime. The host calls Create once, then StartSystems, then NotifyRuntimeStarted
 * as each runtime appears, and on shutdown NotifyStopping followed by Stop. Every loop over the
 * lists wraps each subsystem in its own try/catch, so one failing subsystem is logged and the rest
 * still run. List order is creation order, and it decides start order, stop order and which match
 * GetSubsystem finds first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.ServiceProcess;
using System.Workflow.Runtime;

using Obnevio.Workflow.Configuration;
using Obnevio.Workflow.Runtime.Systems;

namespace Obnevio.Workflow.Runtime
{
    internal sealed class WorkflowSystemManager : ISubsystemManager, ISubsystemRuntime
    {
        /// <summary>
        /// Subset of subsystems that also receive WorkflowRuntimeAdded. Create only adds here after
        /// adding the same object to subsystems, so every entry is also in that list.
        /// </summary>
        private List<WorkflowSubsystem> workflowSubsystems = new List<WorkflowSubsystem>();
        /// <summary>
        /// Master list of all subsystems in creation order; nothing prevents the same type
        /// appearing twice.
        /// </summary>
        private List<Subsystem> subsystems = new List<Subsystem>();

        /// <summary>
        /// Creates the systems to be used by the workflow services.
        /// </summary>
        /// <returns>
        /// The created WorkflowSystemManager.
        /// </returns>
        public static WorkflowSystemManager Create()
        {
            WfLog.Trace("Creating server systems.");

            //
            // Instantiate and configure all the internal systems
            //
            WorkflowSystemManager m = new WorkflowSystemManager();

            // License system goes first, so it is started before any other subsystem and is the
            // first match for GetSubsystem of any base type it shares.
            LicenseSystem licenses = new LicenseSystem();
            m.subsystems.Add(licenses);
            m.workflowSubsystems.Add(licenses);

            OptionsSystem options = new OptionsSystem();
            m.subsystems.Add(options);
            m.workflowSubsystems.Add(options);

            WorkflowServerSystem server = new WorkflowServerSystem();
            m.subsystems.Add(server);
            m.workflowSubsystems.Add(server);

            // These are added to subsystems only, so they are started and stopped but never told
            // about new runtimes.
            m.subsystems.Add(new FileSystemBrowserSystem());
            m.subsystems.Add(new DirectoryServicesSystem());
            m.subsystems.Add(new ScriptingServicesSystem());
            m.subsystems.Add(new WorkflowGCSubsystem());
            
            m.subsystems.Add(new SubscriberConditionSystem());

            WorkflowFileSystem fileSystem = new WorkflowFileSystem();
            m.subsystems.Add(fileSystem);
            m.workflowSubsystems.Add(fileSystem);

            InstanceQueueSystem instanceQueue = new InstanceQueueSystem();
            m.subsystems.Add(instanceQueue);
            m.workflowSubsystems.Add(instanceQueue);

            SubscriberSystem subscriber = new SubscriberSystem();
            m.subsystems.Add(subscriber);
            m.workflowSubsystems.Add(subscriber);

            ObnevioManagementSystem management = new ObnevioManagementSystem();
            m.subsystems.Add(management);
            m.workflowSubsystems.Add(management);

            TimerSystem timerSystem = new TimerSystem();
            m.subsystems.Add(timerSystem);

            NotificationTemplateSystem ntsystem = new NotificationTemplateSystem();
            m.subsystems.Add(ntsystem);

            WorkflowRuntimeServiceSystem wrsubsystem = new WorkflowRuntimeServiceSystem();
            m.subsystems.Add(wrsubsystem);
            m.workflowSubsystems.Add(wrsubsystem);

            RedirectSystem redirectSystem = new RedirectSystem();
            m.subsystems.Add(redirectSystem);

            // The returned bool is ignored; if creation fails the distributed system is simply
            // absent and the remaining subsystems are still built.
            CreateDPSSafe(m);

            // The method body is empty, so nothing is added here.
            CreateDocusignSafe(m);

            //
            // Create the subsections defined in configuration
            //

            try
            {
                // Any exception while reading the section is caught below, and creation then
                // continues with the subsystems that follow, so the WCF, connection and
                // persistence systems are still added.
                SubsystemSection subsectionSection = SubsystemSection.GetSection();
                if (subsectionSection != null && subsectionSection.WorkflowSubsections != null)
                {
                    foreach (SubsystemElement element in subsectionSection.WorkflowSubsections)
                    {
                        // Per-element guard: an element whose type cannot be built or configured
                        // is logged and skipped without affecting the others.
                        try
                        {
                            // Skip elements without a name or that are disabled.
                            if (!String.IsNullOrEmpty(element.Name) && element.Enabled)
                            {
                                // Returns null when the type name cannot be resolved; then neither
                                // list gains an entry, because the as-cast of null is also null.
                                Subsystem subsystem = CreateSubsystem(element);

                                if (subsystem != null)
                                {
                                    m.subsystems.Add(subsystem);
                                }

                                WorkflowSubsystem workflowSubsystem = subsystem as WorkflowSubsystem;
                                if (workflowSubsystem != null)
                                {
                                    m.workflowSubsystems.Add(workflowSubsystem);
                                }
                            }
                        }
                        catch (Exception exception)
                        {
                            WfLog.HandleException(exception);
                            // This message is logged for any exception here, including failures
                            // inside the subsystem's constructor or Create, not only a missing
                            // type.
                            WfLog.Log(string.Format("Workflow subsystem type not found: {0} [Type={1}]", element.Name, element.Type));
                            continue;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                WfLog.Trace("Server system error");
                WfLog.Trace(exception);
                WfLog.HandleException(exception);
            }

            // Added after the configured subsystems, so those start before it and also stop before
            // it.
            ExternalProcessSystem externalProcessSystem = new ExternalProcessSystem();
            m.subsystems.Add(externalProcessSystem);

            //
            // Create the WCF communication subsystem
            //

            
            WcfSubsystem wcfSubsystem = new WcfSubsystem(new Operations.DefaultCommunicationFactory(), new Operations.CustomCommunicationFactory());
            wcfSubsystem.Create("wcfOperations");
            m.subsystems.Add(wcfSubsystem);
            m.workflowSubsystems.Add(wcfSubsystem);
            
            //
            // Create the Connection subsystem
            //

            WorkflowConnectionSystem connectionSystem = new WorkflowConnectionSystem();
            m.subsystems.Add(connectionSystem);
            m.workflowSubsystems.Add(connectionSystem);
			
			//
            // Create the Persistence subsystem
            //

            PersistenceSystem persistenceSystem = new PersistenceSystem();
            m.subsystems.Add(persistenceSystem);
            m.workflowSubsystems.Add(persistenceSystem);


            // Final order: built-ins, distributed processing, configured ones, then external
            // process, WCF, connection and persistence.
            return m;
        }

        /// <summary>
        /// Subsystems already marked started are skipped, so calling this again only starts those
        /// that are not yet running. IsStarted is set only after Start returns normally, so a
        /// subsystem whose Start throws stays unstarted and a later call tries it again.
        /// </summary>
        public void StartSystems(IWorkflowRuntimeHost host)
        {
            foreach (Subsystem subsystem in subsystems)
            {
                try
                {
                    if (!subsystem.IsStarted)
                    {
                        subsystem.Start(host);
                        subsystem.IsStarted = true;
                        WfLog.Log(String.Format("Started subsystem: {0}", AttributeHelper.GetDisplayName(subsystem)));
                    }
                }
                catch (Exception exception)
                {
                    WfLog.HandleException(exception, true);
                }
            }

            // GetSubsystem returns the first LicenseSystem in list order; Create always adds one
            // first.
            LicenseSystem licenseSystem = (LicenseSystem)this.GetSubsystem<LicenseSystem>();
            if (licenseSystem != null)
                licenseSystem.StartLicenseChecking();

            WfLog.Log(String.Format("Workflow manager started. License status = {0}", licenseSystem.IsWorkflowLicensed()));
        }

        /// <summary>
        /// Linear search in list order. The is test also matches subclasses and interfaces, so
        /// GetSubsystem&lt;WorkflowSubsystem&gt;() would return the LicenseSystem, because it is
        /// the first entry and is also held in workflowSubsystems. Returns null when nothing
        /// matches.
        /// </summary>
        public Subsystem GetSubsystem<T>()
        {
            foreach (Subsystem subsystem in subsystems)
            {
                if (subsystem is T)
                {
                    return subsystem;
                }
            }

            return null;
        }

        /// <summary>
        /// Called once per runtime as it is added; each workflow subsystem gets the runtime, and an
        /// exception from one does not stop the rest from being notified.
        /// </summary>
        public void NotifyRuntimeStarted(WorkflowRuntime workflowRuntime)
        {
            foreach (WorkflowSubsystem subsystem in workflowSubsystems)
            {
                try
                {
                    subsystem.WorkflowRuntimeAdded(workflowRuntime);
                }
                catch (Exception exception)
                {
                    WfLog.HandleException(exception);
                }
            }
        }

        /// <summary>
        /// First shutdown phase: WorkflowManager.Stop calls this, then stops all runtimes, then
        /// calls Stop, so subsystems hear of shutdown while runtimes are still alive.
        /// </summary>
        public void NotifyStopping()
        {
            foreach (Subsystem subsystem in subsystems)
            {
                try
                {
                    subsystem.NotifyStopping();
                }
                catch (Exception exception)
                {
                    WfLog.HandleException(exception);
                }
            }
        }

        /// <summary>
        /// Stops subsystems in the same order they were created, not in reverse, and does not clear
        /// IsStarted.
        /// </summary>
        public void Stop()
        {
            Stopwatch timer = new Stopwatch();

            foreach (Subsystem subsystem in subsystems)
            {
                try
                {
                    // Restarted per subsystem, so each logged elapsed time covers only that one
                    // subsystem's Stop.
                    timer.Restart();
                    WfLog.Trace("Subsystem '{0}' stopping.", AttributeHelper.GetDisplayName(subsystem.GetType(), subsystem.ToString()));
                    subsystem.Stop();
                    WfLog.Trace("Subsystem '{0}' stopped: {1}", AttributeHelper.GetDisplayName(subsystem.GetType(), subsystem.ToString()), CommonWorkflowSR.Convert.ConvertTimeSpanToShortString(timer.Elapsed));
                }
                catch (Exception exception)
                {
                    WfLog.HandleException(exception);
                }
            }
        }

        /// <summary>
        /// Resolves the configured type name and builds it through Activator.CreateInstance, which
        /// needs a public parameterless constructor; a type that is not a Subsystem makes the cast
        /// throw, and the caller's catch logs that.
        /// </summary>
        private static Subsystem CreateSubsystem(SubsystemElement element)
        {
            Subsystem subsystem = null;
            Type type = TypeGetter.GetType(element.Type);

            if (type != null)
            {
                subsystem = (Subsystem)Activator.CreateInstance(type);
                // The subsystem chooses whether it is configured from the whole element or only
                // from its Config value.
                if (subsystem.SupportsCreateFromConfigurationElement)
                {
                    subsystem.Create(element);
                }
                else
                {
                    subsystem.Create(element.Config);
                }
            }
            else
            {
                WfLog.Log(String.Format("Workflow subsystem type not found: {0} [Type={1}]", element.Name, element.Type));
            }

            return subsystem;
        }

        /// <summary>
        /// Returns the internal list itself, so callers see any later additions.
        /// </summary>
        public IEnumerable<Subsystem> GetAllSubsystems()
        {
            return subsystems;
        }

        #region Distributed Computing

        /// <summary>
        /// Safely (no worry of exceptions) creates the distributed computing system.
        /// </summary>
        /// <param name="manager"> The server system manager. </param>
        /// <returns> Whether the DPS was created.</returns>
        private static bool CreateDPSSafe(WorkflowSystemManager manager)
        {
            try
            {
                // Any exception from construction is caught here; the adds in CreateDPSSystem come
                // after construction, so a failed constructor leaves both lists unchanged.
                CreateDPSSystem(manager);
                return true;
            }
            catch (Exception e)
            {
                WfLog.Log("Distributed Computing Cluster system failed to load: " + e.Message);
                WfLog.HandleException(e);
            }
            return false;
        }

        /// <summary>
        /// Creates the distributed computing system and adds it to the servers.
        /// </summary>
        /// <param name="manager"> The server system manager. </param>
        private static void CreateDPSSystem(WorkflowSystemManager manager)
        {
            // Added to both lists, so it also receives each new workflow runtime.
            DistributedProcessingSystem dpsSystem = new DistributedProcessingSystem();
            manager.subsystems.Add(dpsSystem);
            manager.workflowSubsystems.Add(dpsSystem);
        }
        #endregion

		#region Docusign

		/// <summary>
		/// Placeholder for the Docusign listener system, which is disabled.
		/// </summary>
		/// <param name="manager"> The server system manager. </param>
		private static void CreateDocusignSafe(WorkflowSystemManager manager)
		{
		}
        #endregion
    }
}
