/*
 * Checks a string value against a field definition, reporting failure text through error.
 */
namespace Obnevio.Workflow.ComponentModel
{
    public interface IFieldValidator
    {
        bool ValidateField(FieldDefinition field, string value, out string error);
    }
}
