using Obnevio.Workflow.Designer.Commands;
using Obnevio.Workflow.Designer.Controls;
using Obnevio.Workflow.Designer.Forms;
using Obnevio.Workflow.UI;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.Flowchart.UI.Controls;
using Obnevio.Workflow.Conditions;
using Obnevio.Workflow.UI.Toolbox;
using Obnevio.Workflow.Designer.UIActivities;
using Obnevio.Workflow.Designer;
using Obnevio.Workflow.Flowchart.UI;
using Obnevio.Workflow.ComponentModel.SystemModel;

namespace Obnevio.Workflow.Designer.UI.Controls
{
    /// <summary>
    /// Has no members; the using directives above are not needed by any code in this file.
    /// </summary>
    public class SearchToolboxFactory
    {
        // This class is empty.
    }
}
