/*
 * Validates one Exchange field's value, returning false along with an error message. EditMode is
 * settable.
 */
namespace Obnevio.Workflow.Activities.Exchange.UI
{
    public interface IExchangeFieldValidator
    {
        bool ValidateField(ExchangeItemFieldData field, string value, out string error);

        bool EditMode { get; set; }
    }
}
