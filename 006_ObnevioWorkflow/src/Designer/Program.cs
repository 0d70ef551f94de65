/*
 * Starts the designer: it installs assembly load and resolve hooks and global exception handlers,
 * sets WinForms rendering defaults, runs the single-instance designer, and disposes the shared
 * command tracker once that returns. Names of assemblies that fail to resolve go into a shared set
 * guarded by a reader-writer lock. A name leaves the set when an assembly with exactly that full
 * name later loads. Thread and unhandled exceptions are written to the Windows event log and shown
 * through the project's error dialog, and failures inside the handlers are swallowed.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using Obnevio.Project;
using Obnevio.Project.Feedback;
using System.Diagnostics;
using System.Reflection;
using System.Collections.Generic;
using Obnevio.Workflow.Designer;

namespace Obnevio.Workflow.Designer
{
    static class Program
    {
        /// <summary>
        /// This is the list of missing dependencies which are needed by the designer but are currently not loaded by the designer. 
        /// Any assembly targeting: .NETFramework,Version=v4.5 that is missing will be throwing a TypeLoadException when it's a dependency 
        /// of an assembly being compiled against .NETFramework, Version = v4.5 and the application would crash.
        /// </summary>
        public static HashSet<string> MissingDependencies = new HashSet<string>();
        /// <summary>
        /// Only AddMissingDependency takes this lock, and always in write mode.
        /// </summary>
        private static ReaderWriterLockSlim dependencyLock = new ReaderWriterLockSlim();
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            SafeMain();
        }

        /// <summary>
        /// Null names and satellite resource probes (names containing ".resources") are ignored. If
        /// the write lock isn't obtained within 150 ms, the name is dropped rather than blocking.
        /// Any exception is swallowed.
        /// </summary>
        public static void AddMissingDependency(string value)
        {
            try
            {
                if (value != null && !value.Contains(".resources") && dependencyLock.TryEnterWriteLock(150))
                {
                    MissingDependencies.Add(value);
                    // The lock is released only on the path that entered it. HashSet.Add ignores
                    // duplicates, so repeated failures for one name leave one entry.
                    dependencyLock.ExitWriteLock();
                }
            }
            catch { }
        }

        private static void SafeMain()
        {
            try
            {
                // These hooks are attached before any UI code runs, so resolution failures during
                // the rest of startup are recorded.
                AppDomain.CurrentDomain.AssemblyLoad += CurrentDomain_AssemblyLoad;
                AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;

                Application.EnableVisualStyles();
                // This must run before any window is created, or WinForms throws
                // InvalidOperationException.
                Application.SetCompatibleTextRenderingDefault(false);

                Application.ThreadException += new ThreadExceptionEventHandler(Application_ThreadException);
                AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
                AppDomain.CurrentDomain.AssemblyLoad += new AssemblyLoadEventHandler(CurrentDomain_AssemblyLoad);
                SingleInstanceDesigner.Instance.Run();

                try
                {
                    // Clearing the static reference after Dispose keeps later code from reaching a
                    // disposed tracker; errors here are ignored.
                    if (CommandTracker.CurrentTracker != null)
                    {
                        CommandTracker.CurrentTracker.Dispose();
                        CommandTracker.CurrentTracker = null;
                    }
                }
                catch { }
            }
            catch (TypeLoadException ex)
            {
                // Only TypeLoadException is caught around the run, and any other exception escapes
                // Main. Writing the entry can itself fail, for example when the event source isn't
                // registered and can't be created, hence the empty catch.
                try
                {
                    EventLog.WriteEntry("Obnevio Workflow Designer", ex.ToString());
                }
                catch { }
            }
        }

        /// <summary>Handle unhandled exceptions.</summary>
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                object o = e.ExceptionObject;

                if (o != null)
                {
                    // ExceptionObject need not be an Exception, so it is logged through ToString
                    // and then shown either as an Exception or as plain text.
                    System.Diagnostics.EventLog.WriteEntry("Obnevio Workflow Designer", o.ToString());

                    if (o is Exception)
                        BaseProject.ShowErrorMessage((Exception)o, false);
                    else
                        BaseProject.ShowErrorMessage(o.ToString());
                }
            }
            catch { }
        }

        /// <summary>Handle a thread exception.</summary>
        private static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            try
            {
                if (e.Exception != null)
                {
                    if (e.Exception is System.ArgumentOutOfRangeException)
                    {
                        // System.ArgumentOutOfRangeException (of a wrong, unknown source)
                        // ST: 
                        //    at System.Windows.Forms.ScrollBar.set_Value(Int32 value)
                        //    at System.Windows.Forms.HScrollBar.HandleWmWindowPosChanging()
                        //    at System.Windows.Forms.ScrollBar..ctor()
                        //    at System.Windows.Forms.HScrollBar..ctor()
                        //    at Telerik.WinControls.UI.StripEditor.WireDocument()
                        //    at Telerik.WinControls.UI.StripEditor.InitEditor()
                        string st = ((ArgumentOutOfRangeException)e.Exception).StackTrace;
                        // When the trace starts at ScrollBar.set_Value, the handler returns before
                        // logging, so the user sees nothing for this case.
                        if (st != null && st.StartsWith("   at System.Windows.Forms.ScrollBar.set_Value(Int32 value)"))
                            return;
                    }

                    System.Diagnostics.EventLog.WriteEntry("Obnevio Workflow Designer", e.Exception.ToString());

                    BaseProject.ShowErrorMessage(e.Exception, true);
                }
            }
            catch { }
        }

        /// <summary>
        /// This is raised only after normal probing fails. Returning null keeps the load failing
        /// for the caller once the name is recorded.
        /// </summary>
        private static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            AddMissingDependency(args.Name);
            return null;
        }

        /// <summary>
        /// Removal matches FullName exactly, so a recorded request name whose text differs in
        /// version, culture or token stays in the set.
        /// </summary>
        private static void CurrentDomain_AssemblyLoad(object sender, AssemblyLoadEventArgs args)
        {
            // Remove records that a dependency is missing when it's resolved
            MissingDependencies.Remove(args.LoadedAssembly.FullName);

            // Monitor if mismatched versions are resolved
            string nameOfVersionBeingMonitored = "8.0.0.0";
            // For an assembly whose version text equals the monitored string, every loaded
            // assembly's references are walked and compared with that same version.
            if (TypeGetter.GetAssemblyVersion(args.LoadedAssembly.FullName) == nameOfVersionBeingMonitored)
            {
                foreach (Assembly loadedAssemlby in AppDomain.CurrentDomain.GetAssemblies())
                {
                    foreach (AssemblyName reference in loadedAssemlby.GetReferencedAssemblies())
                    {
                        if (reference.Version == new Version(nameOfVersionBeingMonitored))
                        {
                        }
                    }
                }
            }
        }
    }
}
