using Obnevio.RepositoryAccess;
using System.ComponentModel;

namespace Obnevio.Workflow.Activities.CreateEntry
{
    /// <summary>
    /// Limits the designer drop-down to Folder and Document, which hides None.
    /// </summary>
    internal class CreateEntryTypeConverter : EnumConverter
    {
        public CreateEntryTypeConverter() : base(typeof(EntryCreateType))
        {
        }

        public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new StandardValuesCollection(new EntryCreateType[] { EntryCreateType.Folder, EntryCreateType.Document });
        }

        /// <summary>
        /// Returning true makes the list exclusive, so the user cannot type a value outside it.
        /// </summary>
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }
    }
}
