/*
 * Tests whether a named tag is set on the entry: Equals passes when the tag is set and
 * DoesNotEqual when it is not. The tag name is saved as a Tag attribute alongside the base
 * attributes.
 */
using System;
using BP = Obnevio.Workflow.BusinessProcess;
using System.Xml;

namespace Obnevio.Workflow.BusinessProcess.Filters
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class MetadataTagCondition : EntryConditionBase
    {
        public override EntryConditionType ConditionType
        {
            get { return EntryConditionType.Tag; }
        }

        public string TagName { get; set; }

        /// <summary>
        /// Any operator other than Equals or DoesNotEqual always fails here.
        /// </summary>
        public override bool EvaluteAgainst(IEntryFilterData value, bool ignoreCase)
        {
            if (!string.IsNullOrEmpty(TagName) && value is MetadataFilterData)
            {
                MetadataFilterData data = (MetadataFilterData)value;

                bool tagSet = data.IsTagSet(TagName);
                if (tagSet && Operator == EntryConditionOperator.Equals ||
                    !tagSet && Operator == EntryConditionOperator.DoesNotEqual)
                {
                    return true;
                }

                return false;
            }
            else
            {
                // A missing tag name, or data that is not MetadataFilterData, is treated as an
                // unset tag, so only DoesNotEqual passes.
                return Operator == EntryConditionOperator.DoesNotEqual;
            }
        }

        protected override void LoadXmlInternal(XmlElement currentElement, IServiceProvider provider)
        {
            base.LoadXmlInternal(currentElement, provider);
            // A missing Tag attribute gives an empty name, which later evaluates as an unset tag.
            this.TagName = currentElement.GetAttribute("Tag");
        }

        protected override void SaveXmlInternal(XmlElement myElement, IServiceProvider provider)
        {
            base.SaveXmlInternal(myElement, provider);
            myElement.SetAttribute("Tag", TagName);
        }
    }
}
