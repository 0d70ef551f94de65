/*
 * Holds one form field's submitted values: an attribute name, an id and a string array of values,
 * which the parameterless constructor starts empty rather than null.
 */
namespace Obnevio.Workflow.Runtime.Forms
{
    public class FormFieldValue
    {
        public FormFieldValue()
        {
            this.Value = new string[] { };
        }

        public FormFieldValue(string attributeName, string id, string[] value)
        {
            this.AttributeName = attributeName;
            this.Id = id;
            this.Value = value;
        }

        public string AttributeName { get; set; }
        public string Id { get; set; }
        public string[] Value { get; set; }
    }
}
