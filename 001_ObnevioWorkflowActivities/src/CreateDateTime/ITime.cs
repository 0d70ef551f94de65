/*
 * Time counterpart of IDate: cloneable, equatable, set per culture, summarized as text.
 */
using System;

namespace Obnevio.Workflow.Activities.CreateDateTime
{
    public interface ITime : ICloneable, IEquatable<ITime>
    {
        void SetValueWithCurrentCulture();

        ITime SetValueWithInvariantCulture();

        string GetSummary(bool verticalLayout);
    }
}
