using System;

using Obnevio.ComponentModel;

namespace Obnevio.Workflow.Activities.MoveEntry
{
    /// <summary>
    /// Supplies display conversion for the MoveEntryAction values.
    /// </summary>
    public class MoveEntryActionTypeConverter : EnumTypeConverterBase<MoveEntryAction>
    {
        protected override Type Type
        {
            get { return (typeof(MoveEntryAction)); }
        }
    }
}
