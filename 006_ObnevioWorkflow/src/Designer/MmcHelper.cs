/*
 * Finds and starts one of two admin console executables. Two static getters each create and cache
 * one instance, under the name "WF" or "LF". The constructor looks up the install path for that
 * name and checks once whether the file exists. Launch starts the executable only if the file was
 * found, adding a culture option only for "WF".
 */
using System;

using Obnevio.Workflow.Utilities;
namespace Obnevio.Workflow.Designer
{
    public class MmcHelper
    {
        #region Public Static methods
        /// <summary>
        /// Lazily creates the "WF" instance on the first call and returns the same one on later
        /// calls.
        /// </summary>
        public static MmcHelper GetWfAdminConsole()
        {
            if (wfAdmin == null)
            {
                wfAdmin = new MmcHelper("WF");
            }
            return wfAdmin;
        }
        public static MmcHelper GetLfAdminConsole()
        {
            if (lfAdmin == null)
            {
                lfAdmin = new MmcHelper("LF");
            }
            return lfAdmin;
        }
        #endregion

        #region Constructor

        public MmcHelper(string name)
        {
            this.name = name;
            // A name other than "LF" or "WF" leaves cachedAdminpath null, and File.Exists(null)
            // returns false, so such an instance reports not installed.
            if (name == "LF")
            {
                cachedAdminpath = InstallPathUtilities.GetLfAdminInstallPath();
            }
            else if (name == "WF")
            {
                cachedAdminpath = InstallPathUtilities.GetWfAdminInstallPath();
            }

            // Checked only once here, so installing or removing the console later does not change
            // IsInstalled.
            isInstalled = System.IO.File.Exists(cachedAdminpath);
        }

        #endregion

        #region Public methods
        public bool IsInstalled
        {
            get
            {
                return isInstalled;
            }
        }

        /// <summary>
        /// Tries to Launch the Admin Console
        /// </summary>
        public void Launch()
        {
            if (IsInstalled)
            {

                // Stays null for "LF", so that console starts with no arguments.
                string cmdlnOpts = null;
                if (name == "WF")
                {
                    // For example, an active culture of "de-DE" gives the argument string "-ci
                    // de-DE".
                    cmdlnOpts = String.Format("-ci {0}", Project.BaseProject.ActiveCultureName);
                }

                System.Diagnostics.Process.Start(
                  new System.Diagnostics.ProcessStartInfo(
                    cachedAdminpath, cmdlnOpts)
                  {
                      WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal,
                      CreateNoWindow = false
                  }
                );
            }
        }
        #endregion

        #region Private Fields
        bool isInstalled = false;
        string name;
        string cachedAdminpath;
        static MmcHelper wfAdmin;
        static MmcHelper lfAdmin;
        #endregion
    }
}
