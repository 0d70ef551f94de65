/*
 * Exposes a replaceable list of field validation error strings.
 */
namespace Obnevio.Workflow.Activities.Forms
{
    using System.Collections.Generic;

    public interface IContainFieldValidationErrors
    {
        List<string> FieldValidationErrors { get; set; }
    }
}
