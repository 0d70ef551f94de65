/*
 * Checks that an Exchange web service can be reached. A factory claims the TestExchangeServer
 * operation and passes every other operation to its base. The operation reads web-service
 * properties from the XML in its "Value" parameter during Initialize, so Initialize has to run
 * before Execute. Execute then connects and issues one lightweight call as a liveness probe.
 */
using System;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.ComponentModel.Objects;
using Obnevio.Serialization;
using Microsoft.Exchange.WebServices.Data;
using Obnevio.Workflow.Runtime;

namespace Obnevio.Workflow.Activities.Exchange.Operations
{
    public class Factory : CommunicationServiceFactory
    {
        /// <summary>
        /// Claims only TestExchangeServer, so the base class still decides for every other
        /// operation.
        /// </summary>
        public override bool CanCreateOperation(KnownOperation operation)
        {
            switch (operation)
            {
                case (KnownOperation.TestExchangeServer):
                    return true;
                default:
                    return base.CanCreateOperation(operation);
            }
        }

        public override WcfOperationBase CreateOperation(OperationCommand data)
        {
            switch (data.Operation)
            {
                case (KnownOperation.TestExchangeServer):
                    return new TestExchangeServerOperation();
                default:
                    return base.CreateOperation(data);
            }
        }
    }
}

namespace Obnevio.Workflow.Activities.Exchange.Operations
{
    internal class TestExchangeServerOperation: WcfOperationBase
    {
        /// <summary>
        /// Filled by Initialize and read by Execute, so the same instance carries the state between
        /// the two calls.
        /// </summary>
        private WebServiceProperties properties = new WebServiceProperties();

        protected override KnownOperation Operation
        {
            get
            {
                return KnownOperation.TestExchangeServer;
            }
        }

        public override void Initialize(WcfOperationContext context)
        {
            string serializedData = context.Parameters.GetParameter<string>("Value");

            // A null, empty or whitespace-only payload is rejected before any XML parsing is
            // attempted.
            if (string.IsNullOrWhiteSpace(serializedData))
            {
                throw WER.NewArgumentNullException("Value");
            }

            properties.LoadXml(serializedData, "WebService");

            // The service URL is reported to the caller under the name "Host".
            if (string.IsNullOrWhiteSpace(properties.ServiceURL))
            {
                throw WER.NewArgumentNullException("Host");
            }

            // The base class is initialized only after both checks pass, so bad input throws
            // before any base setup runs.
            base.Initialize(context);
        }

        public override WcfOperationResult Execute(WcfOperationContext context)
        {
            // A using block over null is legal and disposes nothing. The certificate registration
            // therefore exists only when invalid certificates are accepted, and it is removed when
            // the probe ends.
            using (IDisposable invalidCertificateRegistration = properties.AcceptInvalidCertificates ? InvalidCertificateManager.AddRegistration(properties.ServiceURL) : null)
            {
                ExchangeService exchangeService = ExchangeConnector.GetExchangeService(properties);

                // Attempt an operation to check that the service is active
                exchangeService.GetRoomLists();
            }
            // Success is reached only if GetRoomLists returns; any exception from the connection
            // or the call propagates out of Execute instead.
            return WcfOperationResult.DefaultSuccess;
        }
    }
}
