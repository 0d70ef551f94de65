using System;
using Obnevio.Workflow;

namespace Obnevio.Workflow.Runtime.DocumentEditing
{
    /// <summary>
    /// A placeholder class to initialize various vendors
    /// </summary>
    internal static class LicenseUtil
    {
        /// <summary>
        /// Sets the asposeWordsLicensed.
        /// </summary>
        private static bool asposeWordsLicensed;

        /// <summary>
        /// Sets the asposeBarcodeLicensed.
        /// </summary>
        private static bool asposeBarcodeLicensed;

        /// <summary>
        /// Initializes the aspose components.
        /// </summary>
        public static void InitializeAspose()
        {
            // The flag is set even when SetLicense throws, so a failed licence load is logged once
            // and never retried for the life of the process.
            if (!asposeWordsLicensed)
            {
                try
                {
                    new Aspose.Words.License().SetLicense("Aspose.Words.lic");
                }
                catch (Exception e)
                {
                    // If we can't set the license, just log the problem and continue
                    WfLog.HandleException(e);
                }

                asposeWordsLicensed = true;
            }

            if (!asposeBarcodeLicensed)
            {
                try
                {
                    // The barcode licence is loaded from a separate file from the Words licence;
                    // each flag is independent, so one failure does not block the other.
                    new Aspose.BarCode.License().SetLicense("Aspose.Total.lic");
                }
                catch (Exception e)
                {
                    // If we can't set the license, just log the problem and continue
                    WfLog.HandleException(e);
                }

                asposeBarcodeLicensed = true;
            }
        }
    }
}
