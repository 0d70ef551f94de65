using System;
using Obnevio.Serialization;
using Obnevio.Workflow.Activities;
using System.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.ComponentModel;
using Obnevio.Workflow.Conditions;
using Obnevio.Workflow.Activities.Proxies;
namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>
    /// Represents a target entry to query in <see cref="GetEntryPathActivity"/>, <see cref="GetEntryDetailActivity"/>, <see cref="GetEntryListingActivity"/>, 
    /// and <see cref="GetAttributesActivity"/>.
    /// </summary>
    [PrimitiveSerializable()]
    [Serializable]
    public class MultipleEntryTarget : ICloneable
    {
        /// <summary>
        /// Selects how PropertyName is interpreted. StartingEntry ignores the property name.
        /// </summary>
        private MultipleEntryTargetType targetType;
        private string propertyName;

        /// <summary>
        /// Gets and sets the type of target type.
        /// </summary>
        public MultipleEntryTargetType TargetType { get { return targetType; } set { targetType = value; } }

        /// <summary>
        /// Gets and sets the name of the property that holds the target.
        /// </summary>
        public string PropertyName { get { return propertyName; } set { propertyName = value; } }

        /// <summary>
        /// Creates a clone of the <see cref="MultipleEntryTarget"/> object.
        /// </summary>
        /// <returns>A clone of the <see cref="MultipleEntryTarget"/> object.</returns>
        public virtual MultipleEntryTarget Clone()
        {
            // Both members are a value type and an immutable string, so a memberwise copy is
            // independent of the original.
            return (MultipleEntryTarget)this.MemberwiseClone();
        }

        #region ICloneable Members

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion
    }
}
