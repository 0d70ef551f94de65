/*
 * Describes CancelStepActivity to the designer as a hidden proxy that adds one bindable property,
 * StepReference. The property always reads null. It exists so that its name appears in
 * GetPropertyNames and can be bound, and its bound type is reported as
 * BusinessProcessStepReference.
 */
using System;
using System.Collections.Generic;
using Obnevio.Workflow.ComponentModel;
using System.Collections.ObjectModel;
using Obnevio.ComponentModel;
using Obnevio.Workflow.ComponentModel.BusinessProcess;

namespace Obnevio.Workflow.Activities.BusinessProcess
{
    [ProxyFor(typeof(CancelStepActivity)), SRBitmap("EntityStepActivity"), DesignerVisibleAttribute(false)]
    public class CancelStepActivityProxy : ActivityProxyEx
    {
        public const string StepReferencePropertyName = "StepReference";

        [System.ComponentModel.Browsable(false)]
        [BindingTarget(true)]
        public Object StepReference
        {
            get { return null; }
        }

        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            List<string> names = new List<string>();
            names.AddRange(base.GetPropertyNames());
            // The name is appended after the base names, so the base order is kept.
            names.Add(StepReferencePropertyName);
            return names.AsReadOnly();
        }

        protected override Type GetBindingPropertyType(IWorkflowProxyPublisher publisher, string property, ActivityBindingProxy binding)
        {
            switch (property)
            {
                case StepReferencePropertyName:
                    return typeof(BusinessProcessStepReference);
                default:
                    // Other properties fall back to the base type mapping.
                    return base.GetBindingPropertyType(publisher, property, binding);
            }

        }

    }
}
