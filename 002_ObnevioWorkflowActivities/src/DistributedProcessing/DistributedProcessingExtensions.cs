/*
 * Turns a distributed processing server name into loaded server properties. A null or empty name
 * falls back to the default server id held in the server options; any other name is looked up by
 * name and object type. Blank XML from either lookup throws with its own message.
 */
using System;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.Objects;

namespace Obnevio.Workflow.Activities.DistributedProcessing
{
    static class DistributedProcessingExtensions
    {
        internal static DistributedProcessingServerProperties LoadServerProperties(this string serverName)
        {
            string xml;
            var optionsSystem = ServerApplication.GetOptions();

            if (string.IsNullOrEmpty(serverName))
            {
                // A whitespace-only name is not empty, so it skips this branch and is looked up by
                // name.
                var serverId = (int)optionsSystem.GetServerOption(WorkflowServerOptionType.DefaultDistributedProcessingServer);
                xml = optionsSystem.GetExternalObjectXml(serverId, true);
                // Whitespace-only XML counts as missing, the same as null or empty.
                if (String.IsNullOrWhiteSpace(xml))
                    throw WER.NewInvalidOperationException(WER.ServerResourcesID.ExternalObject_DPSDefaultServerNotFound);
            }
            else
            {
                xml = optionsSystem.GetExternalObjectXml(serverName, WorkflowExternalObjectType.DistributedProcessingServer, true);
                if (String.IsNullOrWhiteSpace(xml))
                    throw WER.NewInvalidOperationException(WER.ServerResourcesID.ExternalObject_DPSServerNotFound, serverName);
            }

            DistributedProcessingServerProperties serverProperties = new DistributedProcessingServerProperties();
            serverProperties.LoadXml(xml, "DPSServer", null, null, true);
            return serverProperties;
        }
    }
}
