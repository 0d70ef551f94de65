/*
 * Extension helpers that classify form field types and filter form process attributes down to
 * those a posting editor can offer. ObnevioFormAttributeType is an alias of FormFieldType, so both
 * names refer to one enum.
 */
using Obnevio.Workflow.Objects;
using Obnevio.Workflow.Objects.Forms;
using ObnevioFormAttributeType = Obnevio.Workflow.Activities.Forms.FormFieldType;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obnevio.Workflow.Activities.Forms
{
    public static class FormAttributeExtensions
    {
        /// <summary>
        /// Only Table and Collection fields produce no tokens; this simply delegates to
        /// IsCollectionAttribute.
        /// </summary>
        public static bool ProducesNoTokens(this FormFieldType type)
        {
            return type.IsCollectionAttribute();
        }

        public static bool IsCollectionAttribute(this FormFieldType type)
        {
            return type == FormFieldType.Table || type == FormFieldType.Collection;
        }

        /// <summary>
        /// With forPosting false, the input sequence is returned as is. With true, Unknown,
        /// Transaction and Group fields, and any with a null or empty MemberPath, are dropped.
        /// Filtering is deferred until the result is enumerated.
        /// </summary>
        public static IEnumerable<ObnevioFormProcessAttribute> WhereFieldsAreSelectableInEditor(this IEnumerable<ObnevioFormProcessAttribute> attributes, bool forPosting)
        {
            if (forPosting)
            {
                attributes = attributes.Where(attr => attr.FieldType != ObnevioFormAttributeType.Unknown &&
                    attr.FieldType != ObnevioFormAttributeType.Transaction &&
                    attr.FieldType != ObnevioFormAttributeType.Group &&
                    !String.IsNullOrEmpty(attr.MemberPath));
                    
            }
            return attributes;
        }

        /// <summary>
        /// Applies the same type filter as WhereFieldsAreSelectableInEditor but without the
        /// MemberPath requirement.
        /// </summary>
        public static IEnumerable<ObnevioFormProcessAttribute> WhereFieldsAreSelectableTypes(this IEnumerable<ObnevioFormProcessAttribute> attributes, bool forPosting)
        {
            if (forPosting)
            {
                attributes = attributes.Where(attr => attr.FieldType != ObnevioFormAttributeType.Unknown &&
                    attr.FieldType != ObnevioFormAttributeType.Transaction &&
                    attr.FieldType != ObnevioFormAttributeType.Group);
            }
            return attributes;
        }
    }
}
