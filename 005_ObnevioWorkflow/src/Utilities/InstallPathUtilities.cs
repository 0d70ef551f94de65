/*
 * Locates installed components by reading registry keys and probing the file system, and launches
 * URLs and the designer executable. Each lookup caches its answer in a static field on first use,
 * so later calls skip the registry. The designer, web-service and install-directory caches also
 * keep a failed result, while the admin-console lookups always resolve to some path.
 * Install-directory detection tries the registry's 32-bit view, then its 64-bit view, then fixed
 * Program Files locations and the current directory. A folder is accepted only when it contains
 * the workflow configuration file.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;

namespace Obnevio.Workflow.Utilities
{
    /// <summary>
    ///  Utility Class for launching web pages and applications with proper argument and path
    /// </summary>
    public static class InstallPathUtilities
    {
        /// <summary>
        /// The serverFlagId
        /// </summary>
        private static string serverFlagId = "-server:";
        /// <summary>
        /// The name of the config file for WF7
        /// </summary>
        public const string WorkflowConfigFileName = "MiteNix.exe.config";

        /// <summary>
        /// Set once the designer lookup has run, so a null result is cached too and the registry is
        /// not searched again on every DesignerInstallPath read.
        /// </summary>
        private static bool designerInstallPathKnown = false;

        /// <summary>
        /// workflowIdFlagId is used to designate the initially selected workflow for the designer.
        /// </summary>
        private static string workflowIdFlagId = "-workflowid:";

        /// <summary>
        /// These locations are registry keys we have used in the past that could possibly have the installation path of the WF Designer executable.
        /// These keys point to folders and do not contain the EXE itself.
        /// These registry keys are in order of precedence, latest version, 64-bit for all OS versions.
        /// This will also check the 32-bit key on a 64-bit OS.
        /// </summary>
        private static string[] PossibleDesignerRegistryPaths = new string[]{
            @"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Obnevio\Workflow\Designer\10.4",
            @"HKEY_LOCAL_MACHINE\SOFTWARE\Obnevio\Workflow\Designer\10.4",
            @"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Obnevio\Workflow\Designer\10.2",
            @"HKEY_LOCAL_MACHINE\SOFTWARE\Obnevio\Workflow\Designer\10.2",
            @"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Obnevio\Workflow\Designer\10.0",
            @"HKEY_LOCAL_MACHINE\SOFTWARE\Obnevio\Workflow\Designer\10.0",
            @"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Obnevio\Workflow\Designer\9.0",
            @"HKEY_LOCAL_MACHINE\SOFTWARE\Obnevio\Workflow\Designer\9.0",
        };

        /// <summary>
        ///  All of the possible places that the ObnevioAdminInstallPath can be stored in the registry.
        /// </summary>
        private static string[] PossibleLfAdminInstallPaths = new string[]
        {
                @"Software\Obnevio\Admin",
                @"Software\Wow6432Node\Obnevio\Admin",
                @"Software\Obnevio\Client",
                @"Software\Wow6432Node\Obnevio\Client",
                @"Software\Obnevio\Client9",
                @"Software\Wow6432Node\Obnevio\Client9"
        };

        /// <summary>
        ///  All of the possible paths that the Workflow Admin install path may be.
        /// </summary>
        private static string[] PossibleWfAdminInstallPaths = new string[]
        {
                @"Software\Obnevio\Workflow\Admin",
                @"Software\Wow6432Node\Obnevio\Workflow\Admin",
                @"Software\Obnevio\Workflow\Designer",
                @"Software\Wow6432Node\Obnevio\Workflow\Designer\"
        };

        /// <summary>
        /// All of the possible paths that Web service install path may be.
        /// </summary>
        private static string[] PossibleWfWebServiceInstallPaths = new string[]
        {
                @"Software\Obnevio\Workflow\Web Service",
                @"Software\Wow6432Node\Obnevio\Workflow\Web Service",
        };

        /// <summary>
        /// The simple name of the default Designer executable
        /// </summary>
        private static readonly string DesignerExecutableName = "Obnevio.Workflow.Designer.exe";

        /// <summary>
        /// The sub path of current version to Obnevio Workflow Admin install path
        /// </summary>
        private const string DefaultWfAdminInstallPath = @"\Obnevio\Obnevio Workflow 9\Utilities\Obnevio.Workflow.Console.exe";

        /// <summary>
        /// The sub path of current version to Obnevio Admin install path
        /// </summary>
        private const string DefaultLfAdminInstallPath = @"\Obnevio\Client 9\Admin\Obnevio 9.0 Administration Console.msc";

        /// <summary>
        /// The name of the registry value that contains the install path
        /// </summary>
        private const string DesignerInstallPathValueName = "InstallPath";

        private static string cachedLfAdminInstallPath = null;

        /// <summary>
        /// Null until GetWfAdminInstallPath first runs; GetAdminInstallPath never returns null, so
        /// after one call the field is always set.
        /// </summary>
        private static string cachedWfAdminInstallPath = null; //the workflow admin install path

        private static string cachedDesignerInstallPath = null;

        /// <summary>
        /// Null until the first WebServiceInstalled read; afterwards it holds that answer, true or
        /// false, for the life of the process.
        /// </summary>
        private static bool? webServiceInstalled = null;

        /// <summary>
        /// The location on the local machine where the Workflow designer is installed
        /// </summary>
        public static string DesignerInstallPath
        {
            get
            {
                // The flag, not cachedDesignerInstallPath, guards the lookup, because null is a
                // valid result meaning the designer was not found.
                if (!designerInstallPathKnown)
                {
                    cachedDesignerInstallPath = GetWorkflowDesignerInstallPath();
                    designerInstallPathKnown = true;
                }

                return cachedDesignerInstallPath;
            }
        }

        /// <summary>
        /// Whether the web service is installed on the current machine.
        /// </summary>
        public static bool WebServiceInstalled
        {
            get
            {
                if (webServiceInstalled.HasValue)
                {
                    return webServiceInstalled.Value;
                }

                // True as soon as any listed registry location names a directory that exists; no
                // file inside it is checked.
                webServiceInstalled = IsWorkflowWebServiceInstalled(PossibleWfWebServiceInstallPaths);
                return webServiceInstalled.Value;
            }
        }

        /// <summary>
        /// Whether or not the Designer is installed on the local machine
        /// </summary>
        public static bool DesignerInstalled
        {
            get
            {
                // Reading DesignerInstallPath triggers the cached registry search on first use.
                if (DesignerInstallPath is null)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Finds the install path of the Workflow Designer on the local machine if installed
        /// </summary>
        /// <returns>The location of the Designer if it is installed, null otherwise</returns>
        public static string GetWorkflowDesignerInstallPath()
        {
            // Returns the cached path when an earlier search succeeded. A previous miss is not
            // remembered here, so calling this method directly after a miss searches the registry
            // again.
            if (cachedDesignerInstallPath != null)
            {
                return cachedDesignerInstallPath;
            }

            foreach (string registryPath in PossibleDesignerRegistryPaths)
            {
                // Registry.GetValue takes a full key name including the hive and returns null when
                // the key is missing; the as cast turns a non-string value into null, so such
                // entries are skipped.
                string installDirectory = Registry.GetValue(registryPath, DesignerInstallPathValueName, null) as string;
                // Keys are tried in array order and the first hit wins. The executable name is
                // appended with no separator, so the stored InstallPath must end in a backslash;
                // for example, D:\Tools\ gives D:\Tools\ followed by DesignerExecutableName.
                if (!string.IsNullOrEmpty(installDirectory) && File.Exists($@"{installDirectory}" + DesignerExecutableName))
                {
                    //then the Designer could actually be there
                    cachedDesignerInstallPath = $@"{installDirectory}" + DesignerExecutableName;
                    return cachedDesignerInstallPath;
                }
            }
            return null;
        }
        /// <summary>
        /// Get the Workflow Admin install path
        /// </summary>
        /// <returns></returns>
        public static string GetWfAdminInstallPath()
        {
            if (cachedWfAdminInstallPath != null)
            {
                return cachedWfAdminInstallPath;
            }
            // The candidate keys hold versioned subkeys resolved by GetCurrentVersionFromPath; the
            // console executable is looked for in the install folder and then in its Utilities
            // subfolder.
            cachedWfAdminInstallPath = GetAdminInstallPath(PossibleWfAdminInstallPaths, "Utilities", "Obnevio.Workflow.Console.exe", DefaultWfAdminInstallPath);
            return cachedWfAdminInstallPath;
        }

        /// <summary>
        /// Get the Obnevio Admin console install path
        /// </summary>
        /// <returns></returns>
        public static string GetLfAdminInstallPath()
        {
            if (cachedLfAdminInstallPath != null)
            {
                return cachedLfAdminInstallPath;
            }
            // Same search as the workflow console, but for the administration snap-in file, with
            // Admin as the subfolder.
            cachedLfAdminInstallPath = GetAdminInstallPath(PossibleLfAdminInstallPaths, "Admin", "Obnevio 9.0 Administration Console.msc", DefaultLfAdminInstallPath);
            return cachedLfAdminInstallPath;
        }

        /// <summary>
        /// Get the paths for the Admin consoles
        /// </summary>
        /// <param name="possiblePaths"></param>
        /// <param name="subFolder"></param>
        /// <param name="targetFile"></param>
        /// <param name="defaultPath"></param>
        /// <returns></returns>
        private static string GetAdminInstallPath(string[] possiblePaths, string subFolder, string targetFile, string defaultPath)
        {
            foreach (var path in possiblePaths)
            {
                // A missing key, or a key without CurrentVersion or InstallPath, gives null or
                // empty, and the next candidate key is tried.
                string targetDir = GetCurrentVersionFromPath(path);
                if (!string.IsNullOrEmpty(targetDir))
                {
                    //first check the whole dir
                    DirectoryInfo dir = new DirectoryInfo(targetDir);
                    if (dir.Exists)
                    {
                        // Example: with InstallPath D:\App and subFolder Utilities,
                        // D:\App\targetFile is tried first, then D:\App\Utilities\targetFile.
                        FileInfo file = new FileInfo(Path.Combine(dir.FullName, targetFile));
                        if (file.Exists)
                        {
                            return file.FullName;
                        }

                        //then check the sub folder
                        targetDir = Path.Combine(dir.FullName, subFolder);
                        file = new FileInfo(Path.Combine(targetDir, targetFile));
                        if (file.Exists)
                        {
                            return file.FullName;
                        }
                    }
                }
            }

            //uh oh! could not find it in any of the known registry areas.
            //just try to launch the known default location.
            return Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + defaultPath;
        }

        /// <summary>
        /// Determines whether the Web service is installed
        /// </summary>
        /// <param name="possiblePaths"></param>
        /// <returns></returns>
        private static bool IsWorkflowWebServiceInstalled(string[] possiblePaths)
        {
            foreach (var path in possiblePaths)
            {
                // Uses the same CurrentVersion lookup as the admin search; only whether the
                // directory exists matters here.
                string targetDir = GetCurrentVersionFromPath(path);
                if (!string.IsNullOrEmpty(targetDir))
                {
                    //first check the whole dir
                    DirectoryInfo dir = new DirectoryInfo(targetDir);
                    if (dir.Exists)
                    {
                        return true;
                    }
                }
            }

            //could not find it in any of the known registry areas.
            return false;
        }

        /// <summary>
        /// Get the target path from the registry as instructed by current version
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private static string GetCurrentVersionFromPath(string path)
        {
            string dir = null;
            // Opened read-only under HKEY_LOCAL_MACHINE in the process's own registry view, so a
            // 32-bit process is redirected to the Wow6432Node branch; the candidate lists name
            // both branches explicitly.
            RegistryKey key = Registry.LocalMachine.OpenSubKey(path, false);
            if (key != null)
            {
                // Two-step lookup: CurrentVersion names a subkey, for example "9.0", and that
                // subkey's InstallPath value is the directory returned.
                string version = (string)key.GetValue("CurrentVersion");
                if (!string.IsNullOrEmpty(version))
                {
                    RegistryKey versionKey = key.OpenSubKey(version);
                    if (versionKey != null)
                    {
                        dir = (string)versionKey.GetValue(DesignerInstallPathValueName);
                        versionKey.Close();
                    }
                }
                key.Close();
            }
            return dir;
        }

        /// <summary>
        /// Launches a browser window to the specified url with the integrated shell execute for Windows.
        /// </summary>
        /// <param name="url">The URL to be launched. Can be external or internal (see undocumented URIs)</param>
        public static void LaunchURL(string url)
        {
            // On .NET Framework, Process.Start with a single string goes through the shell, so an
            // http URL opens in the default browser and other registered schemes open in their
            // handlers.
            Process.Start(url);
        }

        /// <summary>
        /// Executes the designer with the specified server and workflow
        /// </summary>
        /// <param name="serverName">The server designer should connect to automatically. Can be null.</param>
        /// <param name="workflowId">The initially selected workflow in the designer. Can be 0.</param>
        public static void ExecuteDesigner(string serverName, int workflowId)
        {
            // Example: server "srv1" and workflow 12 give the arguments -server:srv1
            // -workflowid:12, and a null server gives -server: with nothing after it. The call
            // relies on DesignerInstallPath having found the executable.
            Process.Start(Path.GetFullPath(DesignerInstallPath), serverFlagId + serverName + ' ' + workflowIdFlagId + workflowId);
        }

        /// <summary>
        /// Null means detection has not run yet; an empty string means detection ran and failed,
        /// which stops it from running again.
        /// </summary>
        private static string workflowInstallDirectory;

        public static string WorkflowInstallationDirectory
        {
            get
            {
                if (workflowInstallDirectory == null)
                {
                    DetectWorkflowInstallationDirectory();
                }

                return workflowInstallDirectory;
            }
        }

        public static string WorkflowConfigurationFile
        {
            get
            {
                try
                {
                    string installDir = WorkflowInstallationDirectory;
                    // An empty install directory makes this return an empty string, as does any
                    // exception while building the path.
                    if (!string.IsNullOrEmpty(installDir))
                    {
                        if (installDir.EndsWith("\\"))
                        {
                            // Example: D:\Wf\ plus WorkflowConfigFileName is joined directly,
                            // while without the trailing backslash Path.Combine inserts one.
                            return installDir + WorkflowConfigFileName;
                        }
                        else
                        {
                            return Path.Combine(installDir, WorkflowConfigFileName);
                        }
                    }
                }
                catch { }
                return string.Empty;
            }
        }

        private static void DetectWorkflowInstallationDirectory()
        {
            // Registry first, then default folders; the short-circuit stops after the first method
            // that finds a folder.
            if (!DetectWorkflowInstallDirectoryByRegistry() && !DetectWorkflowInstallDirectoryByDefaultInstallDirectory())
            {
                // The default-folder probe leaves the current directory in the field when it
                // fails, so the field is reset to empty here.
                workflowInstallDirectory = string.Empty;
            }
        }

        private static bool DetectWorkflowInstallDirectoryByDefaultInstallDirectory()
        {
            // GetFolderPath for ProgramFiles follows the process bitness, so on a 64-bit OS a
            // 32-bit process gets the x86 folder; the branch below then tries the other Program
            // Files folder.
            workflowInstallDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), @"Obnevio\Obnevio Workflow");
            if (CheckWorkflowInstallDirectory())
            {
                // Found due to executing the build from within the default installation. Unlikely to occur on end user's machine.
                return true;
            }

            // On a 32-bit OS the field still holds the first path, so the next check simply
            // repeats the first one.
            if (Environment.Is64BitOperatingSystem)
            {
                if (Environment.Is64BitProcess)
                {
                    workflowInstallDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), @"Obnevio\Obnevio Workflow");
                }
                else
                {
                    // A 32-bit process cannot get the 64-bit Program Files folder through
                    // GetFolderPath, so it is read from the registry's 64-bit view instead.
                    workflowInstallDirectory = Path.Combine(GetProgramFilesX64(), @"Obnevio\Obnevio Workflow");
                }
            }

            if (CheckWorkflowInstallDirectory())
            {
                // Found due to executing the build from within the default installation. Unlikely to occur on end user's machine.
                return true;
            }

            // Last resort: the process's current directory, which may differ from the executable's
            // folder.
            workflowInstallDirectory = Environment.CurrentDirectory;
            if (CheckWorkflowInstallDirectory())
            {
                // Found due to executing the build from the installation directory. System administrators sometimes use this method
                // for automated installations (copying the install directory to their clients' machines).
                return true;
            }

            return false;
        }

        private static string GetProgramFilesX64()
        {
            if (Environment.Is64BitOperatingSystem)
            {
                // OpenBaseKey with Registry64 reaches the 64-bit hive even from a 32-bit process.
                var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                if (baseKey != null)
                {
                    string envDir = string.Empty;
                    RegistryKey key = baseKey.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion");
                    if (key != null)
                    {
                        envDir = key.GetValue("ProgramFilesDir", null) as string;
                        key.Close();
                    }
                    baseKey.Close();
                    // Null when the ProgramFilesDir value is missing, because of the as cast; the
                    // method returns an empty string when the OS is 32-bit.
                    return envDir;
                }
            }

            return string.Empty;
        }

        private static bool DetectWorkflowInstallDirectoryByRegistry()
        {
            // The 32-bit view is searched before the 64-bit one; on a 32-bit OS only the 32-bit
            // view is read.
            var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
            if (baseKey != null)
            {
                if (DetectWorkflowInstallDirectoryByRegistry(baseKey))
                {
                    baseKey.Close();
                    return true;
                }
                baseKey.Close();
            }

            if (Environment.Is64BitOperatingSystem)
            {
                // 64-bit OS
                baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                if (baseKey != null)
                {
                    if (DetectWorkflowInstallDirectoryByRegistry(baseKey))
                    {
                        baseKey.Close();
                        return true;
                    }
                    baseKey.Close();
                }
            }

            return false;
        }

        private static bool DetectWorkflowInstallDirectoryByRegistry(RegistryKey baseKey)
        {
            // Reads CurrentVersion and then that subkey's InstallPath, the same layout as
            // GetCurrentVersionFromPath but against the supplied registry view.
            RegistryKey key = baseKey.OpenSubKey(@"Software\Obnevio\Obnevio Workflow Service", false);
            if (key != null)
            {
                string version = key.GetValue("CurrentVersion", null) as string;
                if (!string.IsNullOrEmpty(version))
                {
                    RegistryKey versionKey = key.OpenSubKey(version);
                    if (versionKey != null)
                    {
                        // The field is assigned only when the version subkey exists; otherwise the
                        // check below tests whatever the field already held.
                        workflowInstallDirectory = versionKey.GetValue(DesignerInstallPathValueName, null) as string;
                        versionKey.Close();
                    }
                }
                key.Close();
            }

            return CheckWorkflowInstallDirectory();
        }

        private static bool CheckWorkflowInstallDirectory()
        {
            if (!string.IsNullOrEmpty(workflowInstallDirectory))
            {
                // A folder counts only if it exists and contains WorkflowConfigFileName, so an
                // empty leftover folder is rejected.
                if (Directory.Exists(workflowInstallDirectory)
                            && File.Exists(Path.Combine(workflowInstallDirectory, WorkflowConfigFileName)))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
