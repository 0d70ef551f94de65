using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing.Design;
using System.Workflow.ComponentModel;
using Obnevio.Workflow;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.BusinessProcess;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Activities.BusinessProcess
{
    /// <summary>
    /// Represents an activity proxy which updates a step created in the Business Process.
    /// </summary>
    /// <seealso cref="Obnevio.Workflow.ComponentModel.ActivityProxyEx" />
    public abstract class UpdateStepActivityProxyBase : ActivityProxyEx
    {
        /// <summary>
        /// The property name for the <see cref="StepReference"/> property.
        /// </summary>
        public const string StepReferencePropertyName = "StepReference";

        /// <summary>
        /// The property name for the <see cref="TargetStep"/> property.
        /// </summary>
        public const string TargetStepPropertyName = "TargetStep";

        /// <summary>
        /// The property name for the StepTarget property.
        /// </summary>
        public const string StepTargetPropertyName = "StepTarget";

        /// <summary>
        /// Gets the step reference.
        /// </summary>
        public abstract object StepReference
        {
            get;
        }

        /// <summary>
        /// Gets the options property names related to the proxy.
        /// </summary>
        protected abstract IEnumerable<string> OptionsPropertyNames
        {
            get;
        }

        /// <summary>
        /// Initialize the proxy object.
        /// </summary>
        public UpdateStepActivityProxyBase()
            : base()
        {
            // Both subscriptions are needed so the base delivers display-name and property changes
            // from other activities; the step binding and the options validation rely on them.
            SubscribeToAnyActivityDisplayNameChanged = true;
            SubscribeToAnyActivityPropertyChanged = true;
        }

        /// <summary>
        /// Gets the target step name
        /// </summary>
        [Browsable(false)]
        protected virtual string TargetStep
        {
            get
            {
                ActivityBindingProxy binding = GetBinding(StepReferencePropertyName);
                if (binding != null)
                {
                    // Bound to a specific activity
                    if (binding.BoundActivityProxy == null)
                    {
                        // A binding can name an activity without holding its proxy, so the stored
                        // activity value is returned as the name.
                        return binding.BoundActivity;
                    }

                    // Bound to an activity in this process
                    return binding.BoundActivityProxy.DisplayName;
                }

                // An unbound step reference gives an empty name, never null.
                return string.Empty;
            }
        }

        /// <summary>
        /// Initialize the activity proxy.
        /// </summary>
        /// <param name="workflow">The workflow proxy that owns this activity proxy.</param>
        public override void Initialize(IWorkflow workflow)
        {
            base.Initialize(workflow);
            // Selects the step only after base initialization, because the selection reads the
            // root activity and the parent chain.
            AutoSelectStepActivity(Parent);
        }

        /// <summary>
        /// Gets a listing of all property names.
        /// </summary>
        /// <returns>A set of the property names.</returns>
        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            List<string> props = new List<string>(base.GetPropertyNames());
            props.Add(StepReferencePropertyName);
            return props.AsReadOnly();
        }

        /// <summary>
        /// Update the target step activity when the parent is changed
        /// </summary>
        /// <param name="previousParent">The previous parent</param>
        /// <param name="newParent">The new parent</param>
        protected override void OnParentChanged(ICompositeActivityProxyEx previousParent, ICompositeActivityProxyEx newParent)
        {
            base.OnParentChanged(previousParent, newParent);
            // Parent is initialized first. Activity proxy is created later
            if (IsInitialized)
            {
                AutoSelectStepActivity(newParent);
            }
        }

        /// <summary>
        /// Selects the step activity to update.
        /// </summary>
        /// <param name="parent">Parent to search for step activities in</param>
        protected void AutoSelectStepActivity(ICompositeActivityProxyEx parent)
        {
            // No step can be selected until the proxy is attached to a tree that has a root, so a
            // detached proxy keeps its current binding.
            if (parent != null && parent.RootActivity != null)
            {
                List<EntityStepActivityProxy> ancestors = GetAncestorStepActivities(parent);

                // With exactly one enclosing step the choice is unambiguous, so it is bound
                // automatically, replacing any earlier binding.
                if (ancestors.Count == 1)
                {
                    ActivityBindingProxy binding = new ActivityBindingProxy();
                    binding.BoundActivityProxy = ancestors[0];
                    binding.BoundProperty = StepReferencePropertyName;
                    SetBinding(StepReferencePropertyName, binding);
                }
                else if (ancestors.Count == 0)
                {
                    // Outside every step there is nothing valid to point at, so the binding is
                    // cleared; validation then reports that the activity must sit inside a step.
                    SetBinding(StepReferencePropertyName, null);
                }
                else
                {
                    // With several enclosing steps the user's choice is kept while it is still an
                    // ancestor, and cleared once a move leaves it outside.
                    ActivityBindingProxy binding = GetBinding(StepReferencePropertyName);
                    // The cast yields null for a binding without a proxy, and Contains(null) is
                    // false, so such a binding is cleared here.
                    if (binding != null && !ancestors.Contains(binding.BoundActivityProxy as EntityStepActivityProxy))
                    {
                        SetBinding(StepReferencePropertyName, null);
                    }
                }

                // Refreshes the step property in the designer after every pass, even when the
                // binding did not change.
                NotifyPropertyRefresh(StepReferencePropertyName, true, false, false);
            }
        }

        /// <summary>
        /// Called when the value of a property has changed.
        /// </summary>
        /// <param name="property">the name of the property that was changed</param>
        /// <param name="oldValue">the previous value of the property</param>
        /// <param name="newValue">the new property value</param>
        protected override void OnPropertyChanged(string property, object oldValue, object newValue)
        {
            base.OnPropertyChanged(property, oldValue, newValue);

            // Both a direct value change and a binding change on the step reference can make the
            // options valid or invalid, so both trigger revalidation.
            if (property == StepReferencePropertyName || property == string.Format("BindingChanged: {0}", StepReferencePropertyName))
            {
                foreach (var propertyName in OptionsPropertyNames)
                {
                    RefreshPropertyValidationErrors(propertyName);
                    NotifyPropertyRefresh(propertyName, false, true, false);
                }
            }
        }

        ///<summary>
        ///Called to validate the value of a property.
        ///</summary>
        ///<param name="propertyName">the name of the property.</param>
        ///<param name="collection">the validation errors collection to add any validation errors to.</param>
        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            base.ValidateProperty(propertyName, collection);

            if (propertyName == StepReferencePropertyName)
            {
                ActivityBindingProxy binding = GetBinding(StepReferencePropertyName);
                // The parent chain is read again on every call because the activity may have moved
                // since the binding was set.
                List<EntityStepActivityProxy> ancestors = GetAncestorStepActivities(Parent);

                // A missing binding and a binding to something other than a step are handled
                // alike; the message depends only on whether any enclosing step exists.
                if (binding == null || !(binding.BoundActivityProxy is EntityStepActivityProxy))
                {
                    if (ancestors.Count == 0)
                    {
                        collection.AddError(Obnevio.Workflow.ActivityWarnings.MustBeInsideStepActivity);
                    }
                    else
                    {
                        collection.AddError(ActivityWarnings.StepActivityNotSpecified);
                    }
                }
                else if (!ancestors.Contains((EntityStepActivityProxy)binding.BoundActivityProxy))
                {
                    collection.AddError(Obnevio.Workflow.ActivityWarnings.MustBeContainedByStepActivity);
                }
                else
                {
                    // Run through standard binding validation
                    var stepReferenceErrors =
                        ActivityBindingUtil.ValidateBindings((ISupportBindingValidation)this, propertyName, ActivityBindingUtil.BindingTypeForValidationMessage.ProcessStep);

                    collection.AddErrors(stepReferenceErrors);
                }
            }
        }

        /// <summary>
        /// Gets the .NET type of the property value that is being retrieved from the binding.
        /// </summary>
        /// <param name="publisher">a supplied service for resolving types</param>
        /// <param name="property">the name of the property</param>
        /// <param name="binding">the binding we are determining the type of</param>
        /// <returns>the type of the property value or null if the publisher can't resolve the type.</returns>
        protected override Type GetBindingPropertyType(IWorkflowProxyPublisher publisher, string property, ActivityBindingProxy binding)
        {
            if (property == StepReferencePropertyName)
            {
                return typeof(BusinessProcessStepReference);
            }
            else
            {
                return base.GetBindingPropertyType(publisher, property, binding);
            }
        }

        /// <summary>
        /// Handle an activity property changed event.
        /// </summary>
        protected override void OnAnyActivityPropertyChanged(IActivityProxyEx activity, Obnevio.Workflow.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only a change to the business-process options on the root matters, because disabling
            // them must surface as a validation error here.
            if (activity == RootActivity && activity is ISupportBusinessProcessOptions)
            {
                ISupportBusinessProcessOptions businessProcessRoot = activity as ISupportBusinessProcessOptions;
                if (businessProcessRoot.OptionsPropertyName == e.PropertyName)
                {
                    RefreshOtherValidationErrors();
                }
            }
        }

        /// <summary>
        /// Called when any activity within the proxy's workflow has its Display Name modified.
        /// </summary>
        /// <param name="activity">the activity whose Display Name has been modified</param>
        /// <param name="e">the changed event arguments that give the old and new values.</param>
        protected override void OnAnyActivityDisplayNameChanged(IActivityProxyEx activity, ChangedEventArgs<string> e)
        {
            ActivityBindingProxy binding = GetBinding(StepReferencePropertyName);

            // The summary shows the step's display name, so a rename of the bound step has to
            // refresh both the property and the summary.
            if (binding != null && binding.BoundActivityProxy == activity)
            {
                NotifyPropertyRefresh(StepReferencePropertyName, true, false, false);
                Description.RefreshSummary();
            }

            base.OnAnyActivityDisplayNameChanged(activity, e);
        }

        /// <summary>
        /// Gets all ancestors which are <see cref="EntityStepActivityProxy"/>s of this proxy.
        /// </summary>
        private List<EntityStepActivityProxy> GetAncestorStepActivities(ICompositeActivityProxyEx parent)
        {
            // Collects from the nearest parent outward to the root, so nested steps come first; an
            // empty list means the activity is inside no step.
            List<EntityStepActivityProxy> ancestors = new List<EntityStepActivityProxy>();

            while (parent != null)
            {
                if (parent is EntityStepActivityProxy)
                {
                    ancestors.Add(parent as EntityStepActivityProxy);
                }

                parent = parent.Parent;
            }

            return ancestors;
        }
    }
}
