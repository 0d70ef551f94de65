/*
 * Called repeatedly through DoWork, it keeps the subscriber's monitored repositories in step with
 * a RetrieveMonitoredRepositoriesCommand that runs asynchronously. At most one command is pending
 * at a time, and a new one starts only after the configured cooldown. When a command finishes,
 * ProcessNewProfiles compares the fetched profiles with monitoredRepositories. It shuts down
 * repositories that disappeared, starts new ones and pushes fresh options to those that remain.
 * The same call also clears the trustee name cache on a timer read from application settings.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using Obnevio.Workflow.Runtime;
using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.Workflow;
using Obnevio.Workflow.Objects.Options;
using Obnevio.Workflow.Subscriber.Runtime.Commands;

namespace Obnevio.Workflow.Subscriber.Runtime
{
    internal class MonitoredRepositoryHandler : ISubscriberHandler
    {
        private RetrieveMonitoredRepositoriesCommand pendingMonitoredRepositoriesCommand = null;
        /// <summary>
        /// MinValue makes the first DoWork start a fetch immediately.
        /// </summary>
        private DateTime lastMonitoredRepositoryUpdate = DateTime.MinValue;
        /// <summary>
        /// Starting at construction time means the first cache clear comes only after a full
        /// cooldown.
        /// </summary>
        private DateTime lastUserNameCacheUpdate = DateTime.UtcNow;
        private TimeSpan lastMonitoredRepositoryCooldown = TimeSpan.FromMinutes(1);
        private TimeSpan lastUserNameCacheCooldown = TimeSpan.FromMinutes(60);
        private Dictionary<string, ConnectionProfile> monitoredRepositories = new Dictionary<string, ConnectionProfile>();

        public MonitoredRepositoryHandler()
        {
            this.lastMonitoredRepositoryCooldown = ObnevioSubscriber82.Configuration.MonitoredRepositoryUpdateTimespan;
            UpdateCacheCooldown();
        }

        public void DoWork(ObnevioSubscriber82 subscriber)
        {
            // handle monitored repositories
            if (pendingMonitoredRepositoriesCommand != null)
            {
                if (pendingMonitoredRepositoriesCommand.Result.IsCompleted)
                {
                    // Results are used when there was no error, or when the command returned
                    // profiles despite an error; an error with no profiles leaves the current
                    // repositories running unchanged.
                    if (pendingMonitoredRepositoriesCommand.Result.Error == null || pendingMonitoredRepositoriesCommand.Profiles.Count > 0)
                    {
                        // copy the references
                        Dictionary<string, ConnectionProfile> newProfiles = new Dictionary<string,ConnectionProfile>(pendingMonitoredRepositoriesCommand.Profiles);
                        // Copies are passed because ProcessNewProfiles removes entries from the
                        // profile map it is given.
                        Dictionary<string, SubscriberRepositoryOptions> newOptions = new Dictionary<string, SubscriberRepositoryOptions>(pendingMonitoredRepositoriesCommand.Options);
                        ProcessNewProfiles(subscriber, newProfiles, newOptions);
                    }
                    pendingMonitoredRepositoriesCommand.Dispose();
                    pendingMonitoredRepositoriesCommand = null;
                    // The cooldown counts from when a fetch completes, not from when it started. A
                    // fetch finishing at time T lets the next one start on the first call after T
                    // plus the cooldown.
                    lastMonitoredRepositoryUpdate = DateTime.UtcNow;
                }
            }
            else if (DateTime.UtcNow - lastMonitoredRepositoryUpdate > lastMonitoredRepositoryCooldown)
            {
                pendingMonitoredRepositoriesCommand = new RetrieveMonitoredRepositoriesCommand();
                pendingMonitoredRepositoriesCommand.BeginExecute(null);
            }

            // periodically clear the user name cache
            try
            {
                string clean = ConfigurationManager.AppSettings["subscriber.caches.usernames.cleanup"];
                // A missing setting or "1" enables clearing; any other value turns it off.
                bool bClean = string.IsNullOrEmpty(clean) || string.Equals(clean, "1");
                if (bClean && DateTime.UtcNow - lastUserNameCacheUpdate > lastUserNameCacheCooldown)
                {
                    ObnevioEntryEvent.ClearTrusteeNameCache();
                    lastUserNameCacheUpdate = DateTime.UtcNow;
                    // The timer setting is reread after each clear, so changes to it apply without
                    // a restart.
                    UpdateCacheCooldown();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Update the subscriber with the new connection profiles
        /// Processes the new list in a two pass algorithm.  Old connections are shutdown, new connections are connected to
        /// </summary>
        private void ProcessNewProfiles(ObnevioSubscriber82 subscriber, Dictionary<string, ConnectionProfile> profiles, Dictionary<string, SubscriberRepositoryOptions> optionMap)
        {
            Dictionary<string, ConnectionProfile> closeProfiles = new Dictionary<string, ConnectionProfile>();
            Dictionary<string, SubscriberRepositoryOptions> stillOpenRepos = new Dictionary<string, SubscriberRepositoryOptions>();

            foreach (var keypair in monitoredRepositories)
            {
                var existing = keypair.Value;
                ConnectionProfile newProfile = null;
                string newKey = null;
                // Profiles match on server, repository and user ignoring case, and on the exact
                // password cipher, whatever their dictionary keys are.
                foreach(var newKeyPair in profiles)
                {
                    var newConn = newKeyPair.Value;
                    if (!String.Equals(existing.Server, newConn.Server, StringComparison.OrdinalIgnoreCase))
                        continue;
                    if (!String.Equals(existing.Repository, newConn.Repository, StringComparison.OrdinalIgnoreCase))
                        continue;
                    if (!String.Equals(existing.User, newConn.User, StringComparison.OrdinalIgnoreCase))
                        continue;
                    if (!String.Equals(existing.PasswordCipher, newConn.PasswordCipher))
                        continue;
                    newProfile = newConn;
                    newKey = newKeyPair.Key;
                    break;
                }

                if (newProfile == null)
                {
                    // schedule the repository for shutdown
                    closeProfiles.Add(keypair.Key, keypair.Value);
                }
                else
                {
                    // remove the new connection since we already know about it
                    profiles.Remove(newKey);

                    SubscriberRepositoryOptions options;
                    if (optionMap.TryGetValue(newKey, out options))
                    {
                        // Options are found under the new key but applied under the existing key,
                        // which is the key the running thread was started with.
                        stillOpenRepos[keypair.Key] = options;
                    }
                }
            }

            // shutdown old and start new
            Dictionary<string, ConnectionProfile> existingRepositories = new Dictionary<string, ConnectionProfile>(profiles);

            // Shutdowns run before startups so that a key whose credentials changed is removed
            // from monitoredRepositories before its replacement is added; otherwise Add would
            // throw on the duplicate key.
            foreach (var closeRepo in closeProfiles)
            {
                // remove from list and shutdown
                monitoredRepositories.Remove(closeRepo.Key);
                subscriber.ShutdownRepositoryThread(closeRepo.Key, closeRepo.Value);
            }

            foreach (var profile in existingRepositories)
            {
                // add it to the current working list and spinup workers
                SubscriberRepositoryOptions options = null;
                // A new repository with no options entry is started with null options.
                optionMap.TryGetValue(profile.Key, out options);
                monitoredRepositories.Add(profile.Key, profile.Value);
                subscriber.StartupRepositoryThread(profile.Key, profile.Value, options);
            }

            // now for repositories that are left open - give them any new options
            foreach (var option in stillOpenRepos)
            {
                // A repository kept open without an options entry is not called here and keeps its
                // current options.
                subscriber.SetRepositoryOptions(option.Key, option.Value);
            }
        }


        private void UpdateCacheCooldown()
        {
            try
            { 
                string cacheUpdate = ConfigurationManager.AppSettings["subscriber.caches.usernames.cleanup.timer"];
                int out_int;
                // The value is in seconds, and a missing or non-numeric value keeps the current
                // cooldown. Zero or a negative number makes every DoWork clear the cache. For
                // example, "300" against the default 60 minutes sets five minutes and logs the
                // change.
                if (!string.IsNullOrEmpty(cacheUpdate) && int.TryParse(cacheUpdate, out out_int))
                {
                    var previousCacheCooldown = (int)lastUserNameCacheCooldown.TotalSeconds;
                    lastUserNameCacheCooldown = TimeSpan.FromSeconds(out_int);
                    if (previousCacheCooldown != out_int)
                    {
                        WfLog.Log(String.Format("Updated user name cache chooldown to {0} seconds", out_int));
                    }
                }
            }
            catch
            {
            }
        }


    }
}
