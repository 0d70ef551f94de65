/*
 * Registers an exchange task executor in this executable's task subsystem configuration, then
 * records the registration level as the Version91 constant. Execute opens the configuration for
 * the executing assembly's location and passes it to RegisterExecutors. That method walks from the
 * subsystem section to an enabled task database subsystem, into its task subsystem section and its
 * ExternalTasks runtime. It adds the executor there only when one is not already present. Register
 * runs only when that walk reports success, writing the level into the service section of the same
 * configuration object.
 */
using System;
using System.Linq;
using System.Configuration;

using Version9Configuration = Obnevio.Workflow.Configuration;
using System.IO;
using Obnevio.Workflow.Activities;

namespace Obnevio.Workflow.Runtime
{
    internal class Version91Registrator
    {
        /// <summary>
        /// Returns true if the service configuration from 9.0 is in place.
        /// </summary>
        public bool NeedsUpgrade()
        {
            // Relative path, so it resolves against the process's current working directory, not
            // the executable's folder.
            return File.Exists("MiteNix.exe.90.config");
        }

        /// <summary>
        /// Returns true once RegisterExecutors succeeds, even if Register then fails, because
        /// Register logs its own exceptions. Any exception from opening the configuration is logged
        /// and yields false.
        /// </summary>
        public bool Execute()
        {
            try
            {
                System.Configuration.Configuration config = ConfigurationManager.OpenExeConfiguration(System.Reflection.Assembly.GetExecutingAssembly().Location);

                bool nextStepNeeded = false;
                // RegisterExecutors logs its own failures and returns false, so a failure there
                // skips Register entirely.
                nextStepNeeded = RegisterExecutors(config);
                if (nextStepNeeded)
                {
                    Register(config);
                    return nextStepNeeded;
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
            // where holds a step code from R0 to R6 and errorData the name of the item being
            // handled. Both are attached to the wrapped exception below, so a log entry shows how
            // far the walk got.
            string where = "R0";

            string errorData = null;
            try
            {
                Version9Configuration.SubsystemSection subsystemSection = Version9Configuration.SubsystemSection.GetSection(config);

                if (subsystemSection != null && subsystemSection.WorkflowSubsections != null)
                {
                    where = "R1";
                    errorData = subsystemSection.SectionInformation.Name;

                    foreach (Version9Configuration.SubsystemElement ss in subsystemSection.WorkflowSubsections)
                    {
                        where = "R2";
                        errorData = ss.Name;

                        // Only enabled subsections whose Type begins with the task database
                        // subsystem type are processed. ss.Config names the task subsystem section
                        // to load.
                        if (!String.IsNullOrEmpty(ss.Name) && ss.Enabled == true && ss.Type.StartsWith("Obnevio.Workflow.Runtime.TaskDatabaseSubsystem"))
                        {
                            string taskSubsystemName = ss.Config;

                            errorData = taskSubsystemName;

                            where = "R3";
                            Version9Configuration.TaskSubsystemSection taskSubsystem = Version9Configuration.TaskSubsystemSection.GetSectionByName(config, taskSubsystemName);
                            taskSubsystem.SectionInformation.RestartOnExternalChanges = false;

                            foreach (Version9Configuration.TaskRuntimeElement runtimeElement in taskSubsystem.Runtimes)
                            {
                                where = "R4";
                                errorData = runtimeElement.Name;

                                // Only the first runtime named ExternalTasks is handled, because
                                // both branches below return; later runtimes and subsystems are
                                // not visited. If no runtime matches, the method falls through to
                                // false.
                                if (runtimeElement.Name == "ExternalTasks")
                                {
                                    where = "R5";

                                    bool foundExchange = false;

                                    foreach (Version9Configuration.TaskExecutorElement executor in runtimeElement.Executors)
                                    {
                                        if (executor.Type.StartsWith("Obnevio.Workflow.Activities.Exchange.Runtime.ExchangeActivityTaskExecutor"))
                                        {
                                            foundExchange = true;
                                        }
                                    }

                                    // An executor that is already registered counts as success
                                    // without saving, so repeated runs leave the file unchanged
                                    // while Execute still writes the registration level.
                                    if (foundExchange)
                                    {
                                        return true;
                                    }

                                    if (!foundExchange)
                                    {
                                        // Builds the new executor entry with a fixed name, task
                                        // type and instance limits. It points at the exchange
                                        // executor type by its assembly-qualified name.
                                        Version9Configuration.TaskExecutorElement exchange = new Version9Configuration.TaskExecutorElement();
                                        exchange.Name = "Exchange";
                                        exchange.Enabled = true;
                                        exchange.TaskType = "Exchange";
                                        exchange.MaxInstances = 4;
                                        exchange.MaxInstancesScale = "CPU";
                                        exchange.Type = "Obnevio.Workflow.Activities.Exchange.Runtime.ExchangeActivityTaskExecutor, Obnevio.Workflow.Activities.83.External, Version=8.3.0.0, Culture=neutral, PublicKeyToken=d8428ff9263e6cda";
                                        runtimeElement.Executors.Add(exchange);
                                    }

                                    where = "R6";

                                    // Writes the added executor to disk. RefreshSection then makes
                                    // the next ConfigurationManager read of the task subsystem
                                    // section reload it from the file instead of a cached copy.
                                    config.Save();
                                    ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                                    ConfigurationManager.RefreshSection(taskSubsystem.SectionInformation.Name);

                                    // The static flag is set only on this path, where the executor
                                    // was newly added, and not when it was already present.
                                    TaskDatabaseSubsystem.Add831Elements = true;

                                    WfLog.Log("Registered new workflow 9.1 task executors.");
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Wraps the failure with the step code in the message and the item name in Data,
                // then returns false so that Execute skips Register.
                Exception closer = new Exception(string.Format("Could not register Workflow 9.1 task executors [{0}]", where), ex);
                closer.Data["ErrorData"] = errorData;
                WfLog.HandleException(closer);
            }

            return false;
        }

        private void Register(System.Configuration.Configuration configuration)
        {
            try
            {
                // Runs only after RegisterExecutors returned true. Failures are logged here and do
                // not change Execute's true result.
                Version9Configuration.ServiceConfigurationSection serviceSection = Version9Configuration.ServiceConfigurationSection.GetSection(configuration, true);
                if (serviceSection != null)
                {
                    // Stores the string form of the Version91 constant as the registration level,
                    // then saves the same configuration object RegisterExecutors used.
                    serviceSection.RegistrationLevel = CommonConstants.Version91.ToString();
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
