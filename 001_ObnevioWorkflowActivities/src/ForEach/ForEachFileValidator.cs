using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Activities.ForEach;

namespace Obnevio.Workflow.Activities.ForEach
{
    /// <summary>
    /// Validates a ForEachFile component
    /// </summary>
    public class ForEachFileValidator : TokenValidatorBase
    {
        /// <summary>
        /// Connection not required to validate.
        /// </summary>
        /// <returns>A value indicating that the component does not require any profile connection.</returns>
        public override bool RequiresProfile()
        {
            return false;
        }

        /// <summary>
        /// Validates the specified context.
        /// </summary>
        /// <param name="context">The context to validate.</param>
        public override void Validate(ValidationContext context)
        {
            base.Validate(context);

            ForEachFileActivityProxy proxy = context.Proxy as ForEachFileActivityProxy;
            if (proxy == null)
            {
                return;
            }

            // Windows directory sources are rejected while file browsing is disabled in the
            // default connection settings.
            if (proxy.Options.TokenObjectType == ForEachFileObjectType.WindowsDirectory && !WorkflowConnection.DefaultConnection.Settings.FileBrowserOptions.Enabled)
            {
                AddError(WER.GetErrorMessage(WFErr.FileBrowserNotEnabled), context.Proxy, ErrorLevel.Error, true);
            }

            ValidateTokenString(context, proxy.Options.TokenValue, Resources.ForEachFileActivity_Options_Name);

            // The filter is only validated when it will actually be applied.
            if (proxy.Options.ApplyFilter)
            {
                ValidateTokenString(context, proxy.Options.Filter, Resources.ForEachFileActivity_Options_Name);
            }
        }
    }
}
