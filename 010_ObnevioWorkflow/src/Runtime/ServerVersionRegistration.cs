/*
 * Decides whether the server's recorded registration level must be raised to a given version, then
 * runs that version's registrator and stores the new level both in the executable's configuration
 * and in memory.
 */
using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using Obnevio.Workflow.Configuration;

namespace Obnevio.Workflow.Runtime
{
    internal static class ServerVersionRegistration
    {
        internal static bool CheckVersion(Version version, Version previousVersion, bool forceRegister, IRegistrator registrator)
        {
            // The non-short-circuit | evaluates both sides; either a lower recorded version or
            // forceRegister starts registration, otherwise true is returned and nothing changes.
            if (ServerApplication.Instance.RegistrationVersion < version | forceRegister)
            {
                // The file name uses major and minor digits without a separator, so version 9.1
                // gives "MiteNix.exe.91.config"; it is a relative path, resolved
                // against the current directory.
                string previousConfigFile = string.Format("MiteNix.exe.{0}{1}.config", previousVersion.Major, previousVersion.Minor);
                // An old config file in the current directory, or a registrator asking for an
                // upgrade, blocks registration: a message is logged and false returned.
                if (File.Exists(previousConfigFile) || (registrator != null && registrator.NeedsUpgrade()))
                {
                    WfLog.Log(string.Format("The workflow server needs to be upgraded, please run the Configuration Utility or delete the file {0}", previousConfigFile));
                    return false;
                }

                // A null registrator counts as success.
                bool result = true;
                if (registrator != null)
                {
                    result = registrator.Execute();
                }

                if (result)
                {
                    // The level is saved only after the registrator succeeds, so a failed run
                    // leaves the stored level unchanged.
                    System.Configuration.Configuration configuration = ConfigurationManager.OpenExeConfiguration(Assembly.GetExecutingAssembly().Location);

                    ServiceConfigurationSection upgradeSection = ServiceConfigurationSection.GetSection(configuration, true);
                    if (upgradeSection != null)
                    {
                        upgradeSection.RegistrationLevel = version.ToString();
                        configuration.Save();
                    }

                    ServerApplication.Instance.RegistrationVersion = version;
                }

                return result;
            }

            return true;
        }
    }
}
