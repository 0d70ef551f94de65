using System;

namespace Obnevio.ComponentModel
{
    /// <summary>
    /// Names, on an enum value, the type (by assembly-qualified name) that stands for that value, for
    /// example the class that reads and writes one kind of field.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class EnumDesignerAttribute : Attribute
    {
        public EnumDesignerAttribute(string designerTypeName)
        {
            this.DesignerTypeName = designerTypeName;
        }

        public string DesignerTypeName { get; private set; }
    }
}
