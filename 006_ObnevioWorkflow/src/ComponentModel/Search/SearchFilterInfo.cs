using System;

namespace Obnevio.Workflow.ComponentModel.Search
{
    /// <summary>A saved search as a list of them names it: its id and name (the server's FilterInfo).</summary>
    public class SearchFilterInfo
    {
        public Guid FilterId { get; protected set; }

        public string Name { get; set; }
    }
}
