/*
 * Designer-side proxy for the delete-annotation activity. The annotation to delete is never stored
 * as a value; the Annotation getter returns null, and the real reference is the activity binding
 * registered under that property name. AnnotationTarget derives a display text from that binding
 * for the combined summary. Validation requires that binding to exist. The constructor subscribes
 * to display-name changes of every activity so the summary can refresh when the bound activity is
 * renamed.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;

using Obnevio.ComponentModel;
using Obnevio.Workflow.UI;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Activities.Proxies;


namespace Obnevio.Workflow.Activities.Annotations
{
    /// <summary>
    /// A proxy of the DeleteAnnotationActivity Activity.
    /// </summary>
    /// <remarks>
    /// This proxy implements support for XML serialization, and has no XML
    /// schema as the schema defaults to the schema of the underlying
    /// activity type.
    /// </remarks>
    [ProxyFor(typeof(DeleteAnnotationActivity))]
    [CommonWorkflowCategory("CategoryObnevio")]
    [HelpTopic(@"Delete Annotation")]
    [DesignerVisible(true)]
    [DefaultProperty("Annotation")]
    [CombinedPropertiesSummary("ProfileId", "AnnotationTarget")]
    [SRDescription("DeleteAnnotationActivity_Desc")]
    [SRDisplayName("DeleteAnnotationActivity_Name")]
    [SRBitmap("DeleteAnnotation")]
    public sealed class DeleteAnnotationProxy : ProfileActivityProxy,
        ISupportBindingValidation
    {
        private const string AnnotationPropertyName = "Annotation";
        private const string AnnotationTargetPropertyName = "AnnotationTarget";

        public DeleteAnnotationProxy()
        {
            // This subscription makes OnAnyActivityDisplayNameChanged below get called.
            SubscribeToAnyActivityDisplayNameChanged = true;
        }

        #region Properties

        /// <summary>
        /// The annotation to delete.
        /// </summary>
        [SRDisplayName("DeleteAnnotation_Annotation_Name")]
        [BindingTarget(true)]
        [SRBindingProperties(
            AnnotationPropertyName,
            true, "AnnotationNotSelected",
            true, "SelectAnAnnotation",
            true,
            HelpTopic = "Resources\\Activities\\Delete Annotation",
            TextFormat = "({0})")]
        [EditControl(typeof(BindingEditControl), new object[] { typeof(AnnotationInformation) }, false)]
        public AnnotationInformation Annotation
        {
            // Binding target only: the value lives in the binding obtained through GetBinding.
            get { return null; } // this is a binding target
        }

        #endregion

        [Browsable(false)]
        public string AnnotationTarget
        {
            get
            {
                // With no binding this returns an empty string. When the binding has no proxy
                // object, it returns the stored BoundActivity text; otherwise it returns the bound
                // proxy's current display name.
                ActivityBindingProxy proxy = GetBinding(AnnotationPropertyName);
                if (proxy != null) 
                {
                    if (proxy.BoundActivityProxy == null)
                        return proxy.BoundActivity;
                    else
                        return proxy.BoundActivityProxy.DisplayName;
                }
                return string.Empty;
            }
        }

        #region ISupportBindingValidation Members

        public string[] GetPropertiesWithBindingsToValidate()
        {
            // Annotation is the only property whose bindings need validating.
            return new string[] { AnnotationPropertyName };
        }

        public ActivityBindingProxy[] GetBindings(string property)
        {
            if( property == AnnotationPropertyName )
            {
                // When no binding is set, the returned array holds a single null element.
                ActivityBindingProxy binding = GetBinding(property);
                return new ActivityBindingProxy[] { binding };
            }

            return null;
        }

        public Type[] GetBindingTypes(string property)
        {
            // Any other property name gets null, as in GetBindings.
            if( property == AnnotationPropertyName )
                return new Type[] { typeof(AnnotationInformation) };

            return null;
        }

        #endregion

        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            List<string> propertyNames = new List<string>(base.GetPropertyNames());

            // Only Annotation is listed; AnnotationTarget is answered by GetProperty but is not
            // part of this list.
            propertyNames.Add(AnnotationPropertyName);

            return propertyNames.AsReadOnly();
        }

        public override object GetProperty(string propertyName)
        {
            // AnnotationTarget is computed on each request from the current binding.
            if (propertyName == AnnotationTargetPropertyName)
                return AnnotationTarget;

            return base.GetProperty(propertyName);
        }


        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            if (propertyName == AnnotationPropertyName)
            {
                // A missing binding is reported as an error. An existing one is checked by
                // ActivityBindingUtil, whose messages are all added.
                if (GetBinding(AnnotationPropertyName) == null)
                {
                    collection.AddError(
                        ActivityWarnings.NoAnnotationHasBeenSpecified);
                }
                else
                {
                    IEnumerable<string> validationMessages =
                        ActivityBindingUtil.ValidateBindings(
                            this,
                            propertyName,
                            ActivityBindingUtil.BindingTypeForValidationMessage.Boolean);

                    collection.AddErrors(validationMessages);
                }
            }

            // The base validation runs for every property name, including Annotation.
            base.ValidateProperty(propertyName, collection);
        }

        protected override void OnAnyActivityDisplayNameChanged(IActivityProxyEx activity, ChangedEventArgs<string> e)
        {
            ActivityBindingProxy annotationBinding = GetBinding(AnnotationPropertyName);
            // Reacts only when the renamed activity is the same proxy instance the annotation
            // binding points at; renames of any other activity change nothing here.
            if (annotationBinding != null && annotationBinding.BoundActivityProxy == activity)
            {
                // The property browser is refreshed, the root summary is not, and no refresh is
                // forced. The description summary is updated separately afterwards.
                NotifyPropertyRefresh(
                    AnnotationPropertyName,
                    true,   // refresh browser
                    false,  // refresh root summary
                    false); // force refresh

                Description.RefreshSummary();
            }

            // The base handler always runs, whether or not the bound activity was the one renamed.
            base.OnAnyActivityDisplayNameChanged(activity, e);
        }
    }
}
