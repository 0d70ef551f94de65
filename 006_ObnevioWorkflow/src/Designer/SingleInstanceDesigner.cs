using System;
using System.Threading;
using System.Windows.Forms;
using Obnevio.Project;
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
                // The options decide what the window shows (the flowchart commands, ...): read before it is built;
                // so is the layout's extra info (design or search mode, the canvases open last).
                DUIManagerSerializer.LoadStartupOptions();
                DUIManagerSerializer.LoadOptions();
                bool layoutLoaded = DUIManagerSerializer.LoadLayouts();
                DUIManagerSerializer.LoadAdditionalLayoutInfo();
                // The start jobs run against the server once connected (ChangeWorkflowServerAction).
                DesignerApplication.Designer.Initialize();
                using (MainForm form = new MainForm())
                {
                    DUIManager.Instance.Initialize(form);
                    if (!layoutLoaded)
                        DUIManagerSerializer.LoadWindowLayoutDefault();
                    DUIManagerSerializer.LoadFormPosition();
                    DUIManagerSerializer.LoadToolbar();
                    DUIManagerSerializer.LoadToolboxLayout();
                    DUIManagerSerializer.LoadPropertiesViewerStates();
                    DUIManagerSerializer.LoadSearchResultsLayout();
                    DUIManagerSerializer.LoadUserSettings();
                    DUIManagerSerializer.LoadAutoSaveFiles();
                    form.Shown += (sender, e) => DUIManagerSerializer.LoadPreviouslyOpenAndAutoSavedCanvases();
                    // What the next start brings back is saved as the window closes (the options first: they make the folder).
                    form.FormClosed += (sender, e) =>
                    {
                        WFSettings.Current.WriteSettings();
                        DUIManagerSerializer.SaveOptions();
                        DUIManagerSerializer.SaveStartupOptions();
                        LayoutManager layouts = DUIManager.Instance.LayoutManager;
                        layouts.SaveLayout("FormPositionKey", form.SaveFormPosition);
                        layouts.SaveLayout("Toolbar", DUIManagerSerializer.SaveToolbar);
                        layouts.SaveLayout("PropertiesViewerCachedStatesKey", DUIManager.Instance.PropertiesViewer.Save);
                        layouts.SaveLayout("AdditionalLayoutInfoKey", DUIManagerSerializer.SaveAdditionalLayoutInfo);
                        DUIManagerSerializer.SaveLayouts();
                        DUIManagerSerializer.SaveUserSettings();
                    };
                    Application.Run(form);
                }
            }
        }
    }
}
