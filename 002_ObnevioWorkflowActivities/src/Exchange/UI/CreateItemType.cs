/*
 * Chooses between Exchange and ICal item creation. Exchange is 0 and so is the default.
 */
namespace Obnevio.Workflow.Activities.Exchange.UI
{
    public enum CreateItemType
    {
        Exchange,
        ICal
    }
}
