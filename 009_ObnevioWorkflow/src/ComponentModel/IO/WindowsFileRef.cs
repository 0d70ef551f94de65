/*
 * Holds a Windows path and, when created with deleteOnDispose true, deletes that file on Dispose.
 * Any exception from the delete is swallowed.
 */
using System;
using System.IO;

namespace Obnevio.Workflow.ComponentModel.IO
{
    public class WindowsFileRef : IDisposable
    {
        private bool deleteOnDispose;

        public WindowsFileRef(bool deleteOnDispose, string windowsPath)
        {
            this.deleteOnDispose = deleteOnDispose;
            this.WindowsPath = windowsPath;
        }

        /// <summary>
        /// Gets the windows path to the file.
        /// </summary>
        public string WindowsPath { get; private set; }


        public void Dispose()
        {
            OnDispose();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose calls this before suppressing finalization, and a derived type can override it
        /// to change what disposal does.
        /// </summary>
        protected virtual void OnDispose()
        {
            try
            {
                if (this.deleteOnDispose)
                {
                    File.Delete(WindowsPath);
                }
            }
            catch
            {
            }
        }
    }
}
