/*
 * Combines ILfSerializable, ICloneable and IProxyToken with a settable token Guid and token name.
 */
using System;

using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.WebUrl
{
    public interface ITokenProxyOptions : ILfSerializable, ICloneable, IProxyToken
    {
        Guid TokenId { get; set; }
        String TokenName { get; set; }
    }
}
