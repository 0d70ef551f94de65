using System;
using System.Runtime.Serialization;

namespace Obnevio.Workflow.ComponentModel.DataContracts
{
    /// <summary>
    /// A repository that subscribers monitor, as the server sends it: its licence as the server sees
    /// it (LicenseStatus: the MonitoredRepositoryLicenseStatus value) and the subscriber's options
    /// for it (SubscriberRepositoryOptions XML).
    /// </summary>
    [DataContract]
    [Serializable]
    public class MonitoredRepositoryData
    {
        [DataMember] public string Server { get; set; }
        [DataMember] public string Repository { get; set; }
        [DataMember] public string UniqueRepositoryId { get; set; }
        [DataMember] public bool IsLicensed { get; set; }
        [DataMember] public int LicenseStatus { get; set; }
        [DataMember] public string SubscriberOptionsXml { get; set; }
    }
}
