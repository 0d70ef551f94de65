/*
 * Registrator that never reports an upgrade as needed; Execute only sets
 * TaskDatabaseSubsystem.Add100Elements and returns true, or logs and returns false if that throws,
 * and Register does nothing.
 */
using System;

namespace Obnevio.Workflow.Runtime
{
    internal class Version100Registrator : IRegistrator
    {
        public static void Register()
        {          
        }

        #region IRegistrator Members

        public bool NeedsUpgrade()
        {
            return false;
        }

        public bool Execute()
        {
            try
            {
                TaskDatabaseSubsystem.Add100Elements = true;
                return true;
            }
            catch (Exception ex)
            {
                WfLog.HandleException(ex);
            }
            return false;
        }

        #endregion
    }
}
