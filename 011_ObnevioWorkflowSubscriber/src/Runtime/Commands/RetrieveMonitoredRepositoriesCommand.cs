/*
 * Builds the list of repositories this machine's subscriber should monitor. Run walks every
 * subscriber link stored on the workflow server and keeps those whose name matches this
 * subscriber, "localhost" or the machine name. For each licensed or demo repository among them, it
 * parses the profile XML into a ConnectionProfile and reads the link options, storing both under
 * the repository's unique id. Per-link failures are collected and reported after the walk, loudly
 * only when no profile at all was found. A connection reset aborts the run instead.
 */
using System;
using System.Collections.Generic;
using Obnevio.Workflow.Objects;
using Obnevio.Connection;
using Obnevio.Workflow.Objects.Options;
using System.Diagnostics;
using Obnevio.Workflow.Subscriber.Runtime.Threads;
using Obnevio.Workflow.Objects.Subscriber;

namespace Obnevio.Workflow.Subscriber.Runtime.Commands
{
    /// <summary>
    /// This class defines the command to retrieve the LFSO profiles that are being monitored at the time.
    /// </summary>
    public class RetrieveMonitoredRepositoriesCommand : WorkflowManagerCommand
    {
        /// <summary>
        /// Both dictionaries are keyed by the repository's UniqueRepositoryId; a later link for the
        /// same id overwrites an earlier one.
        /// </summary>
        Dictionary<string, ConnectionProfile> profiles = new Dictionary<string, ConnectionProfile>();
        Dictionary<string, SubscriberRepositoryOptions> options = new Dictionary<string, SubscriberRepositoryOptions>();

        /// <summary>
        /// Gets profile information about each repository.
        /// </summary>
        /// <value>
        /// A <see cref="System.Collections.Generic.Dictionary"/> containing profile informatino for each repository.
        /// </value>
        public Dictionary<string, ConnectionProfile> Profiles
        {
            get { return profiles; }
        }

        /// <summary>
        /// Gets profile options for monitored repositories
        /// </summary>
        public Dictionary<string, SubscriberRepositoryOptions> Options
        {
            get { return options; }
        }

        protected internal override void Run(WorkflowConnection workflowConnection, WorkflowSubscriber subscriber)
        {
            List<Exception> exceptionList = new List<Exception>();

            int totalLinks = 0;
            int totalMatches = 0;

            WfLog.Trace("Retrieving subscriber links...");

            foreach (ObnevioSubscriberLink link in workflowConnection.Settings.Subscribers.GetAllSubscriberLinks())
            {
                totalLinks++;
                // Matching is case-insensitive. A link named after this subscriber, "localhost" or
                // the current machine name all count, so one link can be picked up by any machine
                // that sees it as localhost.
                if (string.Equals(link.Name, ObnevioSubscriber82.Instance.SubscriberName, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(link.Name, "localhost", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(link.Name, System.Environment.MachineName, StringComparison.OrdinalIgnoreCase))
                {
                    try
                    {
                        totalMatches++;
                        Objects.MonitoredRepository repository = link.RetrieveMonitoredRepository();
                        WfLog.Trace("Repository '{0}', Is Licensed = {1}, License Status = {2}", repository.Repository, repository.IsLicensed, repository.LicenseStatus);

                        // Demo repositories are accepted even when IsLicensed is false.
                        if (repository.IsLicensed 
                            || repository.LicenseStatus == MonitoredRepositoryLicenseStatus.Demo
                            )
                        {
                            // Profile and options are stored only together and only when the XML
                            // is non-empty, so every key in Options also has a profile.
                            string profileXml = link.RetrieveProfileXml();
                            if (!string.IsNullOrEmpty(profileXml))
                            {
                                ConnectionProfile profile = new ConnectionProfile();
                                profile.FromXML(profileXml);

                                profiles[repository.UniqueRepositoryId] = profile;
                                options[repository.UniqueRepositoryId] = link.RetrieveOptions();
                            }
                            else
                            {
                                // An empty profile is reported immediately and the link is still
                                // counted as matched.
                                Exception e = WER.NewInvalidOperationException(WFErr.LinkFailed_ConnectionProfileEmpty, null, link.ProfileId, repository.Repository);
                                WfLog.HandleException(e);
                            }
                        }
                        else
                        {
                            // Unlicensed repositories are taken back out of the match count; for
                            // example, 3 links of which 2 match and 1 is unlicensed log "Total
                            // Links Matched: 1".
                            totalMatches--;
                            WfLog.Trace("Repository {0} is not licensed.", repository.Repository);
                        }
                    }
                    catch(WorkflowConnectionResetException)
                    {
                        // A reset connection is rethrown so the whole command fails, instead of
                        // being collected like other per-link errors.
                        throw;
                    }
                    catch (Exception e)
                    {
                        WfLog.Trace(e);
                        exceptionList.Add(e);
                    }
                }
                else
                {
                    WfLog.Trace("Link did not match this subscriber.", link.Name, link.ProfileId);
                }
            }

            Obnevio.Workflow.Subscriber.Settings settings = Settings.Default;
            if (settings.TestMode)
            {
                // In test mode one extra profile, built from the settings, is keyed by the
                // repository name rather than a unique id. It gets a fresh Guid each run and has
                // no entry in Options.
                profiles[settings.TestRepository] = new ConnectionProfile(Guid.NewGuid().ToString(), settings.TestServer, settings.TestRepository, settings.TestUser, new SecureString(settings.TestPassword, false), false);
            }

            foreach (Exception e in exceptionList)
            {
                // Collected errors raise an event only when nothing can be monitored. With at
                // least one profile, including the test-mode one, they are logged without an
                // event.
                if (profiles.Count > 0)
                {
                    WfLog.HandleExceptionNoEvent(e);
                }
                else
                {
                    WfLog.HandleException(e);
                }

            }

            try
            {
                // Copies the server's SSL preference into a static ConnectionManager setting; if
                // reading it fails, the error is only traced and the setting keeps its previous
                // value.
                ConnectionManager.CreateWithSSL = workflowConnection.Settings.ObnevioProfiles.UseSSL;
            }
            catch(Exception e)
            {
                WfLog.Trace(e);
            }

            WfLog.Trace("Total Links Found: {0}\nTotal Links Matched: {1}", totalLinks, totalMatches);
        }
    }
}
