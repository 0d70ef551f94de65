using System;
using System.IO;
using System.Xml.Serialization;
using Obnevio.Workflow.Configuration;

namespace Obnevio.Workflow.Objects.Options
{
    /// <summary>
    /// How a subscriber monitors one repository: its evaluation threads, tracing, caching, stall
    /// detection and the users whose activity it ignores. Options the server leaves unset take
    /// the subscriber's configuration (the subscriber section) or the defaults below.
    /// </summary>
    [Serializable]
    [XmlRoot("SubscriberRepositoryOptions")]
    public class SubscriberRepositoryOptions
    {
        public SubscriberRepositoryOptions()
        {
            SubscriberConfigurationSection section = SubscriberConfigurationSection.GetSection();
            StartConditionThreadCount = section.StartConditionThreads;
            WaitConditionThreadCount = section.NumberOfWaitConditionThreads;
            ParentConditionThreadCount = section.NumberOfParentThreads;
            NotificationWaitSeconds = section.NotificationWaitSeconds;
            TraceConditions = true;
            SubscriberCachesNotificationActivity = true;
            ActivityCacheExpirationTimeInSeconds = 600;
            StallTimeoutInSeconds = 60;
            ParentConditionOptimization = ParentConditionOptimizationLevel.SkipRuleAfterMatch;
        }

        /// <summary>Connect through LFSO rather than the repository access library.</summary>
        public bool UseLFSOForConnections { get; set; }

        public int StartConditionThreadCount { get; set; }

        public int WaitConditionThreadCount { get; set; }

        public int ParentConditionThreadCount { get; set; }

        /// <summary>Send every condition evaluation to the server's subscriber trace, not only a summary.</summary>
        public bool TraceConditions { get; set; }

        public ParentConditionOptimizationLevel ParentConditionOptimization { get; set; }

        /// <summary>Keep each notification's activity for the evaluations that follow it.</summary>
        public bool SubscriberCachesNotificationActivity { get; set; }

        public int ActivityCacheExpirationTimeInSeconds { get; set; }

        /// <summary>Users whose activity is ignored, separated by ';' (a trailing '*' matches any ending).</summary>
        public string UserExclusionFilter { get; set; }

        /// <summary>Seconds without notifications after which the repository is checked for missed ones; 0 turns the check off.</summary>
        public int StallTimeoutInSeconds { get; set; }

        /// <summary>Seconds one wait for a notification lasts.</summary>
        public double NotificationWaitSeconds { get; set; }

        /// <summary>Reads options written by the server; null or empty XML gives the defaults.</summary>
        public static SubscriberRepositoryOptions FromXml(string xml)
        {
            if (string.IsNullOrEmpty(xml))
            {
                return new SubscriberRepositoryOptions();
            }
            using (var reader = new StringReader(xml))
            {
                return (SubscriberRepositoryOptions)new XmlSerializer(typeof(SubscriberRepositoryOptions)).Deserialize(reader);
            }
        }
    }
}
