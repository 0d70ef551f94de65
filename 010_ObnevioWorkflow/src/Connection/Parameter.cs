using System;
using System.Runtime.Serialization;

namespace Obnevio.Workflow.Connection
{
    /// <summary>
    /// A named value of a query a client sends; "?" names a positional parameter.
    /// </summary>
    [DataContract]
    [Serializable]
    public class Parameter
    {
        [DataMember] public string Name { get; set; }

        [DataMember] public object Value { get; set; }
    }
}
