using System;

namespace Obnevio.Workflow.Activities.Exceptions
{
    /// <summary>
    /// Exposes a fault type both as a raw string and in its designer form.
    /// </summary>
    internal interface IFaultTypeActivityProxy
    {
        /// <summary>
        /// Holds the type name as text. ResolveFaultType turns it into a Type.
        /// </summary>
        String FaultType { get;}

        FaultTypeProperty FaultTypeUI { get;}

        /// <summary>
        /// Parse fault type string to type. Need to handle different assembly loading scenario: server, client configuration or client execution.
        /// </summary>
        Type ResolveFaultType(string typeName);        
    }
}
