using System;

using Obnevio.ComponentModel;

namespace Obnevio.Workflow.Activities.MovePage
{
    /// <summary>
    /// Enum converter for MovePageAction values.
    /// </summary>
    public class MovePageTypeConverter : EnumTypeConverterBase<MovePageAction>
    {
        protected override Type Type
        {
            get { return typeof(MovePageAction); }
        }
    }
}
