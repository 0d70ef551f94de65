using System;
using System.Collections.Generic;
using System.Xml;
using System.Reflection;
using Obnevio.Workflow.BusinessProcess.ComponentModel;

namespace Obnevio.Workflow.BusinessProcess.Filters
{
    /// <summary>
    /// Represents a polymorphic filter consisting of multiple filter conditions (each of any type of filter condition),
    /// where there connection between these filter conditions is either a conjunction or a disjunction.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class CompositeEntryCondition : EntryConditionBase
    {
        /// <summary>
        /// Each flag defaults to false, so a new composite is an un-negated OR of its children.
        /// </summary>
        private bool negated = false;
        private bool conjunction = false;
        private List<EntryConditionBase> entryConditions = new List<EntryConditionBase>();
        /// <summary>
        /// Child elements with this name load as nested composites; any other name is read through
        /// the base "Condition" element name instead.
        /// </summary>
        protected static string XmlElementName = "Composite";

        /// <summary>
        /// Negates the result.
        /// </summary>
        public bool Negated
        {
            get
            {
                return negated;
            }

            set
            {
                negated = value;
            }
        }

        /// <summary>
        /// If true, connect evaluation results with conjunction, otherwise connect with disjunction.
        /// </summary>
        public bool Conjunction
        {
            get
            {
                return conjunction;
            }

            set
            {
                conjunction = value;
            }
        }

        /// <summary>
        /// Gets or sets the list of <see cref="EntryConditionBase" /> that is going to be evaluated by this filter.
        /// </summary>
        public List<EntryConditionBase> EntryConditions
        {
            get
            {
                return this.entryConditions;
            }

            set
            {
                this.entryConditions = value;
            }
        }

        public override EntryConditionType ConditionType
        {
            get
            {
                return EntryConditionType.Composite;
            }
        }

        /// <summary>
        /// An empty or null list writes nothing, so an empty composite does not survive a save and
        /// load round trip.
        /// </summary>
        internal override void SaveXml(System.Xml.XmlElement parentElement, IServiceProvider provider, string name = null)
        {
            if (this.EntryConditions != null && this.EntryConditions.Count > 0)
            {
                // A caller-supplied name replaces "Composite", but LoadXml only recognises nested
                // composites named "Composite".
                var tagName = !string.IsNullOrEmpty(name) ? name : XmlElementName;
                System.Xml.XmlElement myElement = parentElement.AppendElement(tagName);

                myElement.SetAttribute("Conjunction", this.conjunction);
                myElement.SetAttribute("Negated", this.negated);

                foreach (EntryConditionBase singleCondition in this.EntryConditions)
                {
                    // Children are saved with no name, so each one gets its default element name
                    // and LoadXml can tell them apart.
                    singleCondition.SaveXml(myElement, provider);
                }
            }
        }

        /// <summary>
        /// Loaded children are appended to the existing list rather than replacing it, so loading
        /// twice into one instance duplicates its conditions.
        /// </summary>
        internal override void LoadXml(System.Xml.XmlElement compositeElement, IServiceProvider provider)
        {
            if (compositeElement != null)
            {
                // A missing attribute reads as false, matching the field defaults.
                this.conjunction = compositeElement.GetAttributeAsBoolean("Conjunction", false);
                this.negated = compositeElement.GetAttributeAsBoolean("Negated", false);

                foreach (System.Xml.XmlNode childElement in compositeElement.ChildNodes)
                {
                    // Nodes that are not elements, such as text or comments, and elements with any
                    // other name are skipped.
                    if (childElement is System.Xml.XmlElement && childElement.Name == XmlElementName)
                    {
                        CompositeEntryCondition condition = new CompositeEntryCondition();
                        condition.LoadXml(childElement as System.Xml.XmlElement, provider);
                        this.EntryConditions.Add(condition);
                    }
                    else if (childElement is System.Xml.XmlElement && childElement.Name == EntryConditionBase.XmlElementName)
                    {
                        // The Type attribute selects which condition class to create, through the
                        // attribute on the matching enum field.
                        string typeName = childElement.Attributes.GetNamedItem("Type").Value;
                        EntryConditionType conditionType;
                        try
                        {
                            // A missing or unrecognised name falls back to Unknown rather than
                            // stopping the load.
                            conditionType = (EntryConditionType)Enum.Parse(typeof(EntryConditionType), typeName);
                        }
                        catch
                        {
                            conditionType = EntryConditionType.Unknown;
                        }

                        // This yields null when the enum value carries no such attribute, and the
                        // next line then dereferences it.
                        ConditionClassTypeDesignerAttribute typeAttrib = GetEnumValueAttribute<ConditionClassTypeDesignerAttribute>(conditionType);

                        EntryConditionBase newCondition = Activator.CreateInstance(typeAttrib.DesignerTypeName) as EntryConditionBase;
                        // An instance that is not an EntryConditionBase falls back to a name
                        // condition so the element still loads.
                        if (newCondition == null)
                        {
                            newCondition = new EntryNameCondition();
                        }

                        newCondition.LoadXml(childElement as System.Xml.XmlElement, provider);
                        this.EntryConditions.Add(newCondition);
                    }
                }
            }
        }

        /// <summary>
        /// With no children the result is true even when Negated is set.
        /// </summary>
        public override bool EvaluteAgainst(IEntryFilterData value, bool ignoreCase)
        {
            if (entryConditions.Count == 0)
            {
                return true;
            }

            foreach (EntryConditionBase condition in entryConditions)
            {
                // Evaluation stops at the first child that settles the result, so later children
                // are not evaluated at all.
                if (this.Conjunction)
                {
                    // If part of a conjunction
                    if (!condition.EvaluteAgainst(value, ignoreCase))
                    {
                        // If a subpart is not true, the whole thing is false
                        return this.Negated ? true : false;
                    }
                    else
                    {
                        // If a subpart is true, it means we can't make any conclusion:
                        // leave it to future subparts
                    }
                }
                else
                {
                    // If part of a disjunction
                    if (condition.EvaluteAgainst(value, ignoreCase))
                    {
                        // If a subpart is true, the whole thing is true
                        return this.Negated ? false : true;
                    }
                    else
                    {
                        // If a subpart is false, it means we can't make any conclusion:
                        // leave it to future subparts
                    }
                }
            }

            // Reached only when no child settled the result: every child was true for AND, or
            // every child was false for OR.
            if (this.Conjunction)
            {
                // If a conjunction, and all subparts are true, the conjunction is true
                return this.Negated ? false : true;
            }
            else
            {
                // if a disjunction, and all subparts are false, the disjunction is false
                return this.Negated ? true : false;
            }
        }

        /// <summary>
        /// Returns the first attribute of type T on the enum field, or null when there is none.
        /// </summary>
        private T GetEnumValueAttribute<T>(object enumValue)
            where T : Attribute
        {
            if (enumValue == null)
            {
                return null;
            }

            Type enumType = enumValue.GetType();
            T[] attributes = GetEnumValueAttributes<T>(enumType, enumValue);

            if (attributes != null && attributes.Length > 0)
            {
                return attributes[0];
            }
            else
            {
                return null;
            }
        }

        private T[] GetEnumValueAttributes<T>(Type enumType, object enumValue)
        {
            if (enumValue != null)
            {
                // An undefined value falls through to the attributes declared on the enum type
                // itself.
                if (enumType.IsEnum && Enum.IsDefined(enumType, enumValue))
                {
                    string namedValue = Enum.GetName(enumType, enumValue);
                    FieldInfo field = enumType.GetField(namedValue);
                    if (field != null)
                    {
                        return ConvertObjectArrToTArr<T>(field.GetCustomAttributes(typeof(T), false));
                    }
                    else
                    {
                        return new T[0];
                    }
                }
            }

            return this.GetAttributes<T>(enumType, true);
        }

        private T[] GetAttributes<T>(Type type, bool inherit)
        {
            return ConvertObjectArrToTArr<T>(type.GetCustomAttributes(typeof(T), inherit));
        }

        private T[] ConvertObjectArrToTArr<T>(object[] objectArray)
        {
            T[] arrObject = new T[objectArray.Length];

            // CopyTo throws if an element is not a T; GetCustomAttributes with typeof(T) returns
            // only matching items.
            objectArray.CopyTo(arrObject, 0);

            return arrObject;
        }
    }
}
