/*
 * Holds static values shared by every WorkflowImportWizard instance: an error colour, group box
 * and label spacing values, and image fields that start as null.
 */
using Obnevio.UI;
using System.Drawing;
using System.Windows.Forms;
using System.ServiceModel;
using Obnevio.Workflow.BusinessProcess;
using Obnevio.Workflow.Objects;
using IO = System.IO;


namespace Obnevio.Workflow.Designer.UI
{
    public partial class WorkflowImportWizard : System.Windows.Forms.Form
	{
        private static Color errorRed = Color.FromArgb(225, 0, 40);

        /// <summary>
        /// Starts null, so code that draws with it must handle that case.
        /// </summary>
        private static Image scheduleImage = null;

        private static int GroupBoxLeftPadding = 6;
        private static int GroupBoxRightPadding = 3;
        private static int GroupBoxTopPadding = 15;
        private static int LabelSpacing = 18;

        private static Image ruleImage = null;
        private static Image clientRuleImage = null;
	}
}
