using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Runtime;

namespace Obnevio.Workflow
{
    /// <summary>
    /// Checks the workflow server's licence at start and then on the revalidation timer, and tells
    /// the server when the answer changes. A licence counts only once it is verified against the
    /// product's licence key; this installation carries no key, so every licence found is reported
    /// as not verified and the server runs unlicensed.
    /// </summary>
    [DisplayName("Licensing")]
    public sealed class LicenseSystem : WorkflowSubsystem
    {
        /// <summary>The licence file beside the server (the same name SR.LicenseFile gives).</summary>
        private const string LicenseFileName = "LF.lic";

        /// <summary>The licence file under the common application data (SR.NewLicenseFile).</summary>
        private const string NewLicenseFileName = "Licenses" + "\\" + "LF.licx";

        private readonly object sync = new object();
        private Timer timer;
        private bool? licensed;

        /// <summary>Why the server is or is not licensed, as last checked.</summary>
        public string Status { get; private set; }

        public bool IsWorkflowLicensed()
        {
            lock (this.sync)
            {
                return this.licensed == true;
            }
        }

        /// <summary>
        /// Checks the licence now and then every LicenseRevalidationTimer seconds.
        /// </summary>
        public void StartLicenseChecking()
        {
            CheckLicense();
            OptionsSystem options = ServerApplication.GetOptions();
            int seconds = options == null ? 21600 : (int)options.GetServerOption(WorkflowServerOptionType.LicenseRevalidationTimer);
            this.timer = new Timer(state => CheckLicense(), null, TimeSpan.FromSeconds(seconds), TimeSpan.FromSeconds(seconds));
        }

        public void CheckLicense()
        {
            string status;
            bool valid = Validate(out status);
            bool changed;
            lock (this.sync)
            {
                changed = this.licensed != valid;
                this.licensed = valid;
                this.Status = status;
            }
            if (changed)
            {
                WfLog.Log(string.Format("Workflow server licence: {0}", status));
                ServerApplication.Instance.OnLicensingChanged();
            }
        }

        private static bool Validate(out string status)
        {
            string file = FindLicenseFile();
            if (file == null)
            {
                status = "no licence file was found; the server is not licensed.";
                return false;
            }
            status = string.Format("the licence '{0}' cannot be verified because no licence key is installed; the server is not licensed.", file);
            return false;
        }

        private static string FindLicenseFile()
        {
            string beside = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, LicenseFileName);
            if (File.Exists(beside))
            {
                return beside;
            }
            string common = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Obnevio", NewLicenseFileName.Replace('\\', Path.DirectorySeparatorChar));
            return File.Exists(common) ? common : null;
        }

        public override void Stop()
        {
            if (this.timer != null)
            {
                this.timer.Dispose();
            }
            base.Stop();
        }
    }
}
