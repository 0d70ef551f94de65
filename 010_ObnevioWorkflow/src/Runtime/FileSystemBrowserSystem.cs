using System;
using System.ComponentModel;
using System.IO;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Runtime
{
    /// <summary>
    /// Decides which files of the server's machine clients may reach through the server, by the
    /// FileBrowser* server options (lists separated by ';'): nothing while the browser is off;
    /// hidden and system files only when allowed; nothing under a forbidden directory, of a
    /// forbidden name or extension; and, where allowed lists are given, only what one of them names.
    /// </summary>
    [DisplayName("File system browser")]
    public sealed class FileSystemBrowserSystem : Subsystem
    {
        public bool IsFileAuthorized(FileInfo file)
        {
            OptionsSystem options = ServerApplication.GetOptions();
            if (options == null || !(bool)options.GetServerOption(WorkflowServerOptionType.FileBrowserEnabled))
                return false;
            if (file.Exists)
            {
                if ((file.Attributes & FileAttributes.Hidden) != 0 && !(bool)options.GetServerOption(WorkflowServerOptionType.FileBrowserAllowHidden))
                    return false;
                if ((file.Attributes & FileAttributes.System) != 0 && !(bool)options.GetServerOption(WorkflowServerOptionType.FileBrowserAllowSystem))
                    return false;
            }
            if (Matches(options, WorkflowServerOptionType.FileBrowserForbiddenDirectories, WorkflowServerOptionType.FileBrowserForbiddenFiles, WorkflowServerOptionType.FileBrowserForbiddenExtension, file) == true)
                return false;
            return Matches(options, WorkflowServerOptionType.FileBrowserAllowedDirectories, WorkflowServerOptionType.FileBrowserAllowedFiles, WorkflowServerOptionType.FileBrowserAllowedExtensions, file) != false;
        }

        /// <summary>Whether the file is under one of the directories or named by one of the files or extensions; null when all three lists are empty.</summary>
        private static bool? Matches(OptionsSystem options, WorkflowServerOptionType directories, WorkflowServerOptionType files, WorkflowServerOptionType extensions, FileInfo file)
        {
            bool any = false;
            foreach (string directory in List(options, directories, ref any))
            {
                string root = Path.GetFullPath(directory).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                if (file.FullName.StartsWith(root, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            foreach (string name in List(options, files, ref any))
            {
                if (string.Equals(name, file.Name, StringComparison.OrdinalIgnoreCase) || string.Equals(Path.GetFullPath(name), file.FullName, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            foreach (string extension in List(options, extensions, ref any))
            {
                if (string.Equals("." + extension.TrimStart('.'), file.Extension, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return any ? false : (bool?)null;
        }

        private static string[] List(OptionsSystem options, WorkflowServerOptionType option, ref bool any)
        {
            string[] items = ((string)options.GetServerOption(option) ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            any |= items.Length > 0;
            return items;
        }
    }
}
