using Obnevio.Project;
using Obnevio.Workflow.Actions;
using Obnevio.Workflow.ComponentModel.DirectoryServices;
using Obnevio.Workflow.Notifications;
using Obnevio.Workflow.Objects.DirectoryServices;
using Obnevio.Workflow.UI;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Mail;
using System.Text;
using System.Windows.Forms;

namespace Obnevio.Workflow.Activities.Email.UI
{
    /// <summary>
    /// This class acts as a token text box so people can enter email addresses or qualified names or whatever they want into an email textbox.  
    /// </summary>
    public class EmailAddressBox : TokenTextboxWithMenu
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EmailAddressBox"/> class.
        /// </summary>
        public EmailAddressBox()
        {
            //override the parent's behavior of always displaying some browse options.
            this.SupportsGoToDefinition = false;
        }

        private List<TrusteeDirectory> m_providers = new List<TrusteeDirectory>();
        private bool m_canRefreshDirectories = true;
        private DateTime m_lastRefreshTime = DateTime.MinValue;

        /// <summary>
        /// Sets the providers.
        /// </summary>
        /// <param name="providers">The providers.</param>
        /// <param name="canRefreshDirectories">if set to <c>true</c> [can refresh directories].</param>
        public void SetProviders(IEnumerable<TrusteeDirectory> providers, bool canRefreshDirectories)
        {
            m_canRefreshDirectories = canRefreshDirectories;
            if (providers == null)
            {
                m_providers.Clear();
            }
            else
            {
                // The list is copied, so later changes to the caller's sequence are not seen here.
                m_providers = new List<TrusteeDirectory>(providers);
            }
            // Setting providers counts as a refresh and restarts the 5-second throttle used when
            // generating addresses.
            m_lastRefreshTime = DateTime.UtcNow;
        }

        /// <summary>
        /// Adds the email addresses.
        /// </summary>
        /// <param name="addresses">The addresses.</param>
        /// <param name="checkQualifiedNames">if set to true then it will check qualified names.</param>
        public void AddEmailAddresses(IEnumerable<string> addresses, bool checkQualifiedNames)
        {
            foreach (string email in addresses)
            {
                AddEmailAddress(email, checkQualifiedNames);
            }
        }

        /// <summary>
        /// Adds the email address, checking to make sure it is an email address and not a user name.
        /// </summary>
        /// <param name="address">The address.</param>
        /// <param name="checkQualifiedName">if set to true then it will check qualified names.</param>
        /// <returns>Always true.</returns>
        public bool AddEmailAddress(string address, bool checkQualifiedName)
        {
            //it has the @, then just assume it is teh right email address.
            if (checkQualifiedName && address != null && !address.Contains("@") && !TokenParser.HasTokens(address))
            {
                string resolved = ResolveQualifiedName(address, m_providers);
                if (!string.IsNullOrEmpty(resolved))
                {
                    address = resolved;
                }
            }
            if (string.IsNullOrEmpty(Value))
                Value = address;
            else
                Value = string.Format(CultureInfo.InvariantCulture, "{0}; {1}",
                    Value, address);
            return true;
        }

        /// <summary>
        /// Generates the email addresses.
        /// </summary>
        /// <param name="autoResolveEmails">if set to true then it will resolve</param>
        /// <returns>A list of email addresses parsed from the text box.</returns>
        public List<string> GenerateEmailAddresses(bool autoResolveEmails)
        {
            // An empty box gives an empty list without any lookup or refresh.
            if (string.IsNullOrEmpty(Value))
                return new List<string>();
            GenerateEmailOptions options = new GenerateEmailOptions(m_providers, Value, this);

            GenerateEmailResult results = GenerateEmailAddresses(options, autoResolveEmails, ref m_shownMultiUserResolveDialog);
            // A directory refresh runs when the lookup failed outright, or when some entry matched
            // no single user, but the second case is throttled to once every 5 seconds after the
            // last load and only when refreshing is allowed. Example: providers set at 10:00:00
            // and an unknown name typed at 10:00:03 gives no reload; the same at 10:00:06 reloads.
            if (results.RefreshDirectories || (results.HasNonAddress && m_lastRefreshTime + TimeSpan.FromSeconds(5) < DateTime.UtcNow && m_canRefreshDirectories))
            {
                try
                {
                    m_providers = new List<TrusteeDirectory>(ActivityActions.GetTrusteeDirectories());
                    m_lastRefreshTime = DateTime.UtcNow;
                    // New options are built so the retry reads the reloaded m_providers.
                    options = new GenerateEmailOptions(m_providers, Value, this);
                    results = GenerateEmailAddresses(options, autoResolveEmails, ref m_shownMultiUserResolveDialog);
                }
                catch (Exception e)
                {
                    // After a failed reload the error is reported and m_providers keeps its
                    // previous list.
                    ExceptionHandler.ReportSilentUIError(e);
                }
            }
            return results.Addresses;
        }

        /// <summary>
        /// Generates the email addresses.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="autoResolveEmails">if set to <c>true</c> [automatic resolve emails].</param>
        /// <returns></returns>
        public GenerateEmailResult GenerateEmailAddresses(Guid context, bool autoResolveEmails)
        {
            GenerateEmailOptions options = new GenerateEmailOptions(m_providers, Value, this, context);

            GenerateEmailResult results = GenerateEmailAddresses(options, autoResolveEmails, ref m_shownMultiUserResolveDialog);
            if (results.RefreshDirectories || (results.HasNonAddress && m_lastRefreshTime + TimeSpan.FromSeconds(5) < DateTime.UtcNow && m_canRefreshDirectories))
            {
                try
                {
                    m_providers = new List<TrusteeDirectory>(ActivityActions.GetTrusteeDirectories());
                    m_lastRefreshTime = DateTime.UtcNow;
                    options = new GenerateEmailOptions(m_providers, Value, this, context);
                    results = GenerateEmailAddresses(options, autoResolveEmails, ref m_shownMultiUserResolveDialog);
                }
                catch (Exception e)
                {
                    ExceptionHandler.ReportSilentUIError(e);
                }
            }
            return results;
        }

        /// <summary>
        /// Resolves the name of the qualified.
        /// </summary>
        /// <param name="address">The address.</param>
        /// <param name="providers">The providers.</param>
        /// <returns></returns>
        public static string ResolveQualifiedName(string address, IEnumerable<TrusteeDirectory> providers)
        {
            try
            {
                if (WorkflowUserProvider.IsQualifiedName(address))
                {
                    var trustee = ActivityActions.SearchForTrustee(address, providers).FirstOrDefault();
                    if (trustee != null)
                    {
                        Trustee trustee2 = trustee.GetTrustee();
                        if (trustee2 != null)
                        {
                            address = GetAddress(trustee2, address);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.ReportSilentUIError(e);
            }
            // A qualified name that still survives after lookup becomes empty, so callers never
            // receive an unresolved qualified name from here.
            if (WorkflowUserProvider.IsQualifiedName(address))
            {
                address = string.Empty;
            }
            return address;
        }

        /// <summary>
        /// Gets the address.
        /// </summary>
        /// <param name="trustee">The trustee.</param>
        /// <param name="address">The address.</param>
        /// <returns>address if it cannot get it</returns>
        public static string GetAddress(Trustee trustee, string address)
        {
            // someone may be able to manually set a qualified name, that may actually be a qualified name for some other provider...so let's just make sure we got it correct.
            if (!string.IsNullOrEmpty(trustee.Email))
            {
                try
                {
                    MailAddress addr = new MailAddress(trustee.Email, trustee.ToString());
                    return addr.ToString();
                }
                catch (Exception e)
                {
                    // Unlike the other lookup failures, a malformed e-mail is shown to the user
                    // rather than reported silently.
                    BaseProject.ShowErrorMessage(e);
                }
            }
            return address;
        }

        /// <summary>
        /// Generates the email addresses.
        /// </summary>
        /// <param name="options">The options.</param>
        /// <param name="autoResolveEmail">The auto resolve email.</param>
        /// <param name="shownMultiUserResolveDialog">The shown multi user resolve dialog.</param>
        /// <returns></returns>
        public static GenerateEmailResult GenerateEmailAddresses(GenerateEmailOptions options, bool autoResolveEmail, ref bool shownMultiUserResolveDialog)
        {
            bool needRefresh = false;
            string addressValue = options.Text;
            Control parent = options.Parent;
            IEnumerable<TrusteeDirectory> directories = options.Directories;
            // The wait cursor is restored in finally even when a lookup throws.
            Cursor.Current = Cursors.WaitCursor;
            List<string> emailAddresses = new List<string>();
            List<Trustee> unresolvedNames = new List<Trustee>();

            bool hasNonAddress = false;
            try
            {
                // only get if it is not a token
                if (!TokenParser.HasTokens(addressValue))
                {
                    // Empty pieces are removed before trimming, so an entry of only spaces remains
                    // as an empty string.
                    var addressies = addressValue.Split(SR.EmailAddressDelimiters, StringSplitOptions.RemoveEmptyEntries);
                    for (int i = 0; i < addressies.Length; i++)
                    {
                        addressies[i] = addressies[i].Trim();
                    }
                    if (autoResolveEmail)
                    {
                        //if there is one that is not a valid email (qualified name), they may want to attempt to resolve the automatically
                        foreach (var address in addressies)
                        {
                            bool addedEmail = true;
                            if (!address.Contains("@") && !TokenParser.HasTokens(address))
                            {
                                bool validName = true;
                                // there could be normal text if this was generated from drag and drop...we may want to make sure that this is a real name

                                if (WorkflowUserProvider.IsQualifiedName(address))
                                {
                                    // A qualified name that cannot be resolved comes back as an
                                    // empty string and is still added to the list.
                                    emailAddresses.Add(ResolveQualifiedName(address, directories));
                                    addedEmail = false;
                                    validName = false;
                                }
                                else
                                {
                                    // we are going to try to resolve it here..but it may not work.
                                    Trustee trustee;
                                    List<TrusteeSearchResult> results = new List<TrusteeSearchResult>();
                                    try
                                    {
                                        results.AddRange(ActivityActions.SearchForTrustee(address, directories));
                                    }
                                    catch (WorkflowServerNotFoundException e)
                                    {
                                        ExceptionHandler.ReportSilentUIError(e);
                                    }
                                    catch (Exception e)//no server found or something
                                    {
                                        ExceptionHandler.ReportSilentUIError(e);
                                        needRefresh = true;
                                    }

                                    if (results.Count == 1)
                                    {
                                        trustee = results[0].GetTrustee();
                                        string address2 = GetAddress(trustee, address);
                                        if (!WorkflowUserProvider.IsQualifiedName(address2))
                                        {
                                            emailAddresses.Add(address2);
                                            addedEmail = false;
                                            validName = false;
                                        }
                                    }
                                    else if (results.Count > 1 && !shownMultiUserResolveDialog)
                                    {
                                        validName = false;
                                        using (WorkflowUserSelectionForm dialog = new WorkflowUserSelectionForm())
                                        {
                                            shownMultiUserResolveDialog = true;
                                            dialog.SetFormInformation(directories, results);
                                            // Cancelling leaves addedEmail true, so the raw name
                                            // is kept.
                                            if (dialog.ShowDialogRtl(parent) == DialogResult.OK)
                                            {
                                                trustee = dialog.SelectedUser.GetTrustee();
                                                string address2 = GetAddress(trustee, address);
                                                if (!WorkflowUserProvider.IsQualifiedName(address2))
                                                {
                                                    emailAddresses.Add(address2);
                                                    addedEmail = false;
                                                }
                                            }
                                        }
                                    }
                                }
                                // An entry counts as a non-address only if no lookup branch
                                // handled it: no match, a single match without an e-mail, or an
                                // unread search. Choosing a user in the dialog or cancelling it
                                // both clear validName, so neither forces a refresh.
                                hasNonAddress |= validName;
                            }
                            if (addedEmail)
                            {
                                emailAddresses.Add(address);
                            }
                        }
                    }
                    else
                    {
                        // Without auto-resolve the trimmed pieces are returned as typed, with no
                        // directory lookup.
                        emailAddresses.AddRange(addressies);
                    }
                }
                else
                {
                    // must be a token
                    emailAddresses.Add(addressValue);
                }
            }
            finally
            {
                Cursor.Current = Cursors.Default;
                // Nothing in this method adds to unresolvedNames, so this report never fires as
                // the code stands.
                if (unresolvedNames.Count > 0)
                {
                    StringBuilder sb = new StringBuilder(Resources.GenerateEmailError);
                    sb.AppendLine();
                    foreach (Trustee trustee in unresolvedNames)
                    {
                        sb.AppendLine(trustee.ToString());
                    }
                    QueueNotificationAction.Report(new MessageBoxNotification(sb.ToString(), CommonWorkflowStrings.Error));
                    unresolvedNames.Clear();
                }
            }
            return new GenerateEmailResult(emailAddresses, options.ContextId) { RefreshDirectories = needRefresh, HasNonAddress = hasNonAddress };
        }

        /// <summary>
        /// Processes a dialog key.
        /// </summary>
        /// <param name="keyData"></param>
        /// <returns></returns>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Only a printable key clears the flag, so arrows, Tab, Enter and spaces keep the
            // multi-user dialog suppressed until the text is actually edited.
            if (!char.IsControl((char)keyData) && !char.IsWhiteSpace((char)keyData))
            {
                m_shownMultiUserResolveDialog = false;
            }

            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// Initializes the component.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            //
            // EmailAddressBox
            //
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            Name = "EmailAddressBox";
            ShowTokenButton = false;
            ShowTokenDialogItem = true;
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// Set once the multi-user pick dialog has been shown, so one GenerateEmailAddresses pass
        /// and later passes show it at most once until the user types again.
        /// </summary>
        private bool m_shownMultiUserResolveDialog = false;
    }
}
