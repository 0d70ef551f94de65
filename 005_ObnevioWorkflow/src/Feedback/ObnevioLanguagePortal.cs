/*
 * Decides whether to offer the translation portal and opens it. The portal is offered only when
 * the current culture is not US English and the resource string holding its URL is non-blank, and
 * opening it passes that URL to Process.Start.
 */
using System.Diagnostics;
using System.Globalization;

namespace Obnevio.Workflow.Feedback
{
    /// <summary>
    /// Allows users to access the Translation Portal when a User's machine is not running in US English.
    /// </summary>
    public class ObnevioLanguagePortal
    {
        /// <summary>
        /// Launches the language portal URL in the user's preferred web browser.
        /// </summary>
        public static void AccessLanguagePortal()
        {
            Process.Start(CommonWorkflowStrings.ObnevioLanguagePortal_URL);
        }

        /// <summary>
        /// Determines whether the user should have access to the language portal. The portal
        /// makes sense only when the user's machine is <b>not</b> running in US English. This
        /// method also checks to make sure that the specified Url exists in the resource set.
        /// </summary>
        /// <returns></returns>
        public static bool IsLanguagePortalAvailable()
        {
            // CultureInfo equality compares culture identity, so en-GB or de-DE make this true
            // while en-US makes it false, provided the URL string is non-blank.
            return !CultureInfo.CurrentCulture.Equals(new CultureInfo("en-us")) && !string.IsNullOrWhiteSpace(CommonWorkflowStrings.ObnevioLanguagePortal_URL);
        }
    }
}
