/*
 * Contract for handlers that process a custom instance callback context.
 */
namespace Obnevio.Workflow.Runtime.InstanceCallback
{
    public interface ICustomInstanceCallbackHandler
    {
        void ProcessCallback(CustomInstanceCallbackContext context);
    }
}
