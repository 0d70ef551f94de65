using System.Collections.Generic;
using System.IO;
using System.Text;
using System.IO.Compression;

namespace Obnevio.Workflow.Zip
{
    /// <summary>
    /// Zip file builder
    /// </summary>
    public class ZipFileBuilder : System.IDisposable
    {
        /// <summary>
        /// Constructor that creates a Zip file builder
        /// </summary>
        /// <param name="filepath">full file path to the zipfile to build</param>
        public ZipFileBuilder(string filepath)
        {
            zipFileInfo = new FileInfo(filepath);
        }

        /// <summary>
        /// The zip file to build.
        /// </summary>
        private readonly FileInfo zipFileInfo;

        // flag to indicate if we added any files
        private bool filesAdded;

        // flag to indicate if this builder created the zipfile
        private bool fileCreated;

        /// <summary>
        /// Gets the exception thrown during the zip, if any.
        /// </summary>
        public System.Exception Error
        {
            get { return this.error; }
        }
        System.Exception error;

        /// <summary>
        /// Creates the zipfile on disk.
        /// </summary>
        public void Open()
        {
            this.Open(false);
        }

        /// <summary>
        /// Creates the zipfile on disk.
        /// </summary>
        public void Open(bool append)
        {
            // Open always truncates or creates an empty archive, even when append is true. Append
            // only keeps the file from being deleted while it is empty.
            FileInfo fi = this.zipFileInfo;
            if (!fi.Directory.Exists)
            {
                Directory.CreateDirectory(fi.Directory.FullName);
            }

            using (var fs = new FileStream(fi.FullName, FileMode.Create))
            {
                using (ZipArchive z = new ZipArchive(fs, ZipArchiveMode.Create))
                {
                    // just want to create
                }
            }
            this.fileCreated = true;

            // Calling Open(true) turns off delete-if-empty, so an empty archive stays on disk.
            if (append)
            {
                deleteIfEmpty = false;
            }
        }

        /// <summary>
        /// Complete the creation of the file.
        /// </summary>
        public void Close()
        {
            this.Dispose();
        }

        /// <summary>
        /// Complete the creation of the file.
        /// </summary>
        public void Dispose()
        {
            // if the flag to delete if empty is true and
            // we never added files and have a file object
            // that is not null, delete the file.
            if (this.deleteIfEmpty
                && this.fileCreated
                && !this.filesAdded
                && this.zipFileInfo != null)
            {
                try
                {
                    this.zipFileInfo.Delete();
                }
                catch
                {
                    // ignore any errors
                }
            }
        }

        /// <summary>
        /// Gets or sets a flag that determines if the file will 
        /// be deleted if we create it and it ends up empty.
        /// </summary>
        public bool DeleteIfEmpty
        {
            get { return this.deleteIfEmpty; }
            set { this.deleteIfEmpty = value; }
        }
        private bool deleteIfEmpty = true;

        /// <summary>
        /// Adds a file to the zipfile
        /// </summary>
        /// <param name="file"></param>
        public void AddFile(FileInfo file)
        {
            this.AddFile(file, string.Empty, file.Name);
        }
        #region private memebers
        private readonly HashSet<string> nameGuard = new HashSet<string>();
        #endregion

        /// <summary>
        /// Adds a file to the zipfile
        /// </summary>
        /// <param name="file"></param>
        /// <param name="relativePath"></param>
        public bool AddFile(FileInfo file, string relativePath, string fileName)
        {
            var result = false;
            try
            {
                // Every error, including a null or missing file, is stored in Error and returned
                // as false, so callers must check the result.
                if (file == null)
                {
                    throw WER.NewArgumentNullException("file");
                }
                else if (!file.Exists)
                {
                    throw WER.NewFileNotFoundException(file.FullName);
                }

                if (relativePath == null)
                {
                    relativePath = string.Empty;
                }

                if (string.IsNullOrEmpty(fileName))
                {
                    fileName = file.Name;
                }

                // sanitize the path, if needed
                if (relativePath != string.Empty)
                {
                    relativePath = this.ReplaceInvalidInPath(relativePath);
                }

                // break the filename into its two parts.
                var extIndex = fileName.LastIndexOf('.');
                var justTheName = (extIndex == -1) ? fileName : fileName.Substring(0, extIndex);
                var justTheExt = (extIndex == -1) ? string.Empty : fileName.Substring(extIndex);
               
                // sanitize the filename and add back on the ext and
                // create the zip entry name

                justTheName = this.ReplaceInvalidInFileName(justTheName, this.nameGuard.Count + 1);                

                fileName = justTheName + justTheExt;
                var zipEntryName = Path.Combine(relativePath, fileName);
                // If the entry name is over 245 characters, it is shortened and moved under
                // "Overflow". An entry still too long after that is rejected.
                if (zipEntryName.Length > MaxPathLength)
                {                    
                    zipEntryName = MinimizeName(relativePath, ref justTheName, ref justTheExt);
                    if (zipEntryName.Length > MaxPathLength)
                    {
                        throw WER.NewPathTooLongException(zipEntryName);
                    }
                }

                // if the file doesn't exist, create it.
                if (!File.Exists(this.zipFileInfo.FullName))
                {
                    this.Open();
                }

                // don't add ourselves
                if (string.Equals(file.FullName, this.zipFileInfo.FullName, System.StringComparison.OrdinalIgnoreCase))
                {
                    return result;
                }

                // see if the file exists using the relative path and file name
                // if it exists change the file name so it unique.
                int count = 0;                
                // Duplicate entry names get a numeric suffix. For example "a.txt" then becomes "a
                // (1).txt", then "a (2).txt".
                while (!this.nameGuard.Add(zipEntryName))
                {
                    count++;
                    zipEntryName = Path.Combine(relativePath,
                        string.Format("{0} ({1}){2}", justTheName, count, justTheExt));
                }

                // The flag is set before the write, so a failed write still keeps the archive from
                // being deleted.
                this.filesAdded = true;
                // The archive is reopened in update mode for each file.
                using (FileStream fsZipFile = new FileStream(this.zipFileInfo.FullName, FileMode.OpenOrCreate))
                {
                    using (ZipArchive zfile = new ZipArchive(fsZipFile, ZipArchiveMode.Update))
                    {
                        zfile.CreateEntryFromFile(file.FullName, zipEntryName);
                    }
                }
            }
            catch (System.Exception e)
            {
                this.error = e;
                return false;
            }
            
            return true;
        }


        /// <summary>
        /// Adds all the items under the directory to the zip done
        /// (including subfolders).
        /// </summary>
        /// <param name="directory"></param>
        public void AddAllItemsUnderDirectory(DirectoryInfo directory)
        {
            this.AddAllItemsUnderDirectory(directory, string.Empty, true);
        }

        /// <summary>
        /// Adds all the items under the directory to the zip done
        /// (including subfolders).
        /// </summary>
        /// <param name="directory"></param>
        public bool AddAllItemsUnderDirectory(DirectoryInfo directory, string relativePath, bool includeSubFolders)
        {
            try
            {
                if (directory == null)
                {
                    throw WER.NewArgumentNullException("directory");
                }
                else if (!directory.Exists)
                {
                    throw WER.NewDirectoryNotFoundException(directory.FullName);
                }

                if (relativePath == null)
                {
                    relativePath = string.Empty;
                }

                if (relativePath != string.Empty)
                {
                    relativePath = this.ReplaceInvalidInPath(relativePath);
                }

                #region Check to see if path is too path long.
                // This checks the archive path joined with the folder path, not the entry name.
                string pathCheck = Path.Combine(this.zipFileInfo.FullName, relativePath);
                if (pathCheck.Length > MaxPathLength)
                {
                    throw WER.NewPathTooLongException(pathCheck);
                }
                #endregion

                #region add files
                // first add all the files
                foreach (FileInfo file in directory.GetFiles())
                {
                    // Failures of single files are recorded in Error but do not stop the other
                    // files. The result still returns true.
                    this.AddFile(file, relativePath, file.Name);
                }
                #endregion

                #region add folders
                if (includeSubFolders)
                {
                    foreach (DirectoryInfo dir in directory.GetDirectories())
                    {
                        // take the paths and append them together
                        // c:\foo\bar\thing + "reports" = c:\foo\bar\thing\reports
                        string newRelativePath = Path.Combine(relativePath, dir.Name);
                        this.AddAllItemsUnderDirectory(dir, newRelativePath, true);
                    }
                }
                #endregion
            }
            catch (System.Exception e)
            {
                this.error = e;
                return false;
            }
            return true;
        }
       private static readonly int MaxPathLength = 245;
       private static string MinimizeName(string relativePath, ref string justTheName, ref string justTheExt)
       {
            // entries whose names are too long are placed in an overflow folder.
            relativePath = "Overflow";    

            var zipEntryFullName = Path.Combine(relativePath, justTheName + justTheExt);
            // Each step returns as soon as the name is under 245 characters. Step 2 always returns
            // when the extension is short.
            if (zipEntryFullName.Length < MaxPathLength)
            {
                return zipEntryFullName;
            }

            // 1.  Truncate the file name (from right).
            var numCharsToElide = zipEntryFullName.Length - MaxPathLength + 1;
            if (justTheName.Length > numCharsToElide)
            {
                var newLen = System.Math.Max(numCharsToElide, justTheName.Length - numCharsToElide);
                justTheName = justTheName.Substring(0, newLen);
            }

            zipEntryFullName = Path.Combine(relativePath, justTheName + justTheExt);
            if (zipEntryFullName.Length < MaxPathLength)
            {
                return zipEntryFullName;
            }

            // 2.  Replace the file name, keeping the extension.
            {
                justTheName = "Overflow";
                zipEntryFullName = Path.Combine(relativePath, justTheName + justTheExt);
                if (zipEntryFullName.Length < MaxPathLength)
                {
                    return zipEntryFullName;
                }
            }
                    
            // 3.  Drop the extension as well.
            justTheExt = string.Empty;
            return Path.Combine(relativePath, justTheName + justTheExt);
        }

        /// <summary>
        /// Calls the replace invalid method with the invalid parameter set to true.
        /// </summary>
        /// <param name="path">Path to sanitize</param>
        /// <returns></returns>
        private string ReplaceInvalidInPath(string path)
        {
            return this.ReplaceInvalid(path, 0, true);
        }

        /// <summary>
        /// Replaces invalid in the path
        /// </summary>
        /// <param name="fileName">filename to sanitize</param>
        /// <param name="count">Number to replace file name with</param>
        /// <returns></returns>
        private string ReplaceInvalidInFileName(string fileName, int count)
        {
            return this.ReplaceInvalid(fileName, count, false);
        }

        /// <summary>
        /// Replaces invalid characters in the path or filename
        /// </summary>
        /// <param name="name">filename or path to sanitize</param>
        /// <param name="count">Number to replace file name with</param>
        /// <param name="isPath">indicator to determine if the request is for a path or if it is for a filename</param>
        private string ReplaceInvalid(string name, int count, bool isPath)
        {
            StringBuilder sb = null;
            bool lastWasUnderscore = false;
            // For an empty name sb stays null, so the fallback name is returned.
            if (name != string.Empty)
            {
                sb = new StringBuilder();
            }

            try
            {
                HashSet<char> invalidChars = null;
                // set up an enumerator of the invalid characters
                if (isPath)
                {
                    invalidChars = new HashSet<char>(Path.GetInvalidPathChars());
                }
                else // it is just a filename
                {
                    invalidChars = new HashSet<char>(Path.GetInvalidFileNameChars());
                }

                foreach (char c in name)
                {
                    // see if the character is invalid
                    if (invalidChars.Contains(c))
                    {
                        // A run of invalid characters becomes a single underscore. For example
                        // "a<>b" becomes "a_b".
                        if (!lastWasUnderscore)
                        {
                            sb.Append('_');
                            lastWasUnderscore = true;
                        }
                    }
                    // it is not, add it.
                    else
                    {
                        lastWasUnderscore = false;
                        sb.Append(c);
                    }
                }
            }
            catch
            {
                // if there is an error, fall back to the default name
                sb = null;
            }

            // if there was an error or is just underscores
            // append the count.
            if (sb == null
                || (lastWasUnderscore && sb.Length <= 1))
            {
                return string.Format("{0}{1}", CommonWorkflowStrings.Attachment , count);
            }
            else
            {
                return sb.ToString();
            }
        }
    }
}
