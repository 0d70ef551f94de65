using System;
using System.Threading;
using System.Windows.Forms;
using Obnevio.Workflow.Designer.UI;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Designer
{
    /// <summary>
    /// Runs the designer once per user: a second start while the designer runs ends at once.
    /// Run sets up the designer's options and its main window and shows it until it closes.
    /// </summary>
    public sealed class SingleInstanceDesigner
    {
        private static readonly SingleInstanceDesigner instance = new SingleInstanceDesigner();

        private SingleInstanceDesigner()
        {
        }

        public static SingleInstanceDesigner Instance
        {
            get { return instance; }
        }

        public void Run()
        {
            bool first;
            using (Mutex running = new Mutex(true, "Obnevio.Workflow.Designer." + Environment.UserName, out first))
            {
                if (!first)
                    return;
                WFSettings.Current = new WFSettings();
                // The start jobs run against the server once connected (ChangeWorkflowServerAction).
                DesignerApplication.Designer.Initialize();
                using (MainForm form = new MainForm())
                {
                    DUIManager.Instance.Initialize(form);
                    Application.Run(form);
                }
            }
        }
    }
}
