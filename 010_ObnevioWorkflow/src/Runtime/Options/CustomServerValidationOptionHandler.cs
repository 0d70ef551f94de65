using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Runtime.Options
{
    /// <summary>
    /// Takes the option value and provides it to the <see cref="InvalidCertificateManager"/>
    /// during SSL validation for connections to Repository Access Services (RAS)
    /// </summary>
    internal class CustomServerValidationOptionHandler : IOptionHandler
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CustomServerValidationOptionHandler" /> class
        /// </summary>
        public CustomServerValidationOptionHandler()
        {
            // The manager is initialized when the handler is built, before any option change
            // arrives.
            InvalidCertificateManager.Initialize();
        }

        /// <summary>
        /// Sets the boolean in <see cref="InvalidCertificateManager"/>
        /// </summary>
        /// <param name="optionType">The value of the option in <see cref="WorkflowServerOptionType"/> that was changed</param>
        /// <param name="newValue">The new value of the option</param>
        public void NotifyOptionValueChanged(WorkflowServerOptionType optionType, object newValue)
        {
            if (optionType == WorkflowServerOptionType.UseCustomServerCertificateValidation)
            {
                // Anything other than a boolean true, including null or another type, turns
                // AllowAll off.
                InvalidCertificateManager.AllowAll = (newValue != null && newValue is bool && (bool)newValue);
            }
        }
    }
}
