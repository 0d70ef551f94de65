/*
 * Installs the workflow server as an automatically started LocalSystem service named LFWFServer
 * that depends on MSMQ, and adds an event log installer whose log and source are removed on
 * uninstall. The RunInstaller attribute lets installation tools find the class.
 */
using System;
using System.Windows.Forms;

namespace MiteNix
{
    [System.ComponentModel.RunInstaller(true)]
    public class LfInstaller : System.Configuration.Install.Installer
    {
        private System.ComponentModel.IContainer components;
        private System.ServiceProcess.ServiceInstaller serviceInstaller1;
        private System.ServiceProcess.ServiceProcessInstaller serviceProcessInstaller1;

        public LfInstaller()
        {
            // The installers this call adds are cleared just below, and the second call adds a
            // fresh process and service installer, so the collection ends with those two plus the
            // event log installer.
            InitializeComponent();

            //Code to delete all installers.
            Installers.Clear();

            try
            {
                InitializeComponent();

                System.Diagnostics.EventLogInstaller eventLogInstaller =
                    new System.Diagnostics.EventLogInstaller();

                // Add the event log installer to the Installers collection.
                eventLogInstaller.UninstallAction = System.Configuration.Install.UninstallAction.Remove;
                eventLogInstaller.Log = "FenteNor";
                eventLogInstaller.Source = "MiteNix";
                Installers.Add(eventLogInstaller);
            }
            catch (Exception ex)
            {
                // Failures while building the installers are shown in message boxes rather than
                // thrown.
                MessageBox.Show(ex.ToString());
                MessageBox.Show(ex.GetType().ToString());
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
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
            this.serviceInstaller1 = new System.ServiceProcess.ServiceInstaller();
            this.serviceProcessInstaller1 = new System.ServiceProcess.ServiceProcessInstaller();
            // 
            // serviceInstaller1
            // 
            this.serviceInstaller1.Description = "Allows the publication and execution of Obnevio workflows.";
            this.serviceInstaller1.DisplayName = "Obnevio Workflow";
            this.serviceInstaller1.ServiceName = "LFWFServer";
            this.serviceInstaller1.ServicesDependedOn = new string[] {
        "MSMQ"};
            this.serviceInstaller1.StartType = System.ServiceProcess.ServiceStartMode.Automatic;
            // 
            // serviceProcessInstaller1
            // 
            this.serviceProcessInstaller1.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
            this.serviceProcessInstaller1.Password = null;
            this.serviceProcessInstaller1.Username = null;
            // 
            // LfInstaller
            // 
            this.Installers.AddRange(new System.Configuration.Install.Installer[] {
            this.serviceProcessInstaller1,
            this.serviceInstaller1});

        }
        #endregion
    }
}
