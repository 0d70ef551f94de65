/*
 * Limits the MoveEntryAction values that property editors offer to Move, Copy and CreateShortcut,
 * listed in that order.
 */
using System;
using System.ComponentModel;

using Obnevio.ComponentModel;

namespace Obnevio.Workflow.Activities.MoveEntry
{
    public class MoveEntryActionTypeConverter : EnumTypeConverterBase<MoveEntryAction>
    {
        protected override Type Type
        {
            get { return (typeof(MoveEntryAction)); }
        }

        public override TypeConverter.StandardValuesCollection GetStandardValues(System.ComponentModel.ITypeDescriptorContext context)
        {
            MoveEntryAction[] items = new MoveEntryAction[] { MoveEntryAction.Move, MoveEntryAction.Copy, MoveEntryAction.CreateShortcut };
            return new StandardValuesCollection(items);
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            // Returning true marks the list as exclusive, so a value outside these three is not
            // offered as free text.
            return true;
        }
    }
}
