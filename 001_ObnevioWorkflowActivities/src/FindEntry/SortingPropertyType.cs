/*
 * Sort key kinds; Field is 2 and Column is 1, not in declaration order.
 */
using Obnevio.Project;


namespace Obnevio.Workflow.Activities.FindEntry
{
    public enum SortingPropertyType
    {
        None = 0,
        Field = 2,
        Column = 1,
    }
}
