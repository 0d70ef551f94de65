using System;

namespace Obnevio.Workflow.Activities.SharePoint
{
    /// <summary>What a SharePoint list column asks of the value given to it.</summary>
    [Flags]
    public enum SharePointFieldValueFlags
    {
        None = 0,
        Required = 1,
        MultiValued = 2,
        /// <summary>A choice column that also takes values outside its choices.</summary>
        FillInChoice = 4,
        /// <summary>A date and time column that keeps the date only.</summary>
        IsDate = 8,
        /// <summary>A user column that takes people, not groups.</summary>
        PeopleOnly = 16,
        /// <summary>A number column shown as a percentage.</summary>
        Percentage = 32,
        HasDefaultValue = 64,
    }
}
