/*
 * Gives EDirectory domain elements a configuration collection by passing "EDirectoryDomain" to the
 * ElementCollection base constructor.
 */
using System.Configuration;
using Obnevio.Configuration;

namespace Obnevio.Workflow.Configuration.EDirectory
{
    public class EDirectoryDomainCollection : ElementCollection<EDirectoryDomainElement>
    {
        public EDirectoryDomainCollection()
            : base("EDirectoryDomain")
        {
        }
    }
}
