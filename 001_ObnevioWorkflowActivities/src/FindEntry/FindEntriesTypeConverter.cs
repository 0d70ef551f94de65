/*
 * Gives the enum converter base FindEntriesReturnOptions as the enum type it handles.
 */
using System;
using Obnevio.Workflow;
using Obnevio.ComponentModel;

namespace Obnevio.Workflow.Activities.FindEntry
{
    public class FindEntriesTypeConverter : EnumTypeConverterBase<FindEntriesReturnOptions>
    {
        protected override Type Type
        {
            get { return typeof(FindEntriesReturnOptions); }
        }
    }
}
