using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace Obnevio.Collections
{
    /// <summary>
    /// Maps MIME types to file extensions through the registry's MIME database
    /// (HKEY_CLASSES_ROOT\MIME\Database\Content Type\&lt;type&gt;, value "Extension"). Lookups are cached.
    /// </summary>
    public class MimeMap
    {
        private readonly Dictionary<string, string> extensions = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The extension registered for the MIME type (parameters such as "; charset=" ignored), with
        /// or without its leading dot; the default when none is registered.
        /// </summary>
        public string GetExtension(string mimeType, bool includeDot, string defaultExtension)
        {
            if (string.IsNullOrEmpty(mimeType))
                return defaultExtension;
            string type = mimeType.Split(';')[0].Trim();
            string extension;
            lock (this.extensions)
            {
                if (!this.extensions.TryGetValue(type, out extension))
                {
                    extension = ReadExtension(type);
                    this.extensions[type] = extension;
                }
            }
            if (string.IsNullOrEmpty(extension))
                return defaultExtension;
            extension = extension.TrimStart('.');
            return includeDot ? "." + extension : extension;
        }

        private static string ReadExtension(string mimeType)
        {
            try
            {
                using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(@"MIME\Database\Content Type\" + mimeType))
                {
                    return key == null ? null : key.GetValue("Extension") as string;
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.DiagnosticException(e);
                return null;
            }
        }
    }
}
