using Obnevio.Workflow.Activities.Forms;
using Obnevio.Workflow.ComponentModel.DataContracts;

namespace Obnevio.Workflow.Objects.Forms
{
    /// <summary>
    /// A field of a forms business process as the workflow server reports it from the forms
    /// server (<see cref="ObnevioFormAttributeData"/>): its attribute, type, labels and choices, and
    /// the fields it sits in (set by the process that lists it).
    /// </summary>
    public class ObnevioFormProcessAttribute
    {
        private readonly ObnevioFormAttributeData data;

        public ObnevioFormProcessAttribute(ObnevioFormAttributeData data)
        {
            this.data = data;
        }

        public string AttributeId
        {
            get { return this.data.AttributeId; }
        }

        public string AttributeName
        {
            get { return this.data.AttributeName; }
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

        public string Label
        {
            get { return this.data.Label; }
        }

        public string ToolTip
        {
            get { return this.data.ToolTip; }
        }

        /// <summary>The form the field is on; empty for an attribute that no form shows.</summary>
        public string AssociatedFormName
        {
            get { return this.data.FormName; }
        }

        public string[] Choices
        {
            get { return this.data.Choices; }
        }

        public string[] ChoiceValues
        {
            get { return this.data.ChoiceValues; }
        }

        /// <summary>The id of the attribute this one belongs to (a collection, table or complex attribute).</summary>
        public string ParentAttributeId
        {
            get { return this.data.ParentCollectionId; }
        }

        public bool IsRepeatable
        {
            get { return this.HasFlag(ObnevioFormAttributeData.REPEATING_IDENTIFIER); }
        }

        public bool IsComplex
        {
            get { return this.HasFlag(ObnevioFormAttributeData.COMPLEX_IDENTIFIER); }
        }

        public bool HasPrimaryOptionSet
        {
            get { return this.HasFlag(ObnevioFormAttributeData.PRIMARY_ATTRIBUTE_IDENTIFIER); }
        }

        public bool IsOtherChoiceAllowed
        {
            get { return this.HasFlag(ObnevioFormAttributeData.ALLOWS_OTHER_VALUE_IDENTIFIER); }
        }

        /// <summary>Whether the choices' values, not their labels, are the field's value (the form's "value used").</summary>
        public bool AreChoiceValuesUsed
        {
            get { return this.HasFlag(ObnevioFormAttributeData.ATTRIBUTE_IDENTIFIER); }
        }

        /// <summary>The field this one belongs to; null at the top level.</summary>
        public ObnevioFormProcessAttribute ParentField { get; internal set; }

        /// <summary>The collection or table that holds this field's complex parent; null otherwise.</summary>
        public ObnevioFormProcessAttribute ParentCollectionField
        {
            get
            {
                ObnevioFormProcessAttribute outer = this.ParentField == null ? null : this.ParentField.ParentField;
                return this.IsComplexField && outer != null && outer.FieldType.IsCollectionAttribute() ? outer : null;
            }
        }

        /// <summary>Whether the field is a member of a complex field.</summary>
        public bool IsComplexField
        {
            get { return this.ParentField != null && this.ParentField.IsComplex; }
        }

        /// <summary>The attribute's path through its parents, as <see cref="FormAttributeInfo.FormattedAttributeName"/> gives it.</summary>
        public string FormattedAttributeName
        {
            get
            {
                if (this.ParentCollectionField != null)
                    return string.Format("{0}\\{1}\\{2}", this.ParentCollectionField.AttributeName, this.ParentField.AttributeName, this.AttributeName);
                if (this.ParentField != null)
                    return string.Format("{0}\\{1}", this.ParentField.AttributeName, this.AttributeName);
                return this.AttributeName;
            }
        }

        private bool HasFlag(int flag)
        {
            return (this.data.Flags & flag) == flag;
        }
    }
}
