/*
 * Builds the label text for routing wait conditions. For a RoutingActivityProxy, it passes the
 * base viewer a new descriptor context whose service provider wraps the original context and
 * supplies a condition summary generator. That generator is built from the routing options and the
 * "EntryInformation" binding. Any other instance, or a null context, gets an empty label.
 */
using System.ComponentModel;
using Obnevio.ComponentModel;
using Obnevio.Workflow.UI.Conditions;

namespace Obnevio.Workflow.Activities.Routing.UI
{
	public class RoutingConditionViewer : ConditionExViewer
	{
		protected override string GetConditionLabelText(ITypeDescriptorContext context, ConditionLabel label)
		{
			if (context != null && context.Instance is RoutingActivityProxy)
			{
				RoutingActivityProxy proxy = (RoutingActivityProxy)context.Instance;
				RoutingActivityOptions options = proxy.RoutingOptions;

				// The new context replaces only the instance and service provider; container and
				// property descriptor are left null.
				TypeDescriptorContext newContext = new TypeDescriptorContext(null, context.Instance, null);
				ServiceContainer newProvider = new ServiceContainer(context);
				newProvider.AddService(typeof(Obnevio.Workflow.ComponentModel.Design.IConditionSummaryGenerator), 
					new RoutingActivityOptions.ConditionSummaryGenerator(options, proxy.GetBinding("EntryInformation")));
				newContext.ServiceProvider = newProvider;

				return base.GetConditionLabelText(newContext, label);
			}
			return string.Empty;
		}
	}
}
