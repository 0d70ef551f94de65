using Obnevio.Configuration;

namespace Obnevio.Workflow.Configuration
{
    /// <summary>
    /// Represents a collection of <see cref="SubsystemElement" />.
    /// Configuration elements should not be changed or added using this collection.
    /// </summary>
    public class SubsystemCollection : ElementCollection<SubsystemElement>
    {
        /// <summary>
        /// Initializes a new instance of the SubsystemCollection class.
        /// </summary>
        public SubsystemCollection()
            : base()
        {
        }
    }
}
