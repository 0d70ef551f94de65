using System;

namespace Obnevio.Workflow.Activities
{
    /// <summary>An activity that gives the values of its own tokens, or says where the workflow finds them.</summary>
    public interface ICustomTokenActivity
    {
        bool TryGetTokenValue(TokenParserMatch match, out object value);

        /// <summary>Points the path of the token at the activity and property that hold its value; false to leave it.</summary>
        bool ModifyBindingPath(TokenParserMatch token, RuntimeTokenBindingPath path);
    }

    /// <summary>
    /// Where a token of an activity is read at runtime: "Activity_Property" names the activity and its property; a
    /// property may go on into the parts of its value ("CurrentFile_Name").
    /// </summary>
    public class RuntimeTokenBindingPath
    {
        private string property;

        public RuntimeTokenBindingPath(string tokenName)
        {
            int separator = tokenName.IndexOf('_');
            this.ActivityName = separator < 0 ? tokenName : tokenName.Substring(0, separator);
            this.property = separator < 0 ? string.Empty : tokenName.Substring(separator + 1);
        }

        public string ActivityName { get; set; }

        /// <summary>The property, parts of its value included, separated by dots.</summary>
        public string ActivityProperty
        {
            get { return this.property.Replace('_', '.'); }
        }

        /// <summary>The property of the activity alone, without the parts of its value.</summary>
        public string ActivityPropertyWithoutIndex
        {
            get { return this.property.Split('_')[0]; }
        }

        /// <summary>Reads another property of the activity instead, with the same parts of its value when they are kept.</summary>
        public void ChangeActivityProperty(string propertyName, bool keepValueParts)
        {
            int parts = this.property.IndexOf('_');
            this.property = keepValueParts && parts >= 0 ? propertyName + this.property.Substring(parts) : propertyName;
        }
    }
}
