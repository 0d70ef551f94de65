using System.Configuration;
using Obnevio.Configuration;

namespace Obnevio.Workflow.Configuration.ObnevioDirectory
{
    /// <summary>
    /// Keyed collection of Obnevio directory domains, with each child read under the element name
    /// "ObnevioDirectoryDomain".
    /// </summary>
    public class ObnevioDirectoryDomainCollection : ElementCollection<ObnevioDirectoryDomainElement>
    {
        /// <summary>
        /// The base class is given the child element name; config entries must use this exact name
        /// to be recognised.
        /// </summary>
        public ObnevioDirectoryDomainCollection()
            : base("ObnevioDirectoryDomain")
        {
        }
    }
}
