/*
 * Defines the installer the .NET installation tooling finds through RunInstaller(true).
 * InitializeComponent prepares a LocalSystem, automatic-start service that depends on MSMQ, but
 * the constructor then clears the Installers collection. What actually gets installed is therefore
 * whatever is added afterwards, for example through InstallEventLog, which registers the event
 * source that Program.Main writes errors to, or through InstallCounters, which adds the
 * performance counter category. Dispose releases the designer container and both service installer
 * objects.
 */
namespace Obnevio.Workflow.Subscriber
{
    using System;
    using System.Diagnostics;
    using System.Configuration.Install;
    using System.ServiceProcess;
    using System.ComponentModel;

    /// <summary>
    /// This class represents the installer configuration for the subscriber application for windows. This class is an extension
    /// of System.Configuration.Install.Installer
    /// </summary>
    [RunInstaller(true)]
    public class SubscriberInstaller : System.Configuration.Install.Installer
    {
        private global::System.ComponentModel.IContainer components;
        private global::System.ServiceProcess.ServiceProcessInstaller serviceProcessInstaller1;
        private global::System.ServiceProcess.ServiceInstaller serviceInstaller1;
		public SubscriberInstaller()
        {
			InitializeComponent();
            // Empties the collection that InitializeComponent just filled; the two service
            // installer objects stay in their fields and are still disposed in Dispose.
            Installers.Clear();
		}
        public static void InstallEventLog(SubscriberInstaller subscriberInstaller)
        {
            // Registers the "Obnevio Workflow Subscriber" source under the log named "FenteNor";
            // uninstalling removes it again.
            EventLogInstaller FenteNorEventLogInstaller = new EventLogInstaller();
            FenteNorEventLogInstaller.Source = "Obnevio Workflow Subscriber";
            FenteNorEventLogInstaller.Log = "FenteNor";
            FenteNorEventLogInstaller.UninstallAction = UninstallAction.Remove;
            subscriberInstaller.Installers.Add(FenteNorEventLogInstaller);
        }
        /// <summary>
        /// Installs the performance counters into the installer
        /// </summary>
        /// <param name="subscriberInstaller">
        /// The subscriber installer to add the performance counters to
        /// </param>
        public static void InstallCounters(Installer subscriberInstaller)
        {
            // Accepts any Installer, not only a SubscriberInstaller. The single-instance category
            // shares its name with the event source, and uninstalling removes it.
            PerformanceCounterInstaller counterInstaller = new PerformanceCounterInstaller();
            counterInstaller.CategoryName = "Obnevio Workflow Subscriber";
            counterInstaller.CategoryType = PerformanceCounterCategoryType.SingleInstance;
            counterInstaller.CategoryHelp = "Some text";
            counterInstaller.UninstallAction = UninstallAction.Remove;
            // Both counters use NumberOfItems64, so they hold raw 64-bit totals rather than rates.
            CounterCreationData counter =   new CounterCreationData("Notifications Processed",   string.Empty, PerformanceCounterType.NumberOfItems64);
            CounterCreationData counter2 = new CounterCreationData("Notifications Received", string.Empty, PerformanceCounterType.NumberOfItems64);
            counterInstaller.Counters.Add(counter);
            counterInstaller.Counters.Add(counter2);
            subscriberInstaller.Installers.Add(counterInstaller);
            
        }

        /// <summary>
        /// Disposes of the installer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                // The container is disposed only on an explicit Dispose; the two installer fields
                // are disposed in both cases whenever they are set.
                if (disposing && (components != null))
                {
                    components.Dispose();
                }
                if (serviceInstaller1 != null)
                {
                    serviceInstaller1.Dispose();
                }
                if (serviceProcessInstaller1 != null)
                {
                    serviceProcessInstaller1.Dispose();
                }
            }
            catch(Exception e)
            {
                throw e;
            }
            finally
            {
                base.Dispose(disposing);
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			this.serviceProcessInstaller1 = new global::System.ServiceProcess.ServiceProcessInstaller();
			this.serviceInstaller1 = new global::System.ServiceProcess.ServiceInstaller();
			// 
			// serviceProcessInstaller1
			// 
			this.serviceProcessInstaller1.Account = global::System.ServiceProcess.ServiceAccount.LocalSystem;
			this.serviceProcessInstaller1.Password = null;
			this.serviceProcessInstaller1.Username = null;
			// 
			// serviceInstaller1
			// 
			this.serviceInstaller1.Description = "Manages subscriptions to Obnevio server notifications and notifies the Laserfi" +
			    "che Workflow service.";
			this.serviceInstaller1.DisplayName = "Obnevio Workflow Subscriber 9.0";
			this.serviceInstaller1.ServiceName = "LFWFSubscriber";
			this.serviceInstaller1.ServicesDependedOn = new String[] {
				"MSMQ"};
			this.serviceInstaller1.StartType = global::System.ServiceProcess.ServiceStartMode.Automatic;
			// 
			// SubscriberInstaller
			// 
			this.Installers.AddRange(new global::System.Configuration.Install.Installer[] {
				this.serviceProcessInstaller1,
				this.serviceInstaller1});
		}
		#endregion
	}
}
