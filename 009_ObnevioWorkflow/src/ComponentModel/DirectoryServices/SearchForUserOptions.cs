namespace Obnevio.Workflow.ComponentModel.DirectoryServices;

/// <summary>
/// Defines any options during a search for an user.
/// </summary>
public class SearchForUserOptions
{
    /// <summary>
    /// Initializes a new instance of the <see cref="SearchForUserOptions"/> class.
    /// </summary>
    public SearchForUserOptions()
    {
        // By default both users and groups are searched, and no additional properties are
        // requested.
        this.IncludeGroups = true;
        this.IncludeUsers = true;
        // An empty array rather than null, so callers can enumerate it without a null check.
        this.AdditionalProperties = new WorkflowUserPropertyProxy[0];
    }

    /// <summary>
    /// Gets or sets a value indicating whether to search for groups.
    /// </summary>
    public bool IncludeGroups { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether to search for users.
    /// </summary>
    public bool IncludeUsers { get; set; }

    /// <summary>
    /// Gets or sets a value indicating the list of additional properties to return in the results
    /// </summary>
    public WorkflowUserPropertyProxy[] AdditionalProperties { get; set; }
}
