namespace Obnevio.Workflow.ComponentModel.Search
{
    /// <summary>
    /// Something that keeps the user's saved searches (RunningActivitiesManager: its Filters,
    /// CreateFilter, GetFilter, SaveFilter and RemoveFilter). Nothing calls them through this type.
    /// </summary>
    public interface IFilterProvider
    {
    }
}
