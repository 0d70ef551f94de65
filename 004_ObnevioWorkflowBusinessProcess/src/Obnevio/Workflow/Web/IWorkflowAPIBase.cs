using System;
using System.CodeDom.Compiler;
using System.ServiceModel;

namespace Obnevio.Workflow.Web
{
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [ServiceContractAttribute(ConfigurationName = "Web.IWorkflowAPIBase")]
    internal interface IWorkflowAPIBase
    {
        [OperationContractAttribute(Action = "http://tempuri.org/IWorkflowAPIBase/CreateWorkflowInstance", ReplyAction = "http://tempuri.org/IWorkflowAPIBase/CreateWorkflowInstanceResponse")]
        InstanceCreationResultData CreateWorkflowInstance(string workflowName, InstanceCreationData parameters);

        [OperationContractAttribute(Action = "http://tempuri.org/IWorkflowAPIBase/QueueWorkflowInstance", ReplyAction = "http://tempuri.org/IWorkflowAPIBase/QueueWorkflowInstanceResponse")]
        InstanceCreationResultData QueueWorkflowInstance(string workflowName, InstanceCreationData parameters);
    }
}
