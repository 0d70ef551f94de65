/*
 * Starts the subscriber either as an interactive console process or as a Windows service, and
 * shuts the workflow application down when either mode returns or fails. Main wraps Initialize so
 * a startup failure is written to the Windows event log and to WfLog instead of escaping.
 * Initialize reads the command-line flags and may ask the operator for connection details through
 * QueryConsoleModeData. It then picks a mode: console mode hands those details to the
 * ObnevioSubscriber82 singleton and runs a command loop until Enter, while service mode blocks
 * inside ServiceBase.Run. The Shutdown call in Initialize's finally block runs only after the
 * chosen mode has returned.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using System.ServiceProcess;
using System.Timers;
using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.Workflow.Subscriber.Runtime;
using Obnevio.Workflow.Subscriber;
using Obnevio.Workflow;
using Obnevio.Configuration;

namespace Obnevio.Workflow.Subscriber
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            // Every exception from startup or from the running mode ends here, so Main itself
            // returns normally after logging.
            try
            {
                Initialize();
            }
            catch (Exception e)
            {
                // Each logger has its own empty catch, so a failure in the event log does not stop
                // the WfLog attempt and neither one can rethrow. The source name matches the one
                // SubscriberInstaller.InstallEventLog registers, and 500 is passed as the event
                // id.
                try
                {
                    EventLog.WriteEntry("Obnevio Workflow Subscriber", e.ToString(), EventLogEntryType.Error, 500);
                }
                catch { }
                try
                {
                    WfLog.HandleException(e);
                }
                catch { }
            }
        }
        
        static void Initialize()
        {
            try
            {
                WfLog.Log("Starting Workflow Subscriber");
                WorkflowApplication.Default.ApplicationType = WorkflowApplicationType.Subscriber;
                LFConnection.DefaultApplicationName = "Obnevio Workflow Subscriber";

                #region command line parsing

                // Both flags start false and, once set, stay set for the rest of the scan, so the
                // order of arguments does not matter.
                bool consoleMode = false;
                bool automaticMode = false;
                // GetCommandLineArgs also yields the program path as its first element; it is
                // checked like any other argument but cannot match either flag unless it literally
                // equals or starts with one.
                foreach (string e in Environment.GetCommandLineArgs())
                {
                    if (!consoleMode)
                    {
                        // Only an exact, case-insensitive match counts: "-CONSOLE" switches
                        // console mode on, but "-console2" does not.
                        consoleMode = string.Equals(e, "-console", StringComparison.OrdinalIgnoreCase);
                    }

                    if (!automaticMode)
                    {
                        // This is a prefix test, so "-fast", "-FAST" and "-fastest" all switch on
                        // automatic mode.
                        automaticMode = e.StartsWith("-fast", StringComparison.OrdinalIgnoreCase);
                    }
                }
                #endregion

                {
                    ConsoleModeData data = null;
                    /***** Checks to run the service in console mode or not. If in console mode run console code otherwise just run the service *******/
                    if (consoleMode && !automaticMode)
                    {
                        // The operator is questioned only for -console without -fast; in every
                        // other case data stays null and is passed on as null.
                        data = QueryConsoleModeData();
                    }
                    FIPSUtil.FIPSKeyPath = @"Software\Obnevio\Workflow";

                    // shows exceptions thrown on other background threads
                    AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);

                    // The TestMode setting forces console mode even without -console; otherwise
                    // the command-line flag decides.
                    bool runinConsoleMode = Obnevio.Workflow.Subscriber.Settings.Default.TestMode ? true : consoleMode;

                    // Mono answers UserInteractive false in every session; on Unix a service runs under mono-service instead.
                    if (runinConsoleMode && !Environment.UserInteractive && Environment.OSVersion.Platform != PlatformID.Unix)
                    {
                        // Without an interactive session on Windows, the console prompts could not
                        // be answered, so the process falls back to running as a service. The data
                        // gathered earlier is then discarded.
                        runinConsoleMode = false;
                        WfLog.Log("Console mode has been overriden due to the uesr session not being interactive.");
                    }
                    
                    // Both branches block: console mode until the operator presses Enter, service
                    // mode until the service control manager stops the service.
                    if (runinConsoleMode)
                    {
                        StartConsoleMode(data);
                    }
                    else
                    {
                        StartServiceMode();
                    }
                }
            }

            finally
            {
                // Runs after either mode has returned or thrown, so Shutdown is reached on normal
                // exit as well as on failure.
                WfLog.Log("Stopping Workflow Subscriber");

                try
                {
                    // A failure during shutdown is passed to the diagnostic handler and not
                    // rethrown, so it cannot hide an exception that is already leaving the try
                    // block.
                    WorkflowApplication.Default.Shutdown();
                }
                catch(Exception e)
                {
                    Obnevio.ExceptionHandler.DiagnosticException(e);
                }
            }
        }

        private static void StartServiceMode()
        {
            // runtime as a service
            WfLog.Log("Starting windows service...");

            ServiceBase[] ServicesToRun;

            // Only one service is registered, and ServiceBase.Run does not return until that
            // service has stopped.
            ServicesToRun = new ServiceBase[] { new RulesProcessorService82() };

            ServiceBase.Run(ServicesToRun);
        }
        
        private static void StartConsoleMode(ConsoleModeData data)
        {
            // runtime as a console app
            WfLog.Log("Starting console service...");
            // The console details must be assigned before Start, because Start is the call that
            // puts the singleton to work.
            ObnevioSubscriber82 currentSubscriber = ObnevioSubscriber82.Instance;
            currentSubscriber.ConsoleModeData = data;
            currentSubscriber.Start();
            // Console logging is switched on only after Start has returned.
            WfLog.ConsoleMode = true;

            bool exitApp = false;

            // Each pass reads one line and returns to the prompt; unrecognised commands are
            // ignored without a message.
            do
            {
                Console.WriteLine("Hit <Enter> to exit...");
                string command = Console.ReadLine();

                #region console commands

                // An empty line, or null at end of input, ends the loop; this is the only way out.
                if (string.IsNullOrEmpty(command))
                {
                    exitApp = true;
                }
                else if (string.Equals(command, "verbose", StringComparison.OrdinalIgnoreCase))
                {
                    // Turning verbose on also forces trace on, but turning verbose off leaves
                    // trace as it was. For example, "verbose" twice leaves verbose off and trace
                    // still on.
                    WfLog.ConsoleTraceVerbose = !WfLog.ConsoleTraceVerbose;

                    if (WfLog.ConsoleTraceVerbose)
                    {
                        WfLog.ConsoleTrace = true;
                    }
                }
                else if (string.Equals(command, "trace", StringComparison.OrdinalIgnoreCase))
                {
                    WfLog.ConsoleTrace = !WfLog.ConsoleTrace;
                }
                else if (string.Equals(command, "quiet", StringComparison.OrdinalIgnoreCase))
                {
                    // "quiet" silences both trace output and console logging; "log" brings back
                    // only console logging, and trace has to be toggled again separately.
                    WfLog.ConsoleTrace = false;
                    WfLog.ConsoleMode = false;
                }
                else if (string.Equals(command, "log", StringComparison.OrdinalIgnoreCase))
                {
                    WfLog.ConsoleMode = true;
                }
                
                #endregion
            } while (!exitApp);

            if (currentSubscriber != null)
            {
                // Stops the current subscriber first, then ShutdownAll is called on the class.
                currentSubscriber.Stop();

                ObnevioSubscriber82.ShutdownAll();
            }
        }

        /// <summary>
        /// Handle exceptions from background threads.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // The "as" cast yields null when the thrown object is not an Exception, and null is
            // then what reaches HandleException.
            WfLog.HandleException(e.ExceptionObject as Exception, "Unhandled Exceptions");
        }

        /// <summary>
        /// Prompts the operator until one full pass succeeds: the workflow server connection must
        /// open and every later step must finish without throwing. Only then is the collected data
        /// returned.
        /// </summary>
        private static ConsoleModeData QueryConsoleModeData()
        {
            ConsoleModeData resourceData = new ConsoleModeData();

            // Becomes true as soon as a connection opens. A later failure, such as a bad
            // repository login, then retries from the profile question without asking for the
            // server again.
            bool subscriberLinkCreated = false;

            // The loop has no exit other than the break after the version question, so input that
            // keeps failing repeats the prompts indefinitely.
            while (true)
            {
                try
                {
                    #region register for Workflow Server notifications
                    if (!subscriberLinkCreated)
                    {
                        Console.WriteLine("Enter the workflow server machine (default localhost): ");
                        resourceData.WorkflowServer = Console.ReadLine();

                        // Pressing Enter at the server prompt selects localhost.
                        if (string.IsNullOrEmpty(resourceData.WorkflowServer))
                        {
                            resourceData.WorkflowServer = "localhost";
                        }

                        // The chosen server is written back to the application configuration file,
                        // so it persists beyond this run.
                        Obnevio.Workflow.Configuration.SubscriberConfigurationSection subscriberSettings = Obnevio.Workflow.Configuration.SubscriberConfigurationSection.GetSection() as Obnevio.Workflow.Configuration.SubscriberConfigurationSection;
                            subscriberSettings.WorkflowServerMachine = resourceData.WorkflowServer;
                            subscriberSettings.CurrentConfiguration.Save();

                        WorkflowApplication.Default.Registration = new WorkflowServerRegistration(resourceData.WorkflowServer);

                    }
                    #endregion

                    // Opening the connection is the test that the server entered above is
                    // reachable; if it throws, the catch prints the error and the server prompt is
                    // shown again.
                    using (WorkflowConnection con = WorkflowApplication.Default.Open())
                    {
                        subscriberLinkCreated = true;

                        #region register for Obnevio events
                        Console.WriteLine();
                        Console.WriteLine("Create a system profile to a Obnevio Repository? (y/n): ");
                        string result = Console.ReadLine();
                        if (!string.IsNullOrEmpty(result))
                        {
                            // Only the first character is checked, so "y", "Y", "yes" and "Yes"
                            // all accept; any other non-empty answer, or an empty one, skips
                            // profile creation.
                            if (result[0].CompareTo('y') == 0 || result[0].CompareTo('Y') == 0)
                            {
                                // The four answers are passed unchanged to
                                // RegisterProfileOperation, and the resulting profile id is linked
                                // to a subscriber named "localhost".
                                Console.WriteLine("Enter the Obnevio Server URL (ex: localhost or docserver.example): ");
                                string server = Console.ReadLine();
                                Console.WriteLine("Enter the Obnevio Repository: ");
                                string repo = Console.ReadLine();
                                Console.WriteLine("Enter a user with the Manage Trustees privilege (ex: admin): ");
                                string user = Console.ReadLine();
                                Console.WriteLine("Enter the user's password: ");
                                string pass = Console.ReadLine();
                                Obnevio.Workflow.Objects.Options.RegisterProfileOperation waitForProfileToFinish = new Workflow.Objects.Options.RegisterProfileOperation(server, repo, user, pass, con);
                                Workflow.Objects.ObnevioProfile obnevioProfile = waitForProfileToFinish.RegisterProfile();
                                Obnevio.Workflow.Objects.ObnevioSubscriberLink.CreateSubscriberLink(con, "localhost", obnevioProfile.Id);
                            }
                        }
                        #endregion

                        // This default is kept whenever the answer is empty or matches none of the
                        // options below.
                        LfsoVersion version = LfsoVersion.RepositoryAccess102;
                        resourceData.Version = version;

                        Console.WriteLine("What version of LFSO would you like to use, hit enter to default to {0}? (8.0, 8.1, 8.2, 8.3, 9.0, RA, RA91, RA92, RA100): ", version);
                        result = Console.ReadLine();
                        if (!string.IsNullOrEmpty(result))
                        {
                            // The comparisons are ordinal and case-sensitive, so "ra92" or " 9.0"
                            // keep the default. "RA102" is accepted even though the prompt does
                            // not list it.
                            if (string.Equals("RA102", result)) 
                            {
                                resourceData.Version = LfsoVersion.RepositoryAccess102; 
                            }
                            else if (string.Equals("RA100", result))
                            {
                                resourceData.Version = LfsoVersion.RepositoryAccess100;
                            } else if (string.Equals("RA92", result))
                            {
                                resourceData.Version = LfsoVersion.RepositoryAccess92;
                            } else if (string.Equals("RA91", result)) 
                            {
                                resourceData.Version = LfsoVersion.RepositoryAccess91;
                            } else if (result == "8.1")
                            {
                                resourceData.Version = LfsoVersion.Lfso81;
                            }
                            else if (result == "8.2")
                            {
                                resourceData.Version = LfsoVersion.Lfso82;
                            }
                            else if (result == "8.3")
                            {
                                resourceData.Version = LfsoVersion.Lfso83;
                            }
                            else if (result == "9.0")
                            {
                                resourceData.Version = LfsoVersion.Lfso90;
                            }
                            else if (result == "RA")
                            {
                                resourceData.Version = LfsoVersion.RepositoryAccess;
                            }
                            else if (result == "8.0")
                            {
                                resourceData.Version = LfsoVersion.Lfso80;
                            }

                        }

                        // The only exit from the retry loop, reached after the version has been
                        // chosen on a connection that opened.
                        break;
                        
                    }
                }
                catch (Exception e)
                {
                    // Any failure is printed and the loop runs again; resourceData keeps whatever
                    // was already set.
                    Console.WriteLine(e.ToString());
                }
            }

            return resourceData;
        }
    }
}
