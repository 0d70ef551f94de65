using System.ComponentModel;

namespace Obnevio.Workflow.Runtime
{
    /// <summary>
    /// The server's connection redirects (ConnectionManager's redirect maps), started with the
    /// other subsystems. No stored redirects are read here: none is kept in the workflow database.
    /// </summary>
    [DisplayName("Connection redirects")]
    public sealed class RedirectSystem : Subsystem
    {
    }
}
