using Obnevio.ComponentModel;
using System;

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
    }
}
