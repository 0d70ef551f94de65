/*
 * Gives Active Directory domain elements a configuration collection by passing
 * "ActiveDirectoryDomain" to the ElementCollection base constructor.
 */
using System.Configuration;
using Obnevio.Configuration;

namespace Obnevio.Workflow.Configuration.ActiveDirectory
{
    public class ActiveDirectoryDomainCollection : ElementCollection<ActiveDirectoryDomainElement>
    {
        public ActiveDirectoryDomainCollection()
            : base("ActiveDirectoryDomain")
        {
        }
    }
}
