/*
 * Contract for Exchange UI field validation: a validate call plus an EditMode switch.
 */
namespace Obnevio.Workflow.Activities.Exchange.UI
{
    public interface IExchangeFieldValidator
    {
        bool ValidateField(ExchangeItemFieldData field, string value, out string error);
        bool EditMode { get; set; }
    }
}
