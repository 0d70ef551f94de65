using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Discovery;
using System.Xml.Linq;

namespace Obnevio.Workflow.Connection.Discovery
{
    /// <summary>
    /// Makes a service host findable through WS-Discovery: the host takes the discovery behaviour
    /// and its endpoints the metadata finders read. No announcement goes out on the network: the
    /// server listens on this machine only, and clients use its configured address.
    /// </summary>
    public static class ServiceHostExtension
    {
        private const string ExtensionNamespace = "urn:obnevio:workflow:discovery";

        public static void AdvertiseService(ServiceHost host)
        {
            host.Description.Behaviors.Add(new ServiceDiscoveryBehavior());
        }

        /// <summary>Tells finders of the contract's endpoints which version of the contract they serve.</summary>
        public static void AdvertiseContractVersion(ServiceHost host, Type contract)
        {
            AddExtension(host, contract, new XElement(XName.Get("ContractVersion", ExtensionNamespace), contract.Assembly.GetName().Version.ToString()));
        }

        /// <summary>Tells finders of the contract's endpoints the machine that serves them.</summary>
        public static void AdvertiseMachineInfo(ServiceHost host, Type contract)
        {
            AddExtension(host, contract, new XElement(XName.Get("MachineName", ExtensionNamespace), Environment.MachineName));
        }

        private static void AddExtension(ServiceHost host, Type contract, XElement extension)
        {
            foreach (ServiceEndpoint endpoint in host.Description.Endpoints)
            {
                if (endpoint.Contract.ContractType != contract)
                {
                    continue;
                }
                EndpointDiscoveryBehavior behavior = endpoint.Behaviors.Find<EndpointDiscoveryBehavior>();
                if (behavior == null)
                {
                    behavior = new EndpointDiscoveryBehavior();
                    endpoint.Behaviors.Add(behavior);
                }
                behavior.Extensions.Add(extension);
            }
        }
    }
}
