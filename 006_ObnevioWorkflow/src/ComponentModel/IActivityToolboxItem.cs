using System.Collections.Generic;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>An activity of the toolbox, with the tags the user gave it.</summary>
    public interface IActivityToolboxItem
    {
        HashSet<string> Metadata { get; }
    }
}
