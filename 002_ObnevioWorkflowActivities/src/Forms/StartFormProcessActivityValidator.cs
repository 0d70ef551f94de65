/*
 * Contains the design-time validator for the start-form-process proxy, a summary attribute for the
 * retrieve-form-field-value proxy, and an extension that resolves an activity's attached web
 * service. The validator runs the shared forms checks from its base class and then hands the proxy
 * to ValidateAndSynchronizeFormFields. The summary attribute chooses one of four messages from the
 * submission's starting-instance and starting-submission flags.
 */
using Obnevio.Workflow.Activities.Forms;
using Obnevio.Workflow.Activities.Forms.UI;
using Obnevio.Workflow.Common;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;

namespace Obnevio.Workflow.Activities.Forms
{
    public class StartFormProcessActivityValidator : FormsValidatorBase
    {
        public override void Validate(ValidationContext context)
        {
            base.Validate(context);

            // For any other proxy type, validation ends after the base checks.
            var startFormProcessActivityProxy = context.Proxy as StartFormProcessActivityProxy;
            IContainFieldValidationErrors containsField = startFormProcessActivityProxy;

            if (startFormProcessActivityProxy == null)
            {
                return;
            }

            // The same proxy is passed twice, the second time typed as
            // IContainFieldValidationErrors.
            ValidateAndSynchronizeFormFields(context, startFormProcessActivityProxy, containsField);
        }
    }


    public class SubmissionOptionsSummaryAttribute : SummaryGenerationAttribute
    {
        public override string GetSummary(ActivitySummaryContext context)
        {
            // Only a RetrieveFormFieldValueProxy gets a summary; any other activity gets an empty
            // string.
            if (context.Activity is RetrieveFormFieldValueProxy)
            {
                RetrieveFormFieldValueProxy activity = (RetrieveFormFieldValueProxy)context.Activity;

                var webService = activity.WorkflowWebServiceReference;
                // A missing server is shown as the shared Unknown text.
                string serviceName = webService == null ? CommonWorkflowStrings.Unknown : webService.ToString();

                // Two flags choose the message: starting instance with starting submission needs
                // only the server name, and each custom id adds its value. For example, a custom
                // instance with a starting submission passes the server name and InstanceId.
                if (activity.Submission.UseStartingInstanceId)
                {
                    if (activity.Submission.UseStartingSubmissionId)
                    {
                        return string.Format(Summaries.RetrieveFormFieldValue_StartingInstance_StartingSubmission, serviceName);
                    }
                    else
                    {
                        return string.Format(Summaries.RetrieveFormFieldValue_StartingInstance_CustomSubmission, serviceName, activity.Submission.SubmissionId);
                    }
                }
                else
                {
                    if (activity.Submission.UseStartingSubmissionId)
                    {
                        return string.Format(Summaries.RetrieveFormFieldValue_CustomInstance_StartingSubmission, serviceName, activity.Submission.InstanceId);
                    }
                    else
                    {

                        return string.Format(Summaries.RetrieveFormFieldValue_CustomInstance_CustomSubmission, serviceName, activity.Submission.InstanceId, activity.Submission.SubmissionId);
                    }
                }
            }

            return string.Empty;
        }
    }

    internal static class Extensions
    {
        internal static WorkflowWebService GetWebService(this IActivityProxyEx activityProxy)
        {
            // Returns null at the first missing link: no proxy, a root that is not an
            // attached-property container, no web service list, or a proxy that does not implement
            // IAttachedPropertyActivity<WorkflowWebService>.
            if (activityProxy != null)
            {
                var container = activityProxy.RootActivity as IAttachedPropertyContainer;
                if (container != null)
                {
                    var webServices = AttachedPropertyUtils.GetWebServices(container, false);
                    if (webServices != null)
                    {
                        IAttachedPropertyActivity<WorkflowWebService> attachedPropertyActivity = activityProxy as IAttachedPropertyActivity<WorkflowWebService>;
                        if (attachedPropertyActivity != null)
                        {
                            // Looks up the proxy's AttachedPropertyId; for
                            // StartFormProcessActivityProxy that is its WebServiceId.
                            return webServices.GetProperty(attachedPropertyActivity.AttachedPropertyId);
                        }
                    }
                }
            }
            return null;
        }
    }
}
