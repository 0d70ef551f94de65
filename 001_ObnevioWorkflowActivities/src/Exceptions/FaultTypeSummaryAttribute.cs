/*
 * Turns a fault type property into the name shown in catch summaries. The stored fault type string
 * is passed to the owning activity for resolution. When it resolves, the resolved type's Name
 * replaces the stored string; otherwise the stored string is kept. An empty result becomes the
 * localized unknown text.
 */
using System;
using Obnevio.Workflow.ComponentModel;
using System.Workflow.ComponentModel;
using Obnevio.Workflow.Common;

namespace Obnevio.Workflow.Activities.Exceptions
{
    public class FaultTypeSummaryAttribute : SummaryGenerationAttribute
    {
        public override string GetSummary(Obnevio.Workflow.ComponentModel.ActivitySummaryContext context)
        {
            var property = context.Value as FaultTypeProperty;
            IFaultTypeActivityProxy parent = context.Activity as IFaultTypeActivityProxy;

            // Returns an empty string unless the value is a FaultTypeProperty and the activity can
            // resolve fault types.
            if (property != null && parent != null)
            {
                string faultType = property.FaultType;

                if (!String.IsNullOrEmpty(property.FaultType))
                {
                    var resolvedType = parent.ResolveFaultType(property.FaultType);
                    if (resolvedType != null)
                    {
                        faultType = resolvedType.Name;
                    }
                }

                if (String.IsNullOrEmpty(faultType))
                {
                    faultType = CommonWorkflowStrings.Unknown;
                }

                return faultType;
            }

            return String.Empty;
        }
    }
}
