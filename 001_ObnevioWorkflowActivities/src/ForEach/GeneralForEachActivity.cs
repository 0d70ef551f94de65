using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Workflow.Activities;
using System.Workflow.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Common;
using System.Workflow.Runtime;

namespace Obnevio.Workflow.Activities.ForEach
{
    /// <summary>
    /// GeneralForEachActivity is the runtime component that provides the iterating behavior of the ForEach* family of activities.
    /// The iteration behavior is delegated to the IForEachRuntimeController given by ControllerType.
    /// </summary>
    public class GeneralForEachActivity : ForEachActivityBase, ICustomTokenActivity
    {
        /// <summary>
        /// The name of the ControllerType dependency property.
        /// </summary>
        public const string ControllerTypePropertyName = "ControllerType";
        /// <summary>
        /// The name of the Controller dependency property.
        /// </summary>
        public const string ControllerPropertyName = "Controller";

        /// <summary>
        /// Gets or sets the DependencyProperty that stores the ControllerType for this ForEachActivity.
        /// </summary>
        public static DependencyProperty ControllerTypeProperty;
        /// <summary>
        /// Gets or sets the DependencyProperty that stores a reference to the IForEachRuntimeController used by this ForEachActivity.
        /// </summary>
        public static DependencyProperty ControllerProperty;

        /// <summary>
        /// Controller is NonSerialized and recreated from ControllerType on each load;
        /// ControllerType is Metadata, fixed at design time.
        /// </summary>
        static GeneralForEachActivity()
        {
            ControllerProperty = DependencyProperty.Register(ControllerPropertyName,
                typeof(IForEachRuntimeController), typeof(GeneralForEachActivity),
                new PropertyMetadata(DependencyPropertyOptions.NonSerialized));

            ControllerTypeProperty = DependencyProperty.Register(ControllerTypePropertyName,
                typeof(Type), typeof(GeneralForEachActivity),
                new PropertyMetadata(DependencyPropertyOptions.Metadata));
        }

        /// <summary>
        /// Gets the type of controller used by this custom ForEach
        /// </summary>
        public Type ControllerType
        {
            get
            {
                return (Type)GetValue(ControllerTypeProperty);
            }
            set
            {
                SetValue(ControllerTypeProperty, value);
            }
        }

        /// <summary>
        /// Gets the IForEachRuntimeController that will be used to determine the behavior of
        /// the iteration execution of this ForEach instance
        /// </summary>
        protected IForEachRuntimeController Controller
        {
            get { return (IForEachRuntimeController)GetValue(ControllerProperty); }
            set { SetValue(ControllerProperty, value); }
        }

        #region ICustomTokenActivity Members

        /// <summary>
        /// Always false; CurrentItem_{Token} values come only through ModifyBindingPath.
        /// </summary>
        bool ICustomTokenActivity.TryGetTokenValue(TokenParserMatch match, out object value)
        {
            // No token values are supplied here; CurrentItem_{Token} is redirected instead.
            // See ModifyBindingPath for our dynamic token implementation
            value = null;
            return false;
        }

        /// <summary>
        /// Mungin around with the activity binding path to do our dynamic token implementation.
        /// `CurrentItem_{Token}`, where `Token` is a dynamic token of the activity bound on CurrentItem, will become
        /// `(ForEachName.CurrentItem.Token)` and be replaced with the value at that path
        /// </summary>
        bool ICustomTokenActivity.ModifyBindingPath(TokenParserMatch token, RuntimeTokenBindingPath path)
        {
            // Only the controller decides which names are dynamic tokens; without a controller or
            // a DynamicActivity the path is left as is.
            if (Controller != null && Controller.IsDynamicToken(this, path.ActivityPropertyWithoutIndex))
            {
                System.Workflow.ComponentModel.Activity dynamicActivity = DynamicActivity;
                if (dynamicActivity != null)
                {
                    // Swapping out the first part of the token with `{ForEachName}.{CurrentItem}`
                    path.ActivityName = dynamicActivity.Name;
                    // Swapping out the last part of the token (the token type, e.g. CurrentItem_CurrentDirectoryPath to CurrentDirectoryPath)
                    path.ChangeActivityProperty(ForEachSequence.CurrentItemPropertyName, true);
                    return true;
                }
            }
            return false;
        }

        #endregion

        protected override void OnActivityExecutionContextLoad(IServiceProvider provider)
        {
            // Create an IForEachRuntimeController based on ControllerType, and store it in the Controller property
            Type entryControllerType = ControllerType;
            // ControllerType must name a type with a public parameterless constructor that
            // implements IForEachRuntimeController, or this throws; it must run before the base
            // load.
            IForEachRuntimeController controller = (IForEachRuntimeController)Activator.CreateInstance(entryControllerType);
            Controller = controller;
            // This must be called last because the dependency properties are instantiated here.
            base.OnActivityExecutionContextLoad(provider);
        }

        /// <summary>
        /// Assumes Controller was set on load; a null Controller throws here.
        /// </summary>
        protected override void OnClosed(IServiceProvider provider)
        {
            // Clear out all runtime properties used by this activity, and the controller itself.
            DependencyProperty runtimeProperty = Controller.RuntimeProperty;
            if (runtimeProperty != null)
            {
                RemoveProperty(runtimeProperty);
            }
            RemoveProperty(ControllerProperty);
            base.OnClosed(provider);
        }

        /// <summary>
        /// Determines whether the current item in the list is still valid and should be processed.
        /// </summary>
        protected internal override bool ShouldExecute(ActivityExecutionContext context, ref int currentIteration, List<Exception> exceptions)
        {
            // All iteration rules live in the controller; this class only hands it the collection.
            return Controller.ShouldExecute(Collection, context, ref currentIteration, exceptions);
        }

        /// <summary>
        /// Gets the current item from the list based on the controller type being processed and the current iteration.
        /// </summary>
        protected internal override object GetCurrentItem(ActivityExecutionContext executionContext, int currentIteration)
        {
            return Controller.GetCurrentItem(Collection, executionContext, currentIteration);
        }
    }
}
