using System;

namespace Obnevio.Workflow.Runtime.Forms
{
    /// <summary>
    /// Maps file extensions to MIME types, using the Windows registry first and a few built-in
    /// fallbacks.
    /// </summary>
    public static class MIMEUtility
    {
        /// <summary>
        /// Gets the MIME type of a file based upon its extension by calling <see cref="GetMimeType(string, out bool)"/>.
        /// </summary>
        /// <param name="extension">Extension of a file to get MIME type for.</param>
        /// <returns>MIME type of file with given extension or application/octetstream by default.</returns>
        public static string GetMimeType(string extension)
        {
            bool foundExtension;
            return GetMimeType(extension, out foundExtension);
        }

        /// <summary>
        /// Gets the MIME type of a file based upon its extension.
        /// </summary>
        /// <param name="extension">Extension of a file to get MIME type for.</param>
        /// <param name="wasFound">true if a matching MIME type was found, for the extension.</param>
        /// <returns>MIME type of file with given extension or application/octetstream by default.</returns>
        public static string GetMimeType(string extension, out bool wasFound)
        {
            wasFound = false;
            // default mime type is stream
            string mimeType = "application/octet-stream";
            if (!String.IsNullOrEmpty(extension))
            {
                // Registry keys under ClassesRoot are named with a leading dot, so one is added
                // when missing.
                if (!extension.StartsWith("."))
                {
                    extension = "." + extension;
                }

                try
                {
                    bool hasMimeTypeBeenFound = false;
                    //Get the registry setting that corresponds to the given extension.
                    Microsoft.Win32.RegistryKey extensionRegistryKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(extension.ToLowerInvariant());
                    if (extensionRegistryKey != null)
                    {
                        object value = extensionRegistryKey.GetValue("Content Type", string.Empty);
                        if (value is string && !string.IsNullOrEmpty((string)value))
                        {
                            mimeType = (string)value;
                            hasMimeTypeBeenFound = !String.IsNullOrWhiteSpace(mimeType);
                        }
                        extensionRegistryKey.Close();
                    }

                    // A registry miss with one of the listed extensions maps to a fixed type.
                    // wasFound is then set true; an unknown extension leaves it false and the default
                    // octet-stream is returned.
                    if (!hasMimeTypeBeenFound)
                    {
                        hasMimeTypeBeenFound = true;
                        if (String.Equals(extension, ".lfe", StringComparison.OrdinalIgnoreCase))
                        {
                            mimeType = "application/xml";
                        }
                        else if (String.Equals(extension, ".wfi", StringComparison.OrdinalIgnoreCase))
                            mimeType = "application/xml";
                        else if (String.Equals(extension, ".wfx", StringComparison.OrdinalIgnoreCase))
                            mimeType = "application/xml";
                        else if (String.Equals(extension, ".pdf", StringComparison.OrdinalIgnoreCase))
                            mimeType = "application/pdf";
                        else
                            hasMimeTypeBeenFound = false;
                    }
                    // Any registry exception skips this assignment, so wasFound stays false and
                    // the default type is returned.
                    wasFound = hasMimeTypeBeenFound;
                }
                catch 
                {
                }
            }
            return mimeType;
        }
    }
}
