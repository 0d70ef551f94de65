using System;
using Obnevio.Workflow.Objects;

namespace Obnevio.Workflow.ComponentModel.Search
{
    /// <summary>A search was asked for: its name (empty for an unnamed one) and its criteria.</summary>
    public class SearchRequestedEventArgs : EventArgs
    {
        public SearchRequestedEventArgs(string name, SearchFilterOptions options)
        {
            this.Name = name;
            this.Options = options;
        }

        public string Name { get; private set; }

        public SearchFilterOptions Options { get; private set; }
    }
}
