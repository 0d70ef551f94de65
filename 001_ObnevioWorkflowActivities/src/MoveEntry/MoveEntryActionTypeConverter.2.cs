using Obnevio.Workflow.Activities.CreateEntry;
using System.ComponentModel;

namespace Obnevio.Workflow.Activities.MoveEntry
{
    /// <summary>
    /// Limits the designer list to the three defined actions.
    /// </summary>
    internal class MoveEntryActionTypeConverter : EnumConverter
    {
        public MoveEntryActionTypeConverter() : base(typeof(MoveEntryAction))
        {
        }

        public override TypeConverter.StandardValuesCollection GetStandardValues(System.ComponentModel.ITypeDescriptorContext context)
        {
            // A new action must also be added here before the designer will offer it.
            MoveEntryAction[] items = new MoveEntryAction[] { MoveEntryAction.Move, MoveEntryAction.Copy, MoveEntryAction.CreateShortcut };
            return new StandardValuesCollection(items);
        }

        /// <summary>
        /// Returning true makes the list exclusive, so values outside it cannot be typed in.
        /// </summary>
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }
    }
}
