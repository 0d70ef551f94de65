using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Windows.Forms;

using Obnevio.Connection.Lfso;
using Obnevio.Project;
using Obnevio.UI;
using Obnevio.Workflow;
using Obnevio.Workflow.UI;
using System.Xml.XPath;

namespace Obnevio.Connection
{
    // Caches the login credentials for our connections so we can show a more convenient login dialog.
    public static class ProfileSecurityCache
    {
        /// <summary>
        /// One cached login; its expiry slides forward by the policy time on every reuse.
        /// </summary>
        private class ProfileCacheItem
        {
            public ProfileCacheItem(ConnectionProfile profile, string key, ProfileSecurityPolicy policy)
            {
                Key = key;
                Profile = profile;
                // Times are UTC so local clock changes do not shift expiry.
                ExpirationTime = DateTime.UtcNow.Add(policy.ExpirationSlideTime);
            }

            public string Key { get; set; }
            public ConnectionProfile Profile { get; set; }
            public DateTime ExpirationTime { get; set; }

            public void Reference(ProfileSecurityPolicy policy)
            {
                ExpirationTime = DateTime.UtcNow.Add(policy.ExpirationSlideTime);
            }
        }

        // Used when we don't have the user's credentials.
        static ConcurrentDictionary<string, ProfileCacheItem> profileCache = new ConcurrentDictionary<string, ProfileCacheItem>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Maps "repository|server" to the repository GUID, so later calls without a GUID still
        /// find the cached login. Both caches ignore case.
        /// </summary>
        static ConcurrentDictionary<string, string> repositoryGuidCache = new ConcurrentDictionary<string, string>(StringComparer.OrdinalIgnoreCase);


        /// <summary>
        /// Opens a connection to the given Obnevio Repository. The user is prompted to enter the username and password if needed.
        /// This maybe different from the connection the user has logged in as on the omnibox.
        /// </summary>
        /// <param name="server">Obnevio Server machine name to connect to.</param>
        /// <param name="repository">Obnevio Repository name to connect to.</param>
        /// <param name="window">The owner window for the login dialog if needed.</param>
        /// <param name="helpTopic">Help topic for the login dialog.</param>
        /// <returns>Object representing the requested connection.</returns>
        public static LFConnection OpenConnection(string server, string repository, IWin32Window window, string helpTopic)
        {
            return OpenConnection(null, new ConnectionProfile(server, repository), window, helpTopic, null);
        }
        /// <summary>
        /// Opens a connection to the given Obnevio Repository. The user is prompted to enter the username and password if needed.
        /// This maybe different from the connection the user has logged in as on the omnibox.
        /// </summary>
        /// <param name="server">Obnevio Server machine name to connect to.</param>
        /// <param name="repository">Obnevio Repository name to connect to.</param>
        /// <param name="window">The owner window for the login dialog if needed.</param>
        /// <param name="helpTopic">Help topic for the login dialog.</param>
        /// <param name="policy">Maxiumium lifetime of the connection profile before they have to re-authenticate.</param>
        /// <returns>Object representing the requested connection.</returns>
        public static LFConnection OpenConnection(string server, string repository, IWin32Window window, string helpTopic, ProfileSecurityPolicy policy)
        {
            return OpenConnection(null, new ConnectionProfile(server, repository), window, helpTopic, policy);
        }
        /// <summary>
        /// Opens a connection to the given Obnevio Repository. The user is prompted to enter the username and password if needed.
        /// This maybe different from the connection the user has logged in as on the omnibox.
        /// </summary>
        /// <param name="repositoryGuid">GUID of the repository</param>
        /// <param name="server">Obnevio Server machine name to connect to.</param>
        /// <param name="repository">Obnevio Repository name to connect to.</param>
        /// <param name="window">The owner window for the login dialog if needed.</param>
        /// <param name="helpTopic">Help topic for the login dialog.</param>
        /// <returns>Object representing the requested connection.</returns>
        public static LFConnection OpenConnection(string repositoryGuid, string server, string repository, IWin32Window window, string helpTopic)
        {
            return OpenConnection(repositoryGuid, new ConnectionProfile(server, repository), window, helpTopic, null);
        }
        /// <summary>
        /// Opens a connection to the given Obnevio Repository. The user is prompted to enter the username and password if needed.
        /// This maybe different from the connection the user has logged in as on the omnibox.
        /// </summary>
        /// <param name="repositoryGuid">GUID of the repository</param>
        /// <param name="server">Obnevio Server machine name to connect to.</param>
        /// <param name="repository">Obnevio Repository name to connect to.</param>
        /// <param name="window">The owner window for the login dialog if needed.</param>
        /// <param name="helpTopic">Help topic for the login dialog.</param>
        /// <param name="policy">Maxiumium lifetime of the connection profile before they have to re-authenticate.</param>
        /// <returns>Object representing the requested connection.</returns>
        public static LFConnection OpenConnection(string repositoryGuid, string server, string repository, IWin32Window window, string helpTopic, ProfileSecurityPolicy policy)
        {
            return OpenConnection(repositoryGuid, new ConnectionProfile(server, repository), window, helpTopic, policy);
        }
        /// <summary>
        /// Opens a connection to the given Obnevio Repository. The user is prompted to enter the username and password if needed.
        /// This maybe different from the connection the user has logged in as on the omnibox.
        /// </summary>
        /// <param name="repositoryGuid">GUID of the repository</param>
        /// <param name="suggestedProfile">Profile suggested in the login dialog.</param>
        /// <param name="window">The owner window for the login dialog if needed.</param>
        /// <param name="helpTopic">Help topic for the login dialog.</param>
        /// <returns>Object representing the requested connection.</returns>
        public static LFConnection OpenConnection(string repositoryGuid, ConnectionProfile suggestedProfile, IWin32Window window, string helpTopic)
        {
            return OpenConnection(repositoryGuid, suggestedProfile, window, helpTopic, null);
        }
        /// <summary>
        /// Opens a connection to the given Obnevio Repository. The user is prompted to enter the username and password if needed.
        /// This maybe different from the connection the user has logged in as on the omnibox.
        /// </summary>
        /// <param name="repositoryGuid">GUID of the repository</param>
        /// <param name="suggestedProfile">Profile suggested in the login dialog.</param>
        /// <param name="window">The owner window for the login dialog if needed.</param>
        /// <param name="helpTopic">Help topic for the login dialog.</param>
        /// <param name="policy">Maxiumium lifetime of the connection profile before they have to re-authenticate.</param>
        /// <returns>Object representing the requested connection.</returns>
        public static LFConnection OpenConnection(string repositoryGuid, ConnectionProfile suggestedProfile, IWin32Window window, string helpTopic, ProfileSecurityPolicy policy)
        {
            var options = new ProfileSecurityOptions();
            options.SuggestedProfile = suggestedProfile;
            options.Owner = window;
            options.LoginDialogHelpTopic = helpTopic;
            return OpenConnection(repositoryGuid, policy, options);
        }

        /// <summary>
        /// Loops until a connection opens or the user cancels the dialog; each failure drops the
        /// cached login, shows the error, keeps the user name for the next prompt and may throttle.
        /// </summary>
        public static LFConnection OpenConnection(string repositoryGuid, ProfileSecurityPolicy policy, ProfileSecurityOptions options)
        {
            if (options.SuggestedProfile == null)
            {
                throw WER.NewArgumentNullException("suggestedProfile");
            }
            if (string.IsNullOrEmpty(options.SuggestedProfile.Server))
            {
                throw WER.NewArgumentNullException("suggestedProfileServer");
            }
            if (string.IsNullOrEmpty(options.SuggestedProfile.Repository))
            {
                throw WER.NewArgumentNullException("suggestedProfileRepository");
            }

            if (policy == null)
            {
                policy = ProfileSecurityPolicy.Default;
            }

            // try to reuse the user's authentication first
            ConnectionProfile validatedProfile = null;

            ProfileCacheItem obsoleteItem;

            LFConnection connection = null;
            // Repository comes first, e.g. "Repo1|srv01"; WFUserRegistration builds its key the
            // other way round and lowercases it.
            var profileKey = string.Format("{0}|{1}", options.SuggestedProfile.Repository, options.SuggestedProfile.Server);
            if (string.IsNullOrEmpty(repositoryGuid))
            {
                repositoryGuidCache.TryGetValue(profileKey, out repositoryGuid);
            }

            // May stay empty until the first successful dialog login, when the connection's GUID
            // becomes the key.
            string cacheKey = repositoryGuid;
            int attempts = 0;

            while (connection == null)
            {
                ConnectionProfile presentedProfile = null;
                try
                {
                    if (!string.IsNullOrEmpty(cacheKey) && profileCache.TryGetValue(cacheKey, out obsoleteItem))
                    {
                        // Expired items are not removed here; they are only skipped, so the dialog
                        // is shown.
                        if (DateTime.UtcNow < obsoleteItem.ExpirationTime)
                        {
                            obsoleteItem.Reference(policy);
                            validatedProfile = obsoleteItem.Profile;
                        }
                    }

                    // validatedProfile keeps its value across loop passes and is cleared only in
                    // the catch block, so a failed cached login falls through to the dialog next
                    // time.
                    if (validatedProfile != null)
                    {
                        var info = validatedProfile.ToConnectionInfo();
                        connection = LFConnection.OpenConnection(info);
                    }
                    else
                    {
                        presentedProfile = ShowLoginDialog(options);
                        if (presentedProfile != null)
                        {
                            var info = presentedProfile.ToConnectionInfo();
                            connection = LFConnection.OpenConnection(info);
                            if (string.IsNullOrEmpty(cacheKey))
                            {
                                cacheKey = connection.Repository.GUID;
                                repositoryGuidCache[profileKey] = cacheKey;
                            }

                            profileCache[cacheKey] = new ProfileCacheItem(presentedProfile, cacheKey, policy);
                        }
                        else
                        {
                            // Cancelling the dialog returns null rather than throwing.
                            return null;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Counted for failures of both cached and typed logins.
                    attempts++;
                    validatedProfile = null;
                    if (!string.IsNullOrEmpty(cacheKey))
                    {
                        // Dropping the entry stops the failed credentials from being reused on the
                        // next pass.
                        profileCache.TryRemove(cacheKey, out obsoleteItem);
                    }

                    ShowError(options.Owner, ex.Message, CommonWorkflowStrings.Error);

                    // Only the user name and authentication mode are carried forward; the password
                    // is read back from the suggested profile.
                    if (presentedProfile != null)
                    {
                        options.SuggestedProfile.User = presentedProfile.User;
                        options.SuggestedProfile.WindowsAuthentication = presentedProfile.WindowsAuthentication;
                    }

                    BaseProject.ShowErrorMessage(ex, true);
                    // Blocks this thread for the throttle delay once the grace count is passed.
                    policy.EnforceLoginFailurePolicy(attempts);
                }
            }

            return connection;
        }

        /// <summary>
        /// Marshals to the owner's UI thread when called from a worker thread, since the dialog
        /// must run on the thread that owns the window.
        /// </summary>
        private static DialogResult ShowError(IWin32Window owner, string message, string caption)
        {
            if (owner is Control)
            {
                Control control = (Control)owner;
                if (control.InvokeRequired)
                {
                    return (DialogResult)control.Invoke(new Func<IWin32Window, string, string, DialogResult>(ShowError), owner, message, caption);
                }
            }
            return RtlMessageBox.ShowError(owner, message, caption);
        }

        /// <summary>
        /// Same UI-thread marshalling as ShowError; returns null when the user cancels.
        /// </summary>
        private static ConnectionProfile ShowLoginDialog(ProfileSecurityOptions options)
        {
            if (options.Owner != null)
            {
                if (options.Owner is Control)
                {
                    var control = (Control)options.Owner;
                    if (control.InvokeRequired)
                    {
                        var method = new Func<ProfileSecurityOptions, ConnectionProfile>(ShowLoginDialog);
                        return control.Invoke(method, options) as ConnectionProfile;
                    }
                }
            }
            using (var login = new FullLoginDialog())
            {
                if (!string.IsNullOrEmpty(options.LoginDialogTitle))
                {
                    login.Text = options.LoginDialogTitle;
                }
                login.Instructions = options.LoginDialogInstructions;
                login.HelpTopic = options.LoginDialogHelpTopic;
                login.SetServerAndRepository(options.SuggestedProfile.Server, options.SuggestedProfile.Repository);
                // The stored password is decrypted and filled in only when a user name is present.
                if (!String.IsNullOrWhiteSpace(options.SuggestedProfile.User))
                {
                    SecureString s = new SecureString(options.SuggestedProfile.PasswordCipher, true);
                    login.SetUserAndPassword(options.SuggestedProfile.User, s.Decrypt());
                }
                if (login.ShowDialogRtl(options.Owner) == DialogResult.OK)
                {
                    return login.Profile;
                }
                else
                {
                    return null;
                }
            }
        }
    }

    public class ProfileSecurityOptions
    {
        public string LoginDialogTitle { get; set; }

        public string LoginDialogInstructions { get; set; }

        public string LoginDialogHelpTopic { get; set; }

        public ConnectionProfile SuggestedProfile { get; set; }

        public IWin32Window Owner { get; set; }
    }

    public class ProfileSecurityPolicy
    {
        /// <summary>
        /// Used when callers pass no policy; it is one shared instance, so changing its settings
        /// affects all such callers.
        /// </summary>
        internal static ProfileSecurityPolicy Default { get; private set; }

        static ProfileSecurityPolicy()
        {
            Default = new ProfileSecurityPolicy();
        }

        /// <summary>
        /// Defaults: ten-minute sliding expiry, three free failures, then 250 ms delay per extra
        /// failure.
        /// </summary>
        public ProfileSecurityPolicy()
        {
            ExpirationSlideTime = TimeSpan.FromMinutes(10);
            FailureGraceCount = 3;
            FailureThrottleAmount = TimeSpan.FromMilliseconds(250);
        }

        public TimeSpan ExpirationSlideTime { get; set; }

        public byte FailureGraceCount { get; set; }

        public TimeSpan FailureThrottleAmount { get; set; }

        /// <summary>
        /// The delay grows with each failure past the grace count: with defaults, attempt 5 waits 2
        /// × 250 ms = 500 ms. DoEvents keeps the UI painting while waiting.
        /// </summary>
        internal void EnforceLoginFailurePolicy(int attempts)
        {
            if (attempts > FailureGraceCount)
            {
                Cursor.Current = Cursors.WaitCursor;
                for (int n = attempts - FailureGraceCount; n > 0; n--)
                {
                    System.Threading.Thread.Sleep(FailureThrottleAmount);
                    Application.DoEvents();
                }
            }
        }
    }
}
