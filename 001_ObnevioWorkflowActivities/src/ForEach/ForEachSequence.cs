/*
 * A sequence activity whose CurrentItem dependency property holds the item of each iteration;
 * GeneralForEachActivity redirects CurrentItem_{Token} binding paths to this property by its name.
 */
using System.Workflow.Activities;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Serialization;

namespace Obnevio.Workflow.Activities.ForEach
{
    public class ForEachSequence : SequenceActivity
    {
        #region Properties

        public const string CurrentItemPropertyName = "CurrentItem";
        public static DependencyProperty CurrentItemProperty;

        #endregion

        static ForEachSequence()
        {
            // Registered once, when the type is first used, so that every instance shares the same
            // property key.
            CurrentItemProperty = DependencyProperty.Register(CurrentItemPropertyName,
                typeof(object), typeof(ForEachSequence));
        }

        public object CurrentItem
        {
            get { return GetValue(CurrentItemProperty); }
            set { SetValue(CurrentItemProperty, value); }
        }
    }
}
