using System;
using System.Linq;
using System.Xml;

namespace Obnevio.Workflow.BusinessProcess.Filters
{
    /// <summary>
    /// Base type for filter condition classes, meant to be inheritted
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public abstract class EntryConditionBase
    {
        /// <summary>
        /// CompositeEntryCondition hides this with its own "Composite" name for nested composites.
        /// </summary>
        protected static string XmlElementName = "Condition";

        /// <summary>
        /// Gets operator ID
        /// </summary>
        public EntryConditionOperator Operator { get; set; }

        /// <summary>
        /// Gets value
        /// </summary>
        [System.ComponentModel.TypeConverter(typeof(System.ComponentModel.StringConverter))]
        public object Value { get; set; }

        /// <summary>
        /// Gets the condition type (to be overrided by inheritting class).
        /// </summary>
        /// <value>The type of the condition.</value>
        public virtual EntryConditionType ConditionType { get; private set; }

        /// <summary>
        /// Serializes <see cref="EntryConditionBase" /> to XML. The name of XML element will be "Condition".
        /// </summary>
        /// <param name="parentElement">The condition will be saved in this XmlElement.</param>
        /// <param name="provider">An <see cref="IServiceProvider" /> for obtaining properties.</param>
        /// <param name="name">Name of the XML element for serialization</param>
        internal virtual void SaveXml(System.Xml.XmlElement parentElement, IServiceProvider provider, string name = null)
        {
            var tagName = !string.IsNullOrEmpty(name) ? name : XmlElementName;
            System.Xml.XmlElement myElement = parentElement.AppendElement(tagName);
            // Operator, Value and Type are written as enum names and ToString text, so LoadXml
            // must parse them back in the same form.
            myElement.SetAttribute("Operator", this.Operator.ToString());
            // A null Value writes no attribute; on load a missing attribute reads back as an empty
            // string, not null.
            if (Value != null)
            {
                myElement.SetAttribute("Value", Value.ToString());
            }

            myElement.SetAttribute("Type", this.ConditionType.ToString());

            // Subclasses add their own attributes after the common ones.
            SaveXmlInternal(myElement, provider);
        }

        /// <summary>
        /// Load <see cref="EntryConditionBase" /> from XML. The name of XML element should be "Condition".
        /// </summary>
        /// <param name="currentElement">Element to load the action from.</param>
        /// <param name="provider">An <see cref="IServiceProvider" /> for obtaining properties.</param>
        internal virtual void LoadXml(System.Xml.XmlElement currentElement, IServiceProvider provider)
        {
            // An element with any other name is ignored and leaves this instance unchanged.
            if (currentElement.Name == XmlElementName)
            {
                // Value always comes back as a string, whatever type it held before saving.
                this.Value = currentElement.GetAttribute("Value");
                // A missing operator reads as Equals.
                this.Operator = currentElement.GetAttributeAsEnum<EntryConditionOperator>("Operator", EntryConditionOperator.Equals);
                this.ConditionType = currentElement.GetAttributeAsEnum<EntryConditionType>("Type", EntryConditionType.Unknown);

                LoadXmlInternal(currentElement, provider);
            }
        }

        /// <summary>
        /// To be implemented by inheritting class to customize more options
        /// </summary>
        /// <param name="currentElement">Element to load the options from.</param>
        /// <param name="provider">Service provider</param>
        protected virtual void LoadXmlInternal(System.Xml.XmlElement currentElement, IServiceProvider provider)
        {
        }

        protected virtual void SaveXmlInternal(System.Xml.XmlElement myElement, IServiceProvider provider)
        {
        }

        public abstract bool EvaluteAgainst(IEntryFilterData value, bool ignoreCase);
    }
}
