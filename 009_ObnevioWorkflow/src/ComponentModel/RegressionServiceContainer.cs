using Obnevio.ComponentModel;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>
    /// The services that task options are written with for a regression run; the options leave their
    /// connection profiles out unless SerializeConnectionProfiles is set.
    /// </summary>
    public class RegressionServiceContainer : ServiceContainer
    {
        public bool SerializeConnectionProfiles { get; set; }
    }
}
