namespace Obnevio.Workflow.Activities.Email.Runtime
{
    /// <summary>
    /// Parameter bag for Email Server activity options
    /// </summary>
    public class EmailServerOptions : Obnevio.Workflow.ComponentModel.Objects.EmailServerProperties
    {
        /// <summary>
        /// The default constructor lets the options be created empty and filled in property by
        /// property.
        /// </summary>
        public EmailServerOptions()
        {  
        }
    }
}
