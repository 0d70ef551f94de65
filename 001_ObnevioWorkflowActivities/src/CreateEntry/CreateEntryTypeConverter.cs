/*
 * Converts the EntryCreateType enum to and from its string symbols through the base class, and
 * limits the choices offered to Folder and Document.
 */
using Obnevio.ComponentModel;
using System;
using System.ComponentModel;

namespace Obnevio.Workflow.Activities.CreateEntry
{
    /// <summary>
    /// CreateEntryType enum to string symbols converter.
    /// </summary>
    public class CreateEntryTypeConverter : EnumTypeConverterBase<EntryCreateType>
    {
        /// <summary>
        /// CreateEntryType Type.
        /// </summary>
        protected override Type Type
        {
            get
            {
                return typeof(EntryCreateType);
            }
        }

        public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // Only these two values are offered, in this order.
            return new StandardValuesCollection(new EntryCreateType[] { EntryCreateType.Folder, EntryCreateType.Document });
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            // Returning true makes the list exclusive, so an editor accepts no values outside it.
            return true;
        }
    }
}
