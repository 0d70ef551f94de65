/*
 * Declares a public class with no members, so it holds no state and has no behavior.
 */
using Obnevio.Workflow.UI;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.Conditions;
using Obnevio.Workflow.Designer;

namespace Obnevio.Workflow.Designer.UI.Controls
{
    public class SearchToolboxFactory
    {
        // This class is empty.
    }
}
