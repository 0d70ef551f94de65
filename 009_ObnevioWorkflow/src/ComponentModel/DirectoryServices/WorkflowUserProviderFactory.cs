/*
 * Abstract factory whose subclasses build a WorkflowUserProvider either from
 * UserProviderOptionsData or from ExternalObjectData.
 */
using Obnevio.Workflow.ComponentModel.DataContracts;

namespace Obnevio.Workflow.ComponentModel.DirectoryServices
{
    public abstract class WorkflowUserProviderFactory
    {
        public abstract WorkflowUserProvider CreateNewProvider(UserProviderOptionsData optionData);
        public abstract WorkflowUserProvider CreateExistingProvider(ExternalObjectData optionData);
    }
}
