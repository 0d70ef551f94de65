/*
 * Checks that a SharePoint Lists web service can be reached. Initialize parses the connection XML
 * from the "Value" parameter into the properties field and rejects input that lacks a service URL.
 * Execute then makes one GetListCollection call with those settings.
 */
namespace Obnevio.Workflow.Activities.SharePoint.Operations
{
    using Obnevio.Serialization;
    using Obnevio.Workflow.ComponentModel.Objects;
    using Obnevio.Workflow.Connection;
    using Obnevio.Workflow.Runtime;
 
    /// <summary>
    /// Operation used to connect to a web service.
    /// </summary>
    internal class TestSharePointServerOperation : WcfOperationBase
    {
        private readonly WebServiceProperties properties = new WebServiceProperties();

        /// <inheritdoc/>
        protected override KnownOperation Operation
        {
            get { return KnownOperation.SharePointTestServer; }
        }

        /// <inheritdoc/>
        public override void Initialize(WcfOperationContext context)
        {
            string xml = context.Parameters.GetParameter<string>("Value");
            if (string.IsNullOrWhiteSpace(xml))
            {
                throw WER.NewArgumentNullException("Value");
            }

            properties.LoadXml(xml, "WebService", null, null, true);

            // A definition that loads but has no service URL is rejected before the base class is
            // initialized, so Execute never runs with an empty URL.
            if (string.IsNullOrWhiteSpace(properties.ServiceURL))
            {
                throw WER.NewArgumentNullException("Host");
            }

            base.Initialize(context);
        }

        /// <inheritdoc/>
        public override WcfOperationResult Execute(WcfOperationContext context)
        {
            // When invalid certificates are allowed, the URL is registered with
            // InvalidCertificateManager only for the duration of this call. A null resource in a
            // using statement is legal and is simply not disposed.
            using (this.properties.AcceptInvalidCertificates ? InvalidCertificateManager.AddRegistration(this.properties.ServiceURL) : null)
            using (var listService = SharePointConnector.CreateListsWebService(this.properties, null))
            {
                // The returned collection is discarded; the call serves only as a probe, so any
                // exception it throws propagates, and otherwise the operation reports
                // DefaultSuccess.
                listService.GetListCollection();
            }

            return WcfOperationResult.DefaultSuccess;
        }
    }
}
