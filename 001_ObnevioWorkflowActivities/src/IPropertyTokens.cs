using System.Collections.Generic;

namespace Obnevio.Workflow.Activities
{
    /// <summary>
    /// An activity proxy that supplies activity tokens of its own besides those its attributes declare.
    /// </summary>
    public interface IPropertyTokens
    {
        IEnumerable<PropertyTokenAttribute> GetPropertyTokens();
    }
}
