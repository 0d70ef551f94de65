using Obnevio.Workflow.Activities.Forms;
using Obnevio.Workflow.ComponentModel.DataContracts;

namespace Obnevio.Workflow.Objects.Forms
{
    /// <summary>
    /// A field of a forms business process as the workflow server reports it from the forms
    /// server (<see cref="ObnevioFormAttributeData"/>): its attribute, type and member path.
    /// </summary>
    public class ObnevioFormProcessAttribute
    {
        private readonly ObnevioFormAttributeData data;

        public ObnevioFormProcessAttribute(ObnevioFormAttributeData data)
        {
            this.data = data;
        }

        /// <summary>The forms server's type of the field, in the workflow's terms.</summary>
        public FormFieldType FieldType
        {
            get { return (FormFieldType)this.data.FieldType; }
        }

        public string MemberPath
        {
            get { return this.data.MemberPath; }
        }
    }
}
