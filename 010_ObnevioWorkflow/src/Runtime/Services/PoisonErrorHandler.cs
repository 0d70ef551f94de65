using System;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;

namespace Obnevio.Workflow.Runtime.Services
{
    /// <summary>
    /// Provides a mecahnism for handling message errors within a service.
    /// Unhandled poison message errors are written to the tracing log.
    /// </summary>
    public class PoisonErrorHandler : IErrorHandler
    {
        public bool HandleError(System.Exception error)
        {
            // Every error is traced first, including a null one.
            WfLog.Trace(error);

            //return true if exception is a MsmqPoisonMessageException and don't retry (i.e. move it to poison queue immediately).
            if (error != null && error.GetType().Name == "MsmqPoisonMessageException")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The fault is left unchanged, so no fault message is produced here.
        /// </summary>
        public void ProvideFault(System.Exception error, MessageVersion version, ref Message fault)
        {
        }
    }
}
