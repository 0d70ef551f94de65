/*
 * Lets a subscriber link fetch the monitored repository record of its profile over the link's
 * connection. The record is exposed either as a MonitoredRepository or as subscriber options
 * parsed from the record's XML. Both public methods go through RetrieveMonitoredRepositoryData,
 * which requests one item type for the profile id and uses the first record returned; each call
 * transfers the data again.
 */
using System.Collections.Generic;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Objects.Options;

namespace Obnevio.Workflow.Objects
{
    public partial class ObnevioSubscriberLink
    {
        /// <summary>The repository of the linked profile, with its licence as the server sees it.</summary>
        public MonitoredRepository RetrieveMonitoredRepository()
        {
            return new MonitoredRepository(RetrieveMonitoredRepositoryData());
        }

        /// <summary>How the subscriber is to monitor the linked repository.</summary>
        public SubscriberRepositoryOptions RetrieveOptions()
        {
            return SubscriberRepositoryOptions.FromXml(RetrieveMonitoredRepositoryData().SubscriberOptionsXml);
        }

        private MonitoredRepositoryData RetrieveMonitoredRepositoryData()
        {
            var data = new ItemData(KnownTransfer.MonitoredRepository);
            data.SetParameter(ParameterSet.IdParameter, ProfileId);
            List<MonitoredRepositoryData> repositories = this.connection.TransferItems<MonitoredRepositoryData>(data);
            // No record for the profile is raised as an error naming the profile id and the link
            // name, not returned as an empty result.
            if (repositories.Count == 0)
            {
                throw WER.NewInvalidOperationException(WFErr.LinkFailed_ConnectionProfileEmpty, null, ProfileId, Name);
            }
            // Only the first record is used when the server returns more than one.
            return repositories[0];
        }
    }

    /// <summary>A repository that subscribers watch, and whether the server's licence covers it.</summary>
    public class MonitoredRepository
    {
        /// <summary>
        /// Every property reads straight from this record.
        /// </summary>
        private readonly MonitoredRepositoryData data;

        internal MonitoredRepository(MonitoredRepositoryData data)
        {
            this.data = data;
        }

        public string Server { get { return this.data.Server; } }

        public string Repository { get { return this.data.Repository; } }

        public string UniqueRepositoryId { get { return this.data.UniqueRepositoryId; } }

        public bool IsLicensed { get { return this.data.IsLicensed; } }

        /// <summary>
        /// The stored value is cast to the enum without a range check, so an unknown value passes
        /// through as a bare number.
        /// </summary>
        public MonitoredRepositoryLicenseStatus LicenseStatus { get { return (MonitoredRepositoryLicenseStatus)this.data.LicenseStatus; } }
    }
}
