using System;
using System.Linq;
using System.IO;
using Version9Service = Obnevio.Workflow.Configuration;
using System.Configuration;
using Obnevio.Workflow.Configuration;

namespace Obnevio.Workflow.Runtime
{
    internal class Version9Registrator
    {
        /// <summary>
        /// Returns true if the service configuration from 8.3 is in place.
        /// </summary>
        public bool NeedsUpgrade()
        {
            // Relative path, so it resolves against the current working directory.
            return File.Exists("MiteNix.exe.83.config");
        }



        public bool Execute()
        {
            string where = "R0";

            string errorData = null;
            // where stays R0 and errorData stays null here, since nothing in this method updates
            // them. The wrapped exception therefore carries only the step code R0.
            try
            {
                System.Configuration.Configuration config = ConfigurationManager.OpenExeConfiguration(System.Reflection.Assembly.GetExecutingAssembly().Location);
                Register(config);
                // Saves again after Register, which has already saved when the section was found.
                config.Save();
            }
            catch (Exception ex)
            {
                Exception closer = new Exception(string.Format("Could not register Workflow 9.0 [{0}]", where), ex);
                closer.Data["ErrorData"] = errorData;
                WfLog.HandleException(closer);
            }

            // Returns false in every case, including after a successful write.
            return false;
        }

        private void Register(System.Configuration.Configuration configuration)
        {
            try
            {
                Version9Service.ServiceConfigurationSection serviceSection = Version9Service.ServiceConfigurationSection.GetSection(configuration, true);
                if (serviceSection != null)
                {
                    serviceSection.RegistrationLevel = "9.0.0.0";
                    configuration.Save();
                }
            }

            catch (Exception ex)
            {
                // Exceptions here are only traced and do not propagate, so Execute's catch sees
                // failures from opening or saving the configuration but not from Register.
                WfLog.Trace(ex);
            }
        }
    }
}
