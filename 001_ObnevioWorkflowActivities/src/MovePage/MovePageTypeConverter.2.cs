using Obnevio.Workflow.Activities.CreateEntry;
using System.ComponentModel;

namespace Obnevio.Workflow.Activities.MovePage
{
    /// <summary>
    /// Offers only Move and Copy in the designer.
    /// </summary>
    internal class MovePageTypeConverter : EnumConverter
    {
        public MovePageTypeConverter() : base(typeof(MovePageAction))
        {
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // A new action must also be added here before the designer will offer it.
            MovePageAction[] items = new MovePageAction[] { MovePageAction.Move, MovePageAction.Copy };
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
