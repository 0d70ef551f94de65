/*
 * Combines the activity proxy, serialization, name validation and reachability contracts, and adds
 * a settable Fields options property.
 */
namespace Obnevio.Workflow.Activities.Forms
{
    using Obnevio.Workflow.ComponentModel;

    public interface IFormsFieldActivityProxy : IActivityProxyEx, Obnevio.Serialization.ILfSerializable, INameValidationService, Obnevio.ComponentModel.INameValidation, ISupportReachability
    {
        ObnevioFormFieldOptions Fields { get; set; }
    }
}
