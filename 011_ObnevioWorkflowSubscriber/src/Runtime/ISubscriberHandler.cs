/*
 * Contract for handlers that do one unit of work on a subscriber.
 */
namespace Obnevio.Workflow.Subscriber.Runtime
{
    internal interface ISubscriberHandler
    {
        void DoWork(ObnevioSubscriber82 subscriber);
    }
}
