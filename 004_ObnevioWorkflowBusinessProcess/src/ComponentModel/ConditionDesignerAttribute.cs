/*
 * Attribute for fields, allowed several times on one field, that pairs a designer type with a base
 * type and keeps both as strings. The overloads that take a Type store its assembly-qualified
 * name, so BaseTypeName and DesignerTypeName return strings whichever constructor built the
 * attribute.
 */
using System;

namespace Obnevio.Workflow.BusinessProcess.ComponentModel
{
    /// <summary>
    /// Maps an EntryCondition derived class to a specified designer class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class ConditionDesignerAttribute : Attribute
    {
        public ConditionDesignerAttribute(String designerType, String baseType)
        {
            this.baseType = baseType;
            this.designerType = designerType;
        }

        public ConditionDesignerAttribute(Type designerType, Type baseType)
        {
            // AssemblyQualifiedName is read directly, so a null Type argument throws
            // NullReferenceException, while the string overload stores null as given.
            this.baseType = baseType.AssemblyQualifiedName;
            this.designerType = designerType.AssemblyQualifiedName;
        }

        public ConditionDesignerAttribute(String designerType, Type baseType)
        {
            this.baseType = baseType.AssemblyQualifiedName;
            this.designerType = designerType;
        }

        public String BaseTypeName
        {
            get
            {
                return this.baseType;
            }
        }

        public String DesignerTypeName
        {
            get
            {
                return this.designerType;
            }
        }

        private String baseType;
        private String designerType;
    }
}
