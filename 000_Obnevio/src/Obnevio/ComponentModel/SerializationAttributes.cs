using System;

namespace Obnevio.ComponentModel
{
    /// <summary>
    /// Marks a type whose public read/write properties are written and read as plain values
    /// (elements named after the properties) by the property serializer.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface, Inherited = true)]
    public class PrimitiveSerializableAttribute : Attribute
    {
    }

    /// <summary>
    /// Marks a type that the object serializer may write member by member when it does not
    /// serialize itself.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface, Inherited = true)]
    public class MemberwiseSerializableAttribute : Attribute
    {
    }

    /// <summary>
    /// On a property of a <see cref="PrimitiveSerializableAttribute"/> type: false leaves the
    /// property out of the primitive serialization.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class PrimitiveSerializationVisbilityAttribute : Attribute
    {
        public PrimitiveSerializationVisbilityAttribute(bool visible)
        {
            this.Visible = visible;
        }

        public bool Visible { get; private set; }
    }
}
