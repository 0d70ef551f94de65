/*
 * A cloneable, equatable date value that can be set per culture and summarized as text.
 */
using System;

namespace Obnevio.Workflow.Activities.CreateDateTime
{
    public interface IDate : ICloneable, IEquatable<IDate>
    {
        void SetValueWithCurrentCulture();

        IDate SetValueWithInvariantCulture();

        string GetSummary(bool verticalLayout);
    }
}
