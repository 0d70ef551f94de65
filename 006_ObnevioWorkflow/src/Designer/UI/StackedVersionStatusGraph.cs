using System.Collections.Generic;
using System.Linq;

namespace Obnevio.Workflow.Designer.UI
{
    /// <summary>The instances of each version of the workflows by status, stacked in one bar per version.</summary>
    public class StackedVersionStatusGraph : StackedStatusGraph
    {
        public StackedVersionStatusGraph(string title)
            : base(title)
        {
        }

        protected override IEnumerable<ChartBar> CreateBars()
        {
            return this.Results.SelectMany(result => result.Results).Select(version => CreateBar(version));
        }
    }
}
