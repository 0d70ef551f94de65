using System;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>An activity that works through more than one connection profile: which one a binding to it reads from.</summary>
    public interface IAdditionalConnectionProfileEx
    {
        Guid GetProfileIdForBinding(ActivityBindingProxy proxy);
    }
}
