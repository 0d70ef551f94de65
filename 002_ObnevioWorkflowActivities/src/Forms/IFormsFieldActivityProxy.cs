namespace Obnevio.Workflow.Activities.Forms
{
    using System.Xml.Serialization;

    using Obnevio.Workflow.ComponentModel;

    /// <summary>
    /// A forms field activity proxy that also serializes itself to XML and validates names.
    /// </summary>
    public interface IFormsFieldActivityProxy : IActivityProxyEx, IXmlSerializable, INameValidationService, Obnevio.ComponentModel.INameValidation, ISupportReachability
    {
        ObnevioFormFieldOptions Fields { get; set; }
    }
}
