/*
 * Upgrade step that reports an upgrade as needed while the old config file is still in the current
 * directory; Execute stamps the executable's configuration section with the Version92 registration
 * level.
 */
using System;
using System.IO;
using System.Reflection;
using System.Configuration;
using Obnevio.Workflow.Configuration;

namespace Obnevio.Workflow.Runtime
{

internal class Version92Registrator 
    {

        public bool NeedsUpgrade()
        {
            //if upgraded already, then service.exe.91.config should not exist anymore
            return File.Exists("MiteNix.exe.91.config");
        }

        public bool Execute()
        {
            try
            {
                System.Configuration.Configuration configuration = ConfigurationManager.OpenExeConfiguration(Assembly.GetExecutingAssembly().Location);
                
                bool result = false;
                // RegisterExecutors always returns true, so Register always runs once the
                // configuration has opened.
                result = RegisterExecutors(configuration);

                if (result)
                {
                    // Register logs and swallows its own errors, so Execute returns true even when
                    // the save fails; false comes only from an exception while opening the
                    // configuration.
                    Register(configuration);
                    return result;
                }
            }
            catch (Exception ex)
            {
                WfLog.HandleException(ex);
            }

            return false;
        }

        private bool RegisterExecutors(System.Configuration.Configuration config)
        {
            return true;
        }

        private void Register(System.Configuration.Configuration configuration)
        {
            //update RegistrationLevel
            try
            {
                //Save Configuration value
                ServiceConfigurationSection upgradeSection = ServiceConfigurationSection.GetSection(configuration, true);
                // A null section means nothing is written or saved.
                if (upgradeSection != null)
                {
                    upgradeSection.RegistrationLevel = CommonConstants.Version92.ToString();
                    configuration.Save();
                }
            }
            catch (Exception ex)
            {
                WfLog.HandleException(ex);
            }
        }
    }
}
