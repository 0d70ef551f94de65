/*
 * Tests one named metadata field. It fetches the field's value from MetadataFilterData, flattens
 * it into a list, and hands it, together with the condition's Value, to the evaluator chosen for
 * the field's declared type. The field name and type name are stored as XML attributes alongside
 * what the base class saves.
 */
using System;
using System.Collections.Generic;
using BP = Obnevio.Workflow.BusinessProcess;
using System.Xml;
using Obnevio.Workflow.BusinessProcess.Filters.FieldEvaluators;

namespace Obnevio.Workflow.BusinessProcess.Filters
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class MetadataFieldCondition : EntryConditionBase
    {
        public override EntryConditionType ConditionType
        {
            get { return EntryConditionType.Field; }
        }

        public string FieldName { get; set; }

        public string FieldTypeName { get; set; }

        /// <summary>
        /// Parses FieldTypeName case-sensitively, and an empty name or a non-member falls back to
        /// String, so "Numeric" gives Numeric but "numeric" gives String.
        /// </summary>
        public MetadataFieldType FieldType
        {
            get
            {
                if (!string.IsNullOrEmpty(FieldTypeName))
                {
                    try
                    {
                        return (MetadataFieldType)Enum.Parse(typeof(MetadataFieldType), FieldTypeName);
                    }
                    catch { }
                }

                return MetadataFieldType.String;
            }
        }

        /// <summary>
        /// A collection contributes each of its items and any other non-null value contributes one
        /// item, so a missing field gives an empty list; a string is not an ICollection and stays a
        /// single item.
        /// </summary>
        public override bool EvaluteAgainst(IEntryFilterData value, bool ignoreCase)
        {
            if (!string.IsNullOrEmpty(FieldName) && value is MetadataFilterData)
            {
                MetadataFilterData data = (MetadataFilterData)value;
                object fieldValue = data.GetFieldValue(FieldName);
                Obnevio.Workflow.BusinessProcess.Filters.FieldEvaluators.FieldEvaluator evaluator = Obnevio.Workflow.BusinessProcess.Filters.FieldEvaluators.FieldEvaluator.CreateEvaluator(FieldName, FieldType);
                if (evaluator != null)
                {
                    List<object> conditionValues = new List<object>();
                    // A null Value leaves the right-hand list empty, which Evaluate treats as an
                    // empty side.
                    if (Value != null)
                    {
                        conditionValues.Add(Value);
                    }

                    List<object> fieldValues = new List<object>();
                    if (fieldValue is System.Collections.ICollection)
                    {
                        foreach (object v in (System.Collections.ICollection)fieldValue)
                        {
                            fieldValues.Add(v);
                        }
                    }
                    else if (fieldValue != null)
                    {
                        fieldValues.Add(fieldValue);
                    }

                    return evaluator.Evaluate(this.Operator, fieldValues, conditionValues);
                }

                return false;
            }
            else
            {
                // Without a field name, or for entry data that is not MetadataFilterData, the
                // field counts as absent and only IsEmpty passes.
                return this.Operator == EntryConditionOperator.IsEmpty;
            }
        }

        /// <summary>
        /// Missing attributes read as empty strings, in which case FieldType reports String.
        /// </summary>
        protected override void LoadXmlInternal(XmlElement currentElement, IServiceProvider provider)
        {
            base.LoadXmlInternal(currentElement, provider);
            this.FieldTypeName = currentElement.GetAttribute("FieldType");
            this.FieldName = currentElement.GetAttribute("FieldName");
        }

        protected override void SaveXmlInternal(XmlElement myElement, IServiceProvider provider)
        {
            base.SaveXmlInternal(myElement, provider);
            myElement.SetAttribute("FieldType", FieldTypeName);
            myElement.SetAttribute("FieldName", FieldName);
        }
    }
}
