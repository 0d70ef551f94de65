using System.Collections.Generic;
using System.Linq;

namespace Obnevio.Workflow.Designer.UI
{
    /// <summary>How long the instances of each version of the workflows ran (shortest, average, longest).</summary>
    public class VersionTimeGraph : TimeGraph
    {
        public VersionTimeGraph(string title)
            : base(title)
        {
        }

        protected override IEnumerable<ChartBar> CreateBars()
        {
            return this.Results.SelectMany(result => result.Results).Select(version => CreateBar(version));
        }
    }
}
