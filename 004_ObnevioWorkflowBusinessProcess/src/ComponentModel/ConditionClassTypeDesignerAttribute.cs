using Obnevio.Workflow.BusinessProcess.Filters;
using System;

namespace Obnevio.Workflow.BusinessProcess.ComponentModel
{
    /// <summary>
    /// Maps an EntryCondition derived class to a specified designer class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class ConditionClassTypeDesignerAttribute : Attribute
    {
        /// <summary>
        /// Associates an EntryCondition type with a specific designer het type.
        /// </summary>
        /// <param name="designerType">Designer class for the specified typ</param>
        /// <param name="baseType">Entry condition base type</param>
        public ConditionClassTypeDesignerAttribute(Type designerType, Type baseType)
        {
            this.baseType = baseType;
            this.designerType = designerType;
        }

        public Type BaseTypeName
        {
            get
            {
                return this.baseType;
            }
        }

        /// <summary>
        /// Despite the name, this returns a Type object, not a name.
        /// </summary>
        public Type DesignerTypeName
        {
            get
            {
                return this.designerType;
            }
        }

        private Type baseType;
        private Type designerType;
    }
}
