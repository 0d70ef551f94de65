/*
 * Limits the designer's choice of MovePageAction to exactly Move and Copy, in that order.
 * Returning true from GetStandardValuesExclusive means no value outside that list may be entered.
 */
using System;
using System.ComponentModel;

using Obnevio.ComponentModel;

namespace Obnevio.Workflow.Activities.MovePage
{
    public class MovePageTypeConverter : EnumTypeConverterBase<MovePageAction>
    {
        protected override Type Type
        {
            get { return typeof(MovePageAction); }
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            MovePageAction[] items = new MovePageAction[] { MovePageAction.Move, MovePageAction.Copy };
            return new StandardValuesCollection(items);
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }
    }
}
