/*
 * Internal contract for types that expose an ExchangeItem through a read-only property.
 */
namespace Obnevio.Workflow.Activities.Exchange
{
    internal interface IHasExchangeItem
    {
        ExchangeItem ExchangeItem { get; }
    }
}
