namespace Obnevio.Workflow.Objects
{
    /// <summary>
    /// What the workflow server found out about a monitored repository's licence.
    /// </summary>
    public enum MonitoredRepositoryLicenseStatus
    {
        Unlicensed = 0,
        Licensed = 1,
        Demo = 2,
    }
}
