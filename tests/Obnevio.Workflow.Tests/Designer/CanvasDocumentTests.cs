using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Workflow.ComponentModel.Compiler;
using Obnevio.Connection.Lfso;
using Obnevio.Project;
using Obnevio.Workflow.Actions;
using Obnevio.Workflow.Activities.AssignTag;
using Obnevio.Workflow.Activities.CreateToken;
using Obnevio.Workflow.Activities.Data;
using Obnevio.Workflow.Activities.DeleteEntry;
using Obnevio.Workflow.Activities.Delay;
using Obnevio.Workflow.Activities.FindEntry;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Designer;
using Obnevio.Workflow.Designer.UI;
using Obnevio.Workflow.Flowchart.UI;
using Obnevio.Workflow.Tests.UI;
using Obnevio.Workflow.UI;
using Obnevio.Workflow.UI.Drawing;
using Xunit;

namespace Obnevio.Workflow.Tests.Designer
{
    // A new workflow (File > New) opens on a canvas; an activity dropped on it from
    // the toolbox is saved with it and stands on the canvas again when the file is opened.
    public class CanvasDocumentTests : IClassFixture<EditControlTests.Display>
    {
        [Fact]
        public void AWorkflowBuiltOnTheCanvasIsSavedAndReopenedOnIt()
        {
            WFSettings.Current = WFSettings.Current ?? new WFSettings();
            string file = Path.GetTempFileName();
            using (MainForm form = new MainForm { Size = new Size(900, 700) })
            {
                DUIManager.Instance.Initialize(form);
                IWorkflowUIDocument document = DUIManager.Instance.CreateNewCanvas(typeof(SequentialWorkflowCanvas), new LfSequentialWorkflowProxy(), "Order approval");
                SequentialWorkflowCanvasUI canvas = Assert.IsType<SequentialWorkflowCanvasUI>(document.WorkflowUI);
                DropFromToolbox(document, typeof(DeleteEntryActivityProxy), 0);
                Assert.IsType<DeleteEntryActivityProxy>(Assert.Single(document.Workflow.RootActivity.Children));

                try
                {
                    document.FilePath = file;
                    Assert.True(DUIManager.Instance.SaveWorkflow(document, SaveType.Save));
                    new OpenWorkflowFileAction(file, true).Invoke();
                }
                finally
                {
                    File.Delete(file);
                }
                IWorkflowUIDocument reopened = DUIManager.Instance.CurrentDocument;
                Assert.NotSame(document, reopened);
                Assert.Equal("Order approval", reopened.Name);
                IActivityProxyEx step = Assert.Single(reopened.Workflow.RootActivity.Children);
                Assert.IsType<DeleteEntryActivityProxy>(step);
                Assert.NotNull(Assert.IsType<SequentialWorkflowCanvasUI>(reopened.WorkflowUI).GetActivityUI(step));
                Assert.Equal(file, DUIManager.Instance.RecentFiles[0]);
            }
        }

        // Two activities of one type dropped on a workflow are told apart by their names ("Delay", "Delay 2"), and so are
        // their safe names (the names the published workflow gives them).
        [Fact]
        public void TwoDroppedActivitiesOfOneTypeGetNamesOfTheirOwn()
        {
            WFSettings.Current = WFSettings.Current ?? new WFSettings();
            using (MainForm form = new MainForm { Size = new Size(900, 700) })
            {
                DUIManager.Instance.Initialize(form);
                IWorkflowUIDocument document = DUIManager.Instance.CreateNewCanvas(typeof(SequentialWorkflowCanvas), new LfSequentialWorkflowProxy(), "Reminders");
                DropFromToolbox(document, typeof(DelayActivityProxy), 0);
                DropFromToolbox(document, typeof(DelayActivityProxy), 1);

                var steps = document.Workflow.RootActivity.Children;
                Assert.Equal(new[] { "Delay", "Delay 2" }, steps.Select(step => step.DisplayName));
                Assert.Equal(new[] { "Delay", "Delay_2" }, steps.Select(step => step.SafeName));
            }
        }

        // A property changed as the properties pane changes it shows in the shape's summary at once: the shape grows to hold it.
        [Fact]
        public void AChangedPropertyShowsInTheShapesSummary()
        {
            WFSettings.Current = WFSettings.Current ?? new WFSettings();
            using (MainForm form = new MainForm { Size = new Size(900, 700) })
            {
                DUIManager.Instance.Initialize(form);
                IWorkflowUIDocument document = DUIManager.Instance.CreateNewCanvas(typeof(SequentialWorkflowCanvas), new LfSequentialWorkflowProxy(), "Reminder");
                DropFromToolbox(document, typeof(DelayActivityProxy), 0);
                var delay = (DelayActivityProxy)document.Workflow.RootActivity.Children.Single();
                SequentialWorkflowCanvasUI canvas = (SequentialWorkflowCanvasUI)document.WorkflowUI;
                int height = canvas.GetActivityUI(delay).Bounds.Height;

                delay.Duration = new DurationInformation { Minutes = "5" };
                Assert.True(canvas.GetActivityUI(delay).Bounds.Height > height);
            }
        }

        // A Create Token step's summary on the canvas names the tokens it creates, each by its value.
        [Fact]
        public void ACreateTokenShowsItsTokensInItsSummary()
        {
            WFSettings.Current = WFSettings.Current ?? new WFSettings();
            using (MainForm form = new MainForm { Size = new Size(900, 700) })
            {
                DUIManager.Instance.Initialize(form);
                IWorkflowUIDocument document = DUIManager.Instance.CreateNewCanvas(typeof(SequentialWorkflowCanvas), new LfSequentialWorkflowProxy(), "Totals");
                DropFromToolbox(document, typeof(CreateTokenActivityProxy), 0);
                var step = (CreateTokenActivityProxy)document.Workflow.RootActivity.Children.Single();
                step.CreateToken = new List<CreateTokenInformation> { new CreateTokenInformation("Amount", new[] { "5" }, false, Guid.NewGuid()) };
                Assert.Equal("Tokens:" + Environment.NewLine + "\u2022 Assign 5 to %(Amount)", step.Description.Summary);
            }
        }

        // The options that a step's value class summarizes (CombinedPropertiesSummary on Email, on EntryPath) are named by
        // their own properties' summaries: an email's common labels before their values, a path's check by what it does.
        [Fact]
        public void AStepsOptionsAreSummarizedByTheirOwnProperties()
        {
            var email = new Obnevio.Workflow.Activities.Email.EmailActivityProxy();
            email.Email = new Obnevio.Workflow.Activities.Email.Email { ToAddresses = new List<string> { "ann@example.com" }, Subject = "Hello", Body = "See attached" };
            Assert.Equal(string.Join(Environment.NewLine, "To: ann@example.com", "Subject: Hello", "Body: See attached", "Normal"), email.Description.Summary);
            var create = new Obnevio.Workflow.Activities.CreateEntry.CreateEntryActivityProxy { ParentPath = new EntryPath(@"\Invoices\2024", EntryPathValidation.Abort) };
            Assert.EndsWith(@"Path: \Invoices\2024" + Environment.NewLine + "Terminate if the destination path does not exist", create.Description.Summary);
        }

        // A Find Entries step's summary on the canvas leaves out the extra columns, fields and sorting while none are chosen,
        // and lists the chosen ones under their labels, never naming their option classes.
        [Fact]
        public void AFindEntriesSummaryListsOnlyTheChosenOptions()
        {
            WFSettings.Current = WFSettings.Current ?? new WFSettings();
            using (MainForm form = new MainForm { Size = new Size(900, 700) })
            {
                DUIManager.Instance.Initialize(form);
                IWorkflowUIDocument document = DUIManager.Instance.CreateNewCanvas(typeof(SequentialWorkflowCanvas), new LfSequentialWorkflowProxy(), "Listing");
                DropFromToolbox(document, typeof(FindEntriesActivityProxy), 0);
                var step = (FindEntriesActivityProxy)document.Workflow.RootActivity.Children.Single();
                string summary = step.Description.Summary;
                Assert.DoesNotContain("Options", summary);
                step.AdditionalColumns = new AdditionalColumnOptions { Columns = new List<int> { (int)LFColumnType.CreateDate } };
                Assert.Equal(summary + Environment.NewLine + "Additional properties:" + Environment.NewLine + "\u2022 Creation Date", step.Description.Summary);
            }
        }

        // An Insert Data step dropped on the canvas is laid out with its summary: its columns' summary attribute
        // is the one on its own property, over the one on the property it overrides (the two made the summary throw).
        [Fact]
        public void ADroppedInsertDataIsLaidOutWithItsSummary()
        {
            WFSettings.Current = WFSettings.Current ?? new WFSettings();
            using (MainForm form = new MainForm { Size = new Size(900, 700) })
            {
                DUIManager.Instance.Initialize(form);
                IWorkflowUIDocument document = DUIManager.Instance.CreateNewCanvas(typeof(SequentialWorkflowCanvas), new LfSequentialWorkflowProxy(), "Orders");
                DropFromToolbox(document, typeof(InsertDataActivityProxy), 0);
                Assert.IsType<InsertDataActivityProxy>(Assert.Single(document.Workflow.RootActivity.Children));
                Assert.Empty(DUIManager.Instance.ErrorLog.Entries);
            }
        }

        // Every step of the toolbox, in a new workflow, is laid out on its canvas with its summary: a property that a step
        // declares anew (Invoke Workflow's Workflow) and a class with two summary attributes (Web Access) made it throw.
        [Fact]
        public void EveryToolboxStepIsLaidOutOnANewWorkflowWithItsSummary()
        {
            WFSettings.Current = WFSettings.Current ?? new WFSettings();
            var failures = new List<string>();
            using (MainForm form = new MainForm { Size = new Size(900, 700) })
            {
                DUIManager.Instance.Initialize(form);
                foreach (ActivityTypeInfo info in ActivityTypeInfo.GetActivityTypes(typeof(IActivityProxyEx).Assembly).Where(info => info.IsVisible))
                {
                    var root = new LfSequentialWorkflowProxy();
                    var step = (IActivityProxyEx)Activator.CreateInstance(info.Type);
                    root.AddChild(step);
                    try
                    {
                        IWorkflowUIDocument document = DUIManager.Instance.CreateNewCanvas(typeof(SequentialWorkflowCanvas), root, "Orders");
                        Assert.False(((SequentialWorkflowCanvasUI)document.WorkflowUI).GetActivityUI(step).Bounds.IsEmpty);
                    }
                    catch (Exception e)
                    {
                        failures.Add(info.DisplayName + ": " + e.Message);
                    }
                }
                Assert.Empty(failures);
                Assert.Empty(DUIManager.Instance.ErrorLog.Entries);
            }
        }

        // An Assign Tag activity dropped on the canvas is selected and its properties, the tags grid among them,
        // fill the properties pane (the grid's name column is sized no narrower than its minimum: Mono's column
        // refuses a narrower width, which ended the drop and left the pane blank).
        [Fact]
        public void ADroppedAssignTagShowsItsPropertiesInThePane()
        {
            WFSettings.Current = WFSettings.Current ?? new WFSettings();
            using (MainForm form = new MainForm { Size = new Size(900, 700) })
            {
                DUIManager.Instance.Initialize(form);
                // The document tabs tell which document is in front (and so which canvas the pane follows) once they have a window.
                Assert.NotEqual(IntPtr.Zero, form.Controls.Find("Documents", false).Single().Handle);
                IWorkflowUIDocument document = DUIManager.Instance.CreateNewCanvas(typeof(SequentialWorkflowCanvas), new LfSequentialWorkflowProxy(), "Tagging");
                SequentialWorkflowCanvasUI canvas = (SequentialWorkflowCanvasUI)document.WorkflowUI;
                DropFromToolbox(document, typeof(AssignTagActivityProxy), 0);

                IActivityProxyEx tag = Assert.IsType<AssignTagActivityProxy>(Assert.Single(document.Workflow.RootActivity.Children));
                Assert.Same(tag, canvas.SelectionManager.SelectionFocus.Activity);
                Assert.Single(Find<TagsControl>(DUIManager.Instance.PropertiesViewer));
                Assert.Empty(DUIManager.Instance.ErrorLog.Entries);
            }
        }

        // Workflow > Validate on a workflow opened from its file checks the values read from the file: a delay of five
        // minutes saved by the designer is not reported as a delay of zero (its value when the activity was made).
        [Fact]
        public void AnOpenedWorkflowIsValidatedWithTheValuesOfItsFile()
        {
            WFSettings.Current = WFSettings.Current ?? new WFSettings();
            string file = Path.GetTempFileName();
            using (MainForm form = new MainForm { Size = new Size(900, 700) })
            {
                DUIManager.Instance.Initialize(form);
                IWorkflowUIDocument document = DUIManager.Instance.CreateNewCanvas(typeof(SequentialWorkflowCanvas), new LfSequentialWorkflowProxy(), "Reminder");
                var delay = new DelayActivityProxy();
                document.Workflow.RootActivity.AddChild(delay);
                Assert.Contains(ActivityWarnings.Validation_DurationIsZero, delay.ValidationErrors.Cast<ValidationError>().Select(error => error.ErrorText));
                delay.Duration = new DurationInformation { Minutes = "5" };
                Assert.True(delay.IsValid);
                var errors = new System.Collections.Generic.List<string>();
                var user = new Timer { Interval = 200 };
                user.Tick += (s, e) =>
                {
                    ValidationForm shown = Application.OpenForms.OfType<ValidationForm>().FirstOrDefault();
                    if (shown == null)
                        return;
                    user.Stop();
                    errors.AddRange(shown.Errors.Select(error => error.Message));
                    shown.DialogResult = DialogResult.Cancel;
                };
                try
                {
                    document.FilePath = file;
                    Assert.True(DUIManager.Instance.SaveWorkflow(document, SaveType.Save));
                    new OpenWorkflowFileAction(file, false).Invoke();
                    Assert.NotSame(document, DUIManager.Instance.CurrentDocument);
                    user.Start();
                    BaseProject.CommandManager["Workflow.Validate"].Execute();
                }
                finally
                {
                    user.Dispose();
                    File.Delete(file);
                }
                Assert.DoesNotContain(ActivityWarnings.Validation_DurationIsZero, errors);
                Assert.True(Assert.IsType<DelayActivityProxy>(Assert.Single(DUIManager.Instance.CurrentDocument.Workflow.RootActivity.Children)).IsValid);
            }
        }

        // An activity dropped on the canvas changes the workflow: its tab shows the star, and File > Close asks first
        // (the closing prompt); Cancel keeps the document open, Don't save closes it.
        [Fact]
        public void AnAddedActivityMarksTheDocumentChangedAndCloseAsks()
        {
            WFSettings.Current = WFSettings.Current ?? new WFSettings();
            using (MainForm form = new MainForm { Size = new Size(900, 700) })
            {
                DUIManager.Instance.Initialize(form);
                IWorkflowUIDocument document = DUIManager.Instance.CreateNewCanvas(typeof(SequentialWorkflowCanvas), new LfSequentialWorkflowProxy(), "Order approval");
                Assert.False(document.Modified);
                SequentialWorkflowCanvasUI canvas = (SequentialWorkflowCanvasUI)document.WorkflowUI;
                DropFromToolbox(document, typeof(DeleteEntryActivityProxy), 0);
                Assert.True(document.Modified);
                Assert.Equal("Order approval *", ((Obnevio.UI.IBackendItem)document).Title);

                var asked = new System.Collections.Generic.List<string>();
                string answer = "uxCancel";
                var user = new Timer { Interval = 200 };
                user.Tick += (s, e) =>
                {
                    ClosingPrompt prompt = Application.OpenForms.OfType<ClosingPrompt>().FirstOrDefault();
                    if (prompt == null)
                        return;
                    asked.Add(answer);
                    ((Button)prompt.Controls.Find(answer, true).Single()).PerformClick();
                };
                user.Start();
                try
                {
                    BaseProject.CommandManager["File.Close"].Execute();
                    Assert.NotEqual(Obnevio.UI.ToolWindowState.Hidden, form.GetToolWindowState(document));
                    answer = "uxDiscard";
                    BaseProject.CommandManager["File.Close"].Execute();
                }
                finally
                {
                    user.Dispose();
                }
                Assert.Equal(new[] { "uxCancel", "uxDiscard" }, asked);
                Assert.Equal(Obnevio.UI.ToolWindowState.Hidden, form.GetToolWindowState(document));
            }
        }

        // A workflow's canvas draws its start and finish shapes (in the colours the minimap marks them with), above
        // and below its activities.
        [Fact]
        public void TheCanvasDrawsTheStartAndFinishShapes()
        {
            WFSettings.Current = WFSettings.Current ?? new WFSettings();
            using (MainForm form = new MainForm { Size = new Size(900, 700) })
            {
                DUIManager.Instance.Initialize(form);
                IWorkflowUIDocument document = DUIManager.Instance.CreateNewCanvas(typeof(SequentialWorkflowCanvas), new LfSequentialWorkflowProxy(), "Order approval");
                document.Workflow.RootActivity.AddChild(new DeleteEntryActivityProxy());
                SequentialWorkflowCanvasUI canvas = (SequentialWorkflowCanvasUI)document.WorkflowUI;
                // As the canvas control paints it.
                using (Bitmap drawn = new Bitmap(canvas.Left + canvas.Width, canvas.Top + canvas.Height))
                using (Graphics graphics = Graphics.FromImage(drawn))
                {
                    graphics.Clear(Color.White);
                    canvas.Draw(graphics);
                    Rectangle start = canvas.ComponentBounds["StartImage"], finish = canvas.ComponentBounds["FinishImage"];
                    Assert.True(start.Bottom < canvas.GetActivityUI(document.Workflow.RootActivity.Children[0]).Top);
                    Assert.True(finish.Top > canvas.GetActivityUI(document.Workflow.RootActivity.Children[0]).Bounds.Bottom);
                    Point middle = new Point(canvas.Left + start.Left + start.Width / 2, canvas.Top + start.Top + start.Height / 2);
                    Assert.Equal(((SolidBrush)MinimapTheme.StartIndicatorBrush).Color.ToArgb(), drawn.GetPixel(middle.X, middle.Y).ToArgb());
                    middle = new Point(canvas.Left + finish.Left + finish.Width / 2, canvas.Top + finish.Top + finish.Height / 2);
                    Assert.Equal(((SolidBrush)MinimapTheme.FinishIndicatorBrush).Color.ToArgb(), drawn.GetPixel(middle.X, middle.Y).ToArgb());
                }
            }
        }

        /// <summary>The controls of type T within the parent, at any depth.</summary>
        internal static System.Collections.Generic.IEnumerable<T> Find<T>(Control parent) where T : Control
        {
            foreach (Control child in parent.Controls)
            {
                if (child is T)
                    yield return (T)child;
                foreach (T inner in Find<T>(child))
                    yield return inner;
            }
        }

        // The full screen view (View > Full Screen) works on its own copy of the canvas and hands
        // the zoom chosen there back to the document when it closes.
        [Fact]
        public void TheFullScreenViewHandsItsZoomBackToTheDocument()
        {
            WFSettings.Current = WFSettings.Current ?? new WFSettings();
            using (MainForm form = new MainForm { Size = new Size(900, 700) })
            {
                DUIManager.Instance.Initialize(form);
                IWorkflowUIDocument document = DUIManager.Instance.CreateNewCanvas(typeof(SequentialWorkflowCanvas), new LfSequentialWorkflowProxy(), "Order approval");
                using (FullScreenDialog dialog = new FullScreenDialog())
                {
                    dialog.OriginalWorkflowUI = document.WorkflowUI;
                    dialog.Show();
                    Invoke(dialog, "ProcessDialogKey", Keys.Control | Keys.OemMinus);
                    Assert.Equal(1m, ((ICanvasUI)document.WorkflowUI).ZoomLevel);
                    dialog.Close();
                }
                Assert.Equal(0.75m, ((ICanvasUI)document.WorkflowUI).ZoomLevel);
            }
        }

        // A flowchart opens on the flowchart canvas, laid out at the size of the window's canvas
        // area rather than at the size of its contents.
        [Fact]
        public void AFlowchartOpensOnACanvasTheSizeOfItsWindow()
        {
            WFSettings.Current = WFSettings.Current ?? new WFSettings();
            using (MainForm form = new MainForm { Size = new Size(900, 700) })
            {
                DUIManager.Instance.Initialize(form);
                IWorkflowUIDocument document = DUIManager.Instance.OpenCanvas(typeof(FlowchartWorkflowCanvas), new LfSequentialWorkflowProxy());
                FlowchartWorkflowCanvasUI canvas = Assert.IsType<FlowchartWorkflowCanvasUI>(document.WorkflowUI);
                Size area = ((IContainerUI)document.WorkflowUIControl).MinimumCanvasSize;
                Assert.True(area.Width > 0 && area.Height > 0);
                Assert.Equal(area, canvas.Bounds.Size);
            }
        }

        // A printed workflow: its name on top of the first page, then the activities its printable
        // canvas draws, on one page while they fit.
        [Fact]
        public void APrintedWorkflowDrawsItsActivitiesUnderItsName()
        {
            WFSettings.Current = WFSettings.Current ?? new WFSettings();
            var root = new LfSequentialWorkflowProxy { DisplayName = "Order approval" };
            root.AddChild(new DeleteEntryActivityProxy { DisplayName = "Delete entry" });
            var canvas = (CanvasUIBase)WorkflowSerializer.Instance.CreateWorkflowUI(new SequentialWorkflowCanvas(root), WorkflowUIDisplayStyle.DesignTimeView);
            using (var document = new CanvasPrintDocument(canvas, false) { Title = "Order approval" })
            using (var page = new Bitmap(850, 1100))
            using (Graphics graphics = Graphics.FromImage(page))
            {
                graphics.Clear(Color.White);
                Invoke(document, "OnBeginPrint", new PrintEventArgs());
                var e = new PrintPageEventArgs(graphics, new Rectangle(100, 100, 650, 900), new Rectangle(0, 0, 850, 1100), null);
                Invoke(document, "OnPrintPage", e);
                Assert.False(e.HasMorePages);
                int drawn = 0;
                for (int y = 160; y < 1000; y += 2)
                    for (int x = 100; x < 750; x += 2)
                        drawn += page.GetPixel(x, y).ToArgb() == Color.White.ToArgb() ? 0 : 1;
                Assert.True(drawn > 50);
            }
        }

        /// <summary>Drags a toolbox item of the activity type over the document's canvas and drops it on the drop zone.</summary>
        internal static void DropFromToolbox(IWorkflowUIDocument document, Type type, int zone)
        {
            Control control = (Control)document.WorkflowUIControl;
            Rectangle bounds = ((CompositeActivityUI)document.WorkflowUI).DropZones[zone].Bounds;
            Point screen = control.PointToScreen(new Point(bounds.Left + bounds.Width / 2, bounds.Top + bounds.Height / 2));
            DataObject data = new DataObject(type.AssemblyQualifiedName);
            Invoke(control, "OnDragOver", new DragEventArgs(data, 0, screen.X, screen.Y, DragDropEffects.Copy, DragDropEffects.None));
            Invoke(control, "OnDragDrop", new DragEventArgs(data, 0, screen.X, screen.Y, DragDropEffects.Copy, DragDropEffects.Copy));
        }

        private static void Invoke(object target, string method, object argument)
        {
            target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, new object[] { argument });
        }
    }
}
