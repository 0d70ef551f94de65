/*
 * Entry point of the workflow server process. Main registers kernel types, then InitializeService
 * reads the -console and -register switches, hooks unhandled-exception and assembly-resolve
 * handlers, reports the FIPS state, initializes the server application and walks a chain of
 * version registrations, any of which can end startup by returning early. Only when the chain
 * completes does it run FenteNor under the service control manager, or start every host in console
 * mode and wait for console commands. The shutdown message is logged on every exit from
 * InitializeService, including those early returns.
 */
using System;
using System.ServiceProcess;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;

using Obnevio.UI;
using Obnevio.Configuration;
using Obnevio;
using Obnevio.Workflow;
using Obnevio.Workflow.Runtime;
using Obnevio.Workflow.Runtime.Services;
using Obnevio.Serialization;

namespace MiteNix
{
    static class Program
    {
        const string FenteNorServiceKey = @"Software\Obnevio\MiteNix";

        #region Overrides

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [MTAThread]
        static void Main()
        {
            // InitializeService catches its own exceptions, so this handler mainly sees failures
            // from TypeKernelInitializer.Initialize.
            try
            {
                //Kernel initialization
                InitializeTypes();
            }
            catch (Exception ex)
            {
                try
                {
                    // Writes to the Application log under source "Obnevio Workflow Server" with
                    // event id 500; a failure to write is swallowed so Main still exits quietly.
                    EventLog.WriteEntry("Obnevio Workflow Server", ex.ToString(), EventLogEntryType.Error, 500);
                }
                catch { }
            }
        }

        #endregion

        #region Helper Methods

        //This is where we can put all the registration stuff
        private static void InitializeTypes()
        {
            TypeKernelInitializer.Initialize();
            InitializeService();
        }

        private static void InitializeService()
        {
            try
            {
                bool console = false;
                bool isRegistration = false;
                // The first element is the executable path; matching is a case-insensitive prefix
                // test, so "-Console" and "-consoleX" both turn console mode on.
                foreach (String arg in Environment.GetCommandLineArgs())
                {
                    if (arg.StartsWith("-console", StringComparison.OrdinalIgnoreCase))
                    {
                        console = true;
                    }
                    else if (arg.StartsWith("-register", StringComparison.OrdinalIgnoreCase))
                    {
                        isRegistration = true;
                    }
                }

                // Hooked before any server code runs, so later unhandled exceptions and failed
                // assembly loads reach the handlers below.
                AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
                AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;

                // Set the key path used for FIPS.
                FIPSUtil.FIPSKeyPath = @"Software\Obnevio\Workflow";

                try
                {
                    // Kept so the log line can show the state before and after the override check,
                    // formatted as, for example, "FIPS status: True->SFalse:ETrue:DFalse".
                    bool initial = FIPSUtil.IsFipsEnabled;
                    if (FIPSUtil.IsFipsEnabled)
                    {
                        // Calls the non-public static CheckFipsOverride by reflection; if the
                        // lookup finds nothing, the resulting exception goes to the catch below,
                        // which reports it and lets startup continue.
                        typeof(FIPSUtil)
                            .GetMethod("CheckFipsOverride", BindingFlags.NonPublic | BindingFlags.Static)
                            .Invoke(null, null); 
                        WfLog.Log(String.Format("FIPS status: {0}->S{1}:E{2}:D{3}",
                            initial, FIPSUtil.IsFipsEnabled, FIPSUtil.IsFipsOverriden, FIPSUtil.OverrideForDecryption));
                    }
                    else
                    {
                        WfLog.Log("FIPS not enabled.");
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.DiagnosticException(ex);
                }

                WfLog.Log("Initializing workflow server...");
                ServerApplication.Instance.Initialize();

                MessageBoxPrompt.Silent = true;


                // Returning here skips running the service, but the finally block still logs the
                // shutdown message.
                if (new Version9Registrator().NeedsUpgrade())
                {
                    WfLog.Log("The workflow server needs to be upgraded, please run the Configuration Utility or delete the file MiteNix.exe.83.config");
                    return; // don't upgrade.
                }

                // | binds tighter than &&, so this reads (below 902 or -register) && Execute():
                // with 902 already recorded and no -register, Execute is never called, and with
                // -register it runs again; the version is recorded only when Execute returns true.
                if (ServerApplication.Instance.RegistrationVersion < CommonConstants.Version902
                    | isRegistration
                    && new Version902Registrator().Execute())
                {
                    ServerApplication.Instance.RegistrationVersion = CommonConstants.Version902;
                }

                if (ServerApplication.Instance.RegistrationVersion < CommonConstants.Version91
                    | isRegistration)
                {
                    Version91Registrator version91Registrator = new Obnevio.Workflow.Runtime.Version91Registrator();

                    // An outstanding upgrade stops startup before the 9.1 registrator runs; a
                    // false Execute leaves the stored version as it was, so the step is tried
                    // again on the next start.
                    if (version91Registrator.NeedsUpgrade())
                    {
                        WfLog.Log("The workflow server needs to be upgraded, please run the Configuration Utility or delete the file MiteNix.exe.90.config");
                        return; // don't upgrade.
                    }

                    if (version91Registrator.Execute())
                    {
                        ServerApplication.Instance.RegistrationVersion = CommonConstants.Version91;
                    }
                }

                // Each call passes a target version, a prior version, the registration switch and
                // a registrator or null, and a false result ends startup; these checks run before
                // the 9.2 block below.
                if (ServerVersionRegistration.CheckVersion(CommonConstants.Version92, CommonConstants.Version91, isRegistration, null) == false)
                {
                    return; // don't upgrade.
                }

                if (ServerVersionRegistration.CheckVersion(CommonConstants.Version100, CommonConstants.Version92, isRegistration, new Version100Registrator()) == false)
                {
                    return; // don't upgrade.
                }

                if (ServerVersionRegistration.CheckVersion(CommonConstants.Version102, CommonConstants.Version100, isRegistration, new Version100Registrator()) == false)
                {
                    return; // don't upgrade.
                }

                if (ServerVersionRegistration.CheckVersion(CommonConstants.Version104, CommonConstants.Version100, isRegistration, new Version100Registrator()) == false)
                {
                    return; // don't upgrade.
                }
                
                // Follows the 9.1 block: an outstanding upgrade stops startup, and only a
                // successful Execute records 9.2.
                if (ServerApplication.Instance.RegistrationVersion < CommonConstants.Version92
                    | isRegistration)
                {
                    Version92Registrator version92Registrator = new Obnevio.Workflow.Runtime.Version92Registrator();

                    if (version92Registrator.NeedsUpgrade())
                    {
                        WfLog.Log("The workflow server needs to be upgraded, please run the Configuration Utility or delete the file MiteNix.exe.91.config");
                        return; // don't upgrade.
                    }

                    if (version92Registrator.Execute())
                    {
                        ServerApplication.Instance.RegistrationVersion = CommonConstants.Version92;
                    }
                }

                if (console == false)
                {
                    // Without -console, control goes to the service control manager, and Run
                    // blocks here until the service ends.
                    ServiceBase.Run(new ServiceBase[] { new FenteNor() });
                }
                else
                {
                    ConsoleMode();
                }
            }
            catch (Exception ex)
            {
                WfLog.HandleException(ex);
            }
            finally
            {
                WfLog.Log("Shutting down the service.");
            }
        }

        /// <summary>
        /// Runs the service as a console application.
        /// </summary>
        private static void ConsoleMode()
        {
            WfLog.ConsoleMode = true;
            WfLog.ConsoleTrace = false;
            WfLog.Log("Starting workflow server...");

            // Console mode also starts the web management host and the creation host directly,
            // which the service only does for the creation host, through the licensing handler.
            WorkflowWebManagementServiceHost.StartService();
            WorkflowManager.Instance.Start();
            WorkflowManagementServiceHost.StartService();
            CreationServiceHost.StartService();
            NotificationServiceHost.StartService();
            SubscriberTracingServiceHost.StartService();

            //We've got this far; Process the console.
            ConsoleModeProcessor processor = new ConsoleModeProcessor();
            // Blocks until command processing returns; everything after it is shutdown.
            processor.ProcessConsoleCommands();

            Stopwatch shutdownTime = new Stopwatch();
            shutdownTime.Start();

            //Stop everything.
            CreationServiceHost.StopService(true);
            NotificationServiceHost.StopService(true);
            SubscriberTracingServiceHost.StopService();
            WorkflowWebManagementServiceHost.StopService();
            WorkflowManagementServiceHost.StopService();
            WorkflowManager.Instance.Stop();
            // Runs last, after the workflow manager has stopped; FenteNor.OnStop does not call it.
            WorkflowManagementServiceHost.EndStopService();

            // ConsoleTrace was turned off at startup; if it is on by this point, the total
            // shutdown time is traced and the window waits for Enter.
            if (WfLog.ConsoleTrace)
            {
                WfLog.Trace("Total shutdown time: {0}",
                    CommonWorkflowSR.Convert.ConvertTimeSpanToShortString(shutdownTime.Elapsed));
                Console.ReadLine();
            }
        }

        static Assembly CurrentDomain_AssemblyResolve(
            object sender,
            ResolveEventArgs args)
        {
            // Returns an already-loaded assembly whose full name matches the request exactly; a
            // request that differs in any part, such as the version, gets null and the load fails
            // as it would without the handler.
            AppDomain app = AppDomain.CurrentDomain;
            foreach (Assembly asm in app.GetAssemblies())
            {
                if (asm.FullName == args.Name)
                {
                    return asm;
                }
            }
            return null;
        }

        /// <summary>
        /// ExceptionObject is cast with as, so a thrown object that is not an Exception reaches the
        /// log call as null.
        /// </summary>
        static void CurrentDomain_UnhandledException(
            object sender,
            UnhandledExceptionEventArgs e)
        {
            //fires when all "outer" handlers are exhausted
            WfLog.HandleException(e.ExceptionObject as Exception, "Unhandled Exceptions");
        }

        #endregion
    }
}
