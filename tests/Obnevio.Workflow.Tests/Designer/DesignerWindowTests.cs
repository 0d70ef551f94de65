using System;
using System.Linq;
using System.Windows.Forms;
using System.Workflow.ComponentModel.Compiler;
using Obnevio.Project;
using Obnevio.Workflow.Activities.Condition;
using Obnevio.Workflow.Activities.CreateLink;
using Obnevio.UI.Properties;
using Obnevio.Workflow.Activities.Data;
using Obnevio.Workflow.Activities.FindEntry;
using Obnevio.Workflow.Activities.ForEach;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.Conditions;
using Obnevio.Workflow.Conditions.Proxies;
using Obnevio.Workflow.Designer;
using Obnevio.Workflow.Designer.UI;
using Obnevio.Workflow.Tests.UI;
using Obnevio.Workflow.UI;
using Obnevio.Workflow.UI.Conditions;
using Xunit;

namespace Obnevio.Workflow.Tests.Designer
{
    // The designer's main window as the program sets it up: the toolbox, and the error log that
    // takes every error reported while the designer runs.
    public class DesignerWindowTests : IClassFixture<EditControlTests.Display>
    {
        [Fact]
        public void TheToolboxOffersForEachEntryAndTheDataStepsButNoHelperProxies()
        {
            WFSettings.Current = WFSettings.Current ?? new WFSettings();
            using (MainForm form = new MainForm())
            {
                DUIManager.Instance.Initialize(form);
                ActivityToolbox toolbox = DUIManager.Instance.Toolbox;
                Assert.Equal("For Each Entry", toolbox.GetItemRepresentingDataKey(typeof(ForEachEntryActivityProxy).AssemblyQualifiedName).Name);
                Assert.Equal("Insert Data", toolbox.GetItemRepresentingDataKey(typeof(InsertDataActivityProxy).AssemblyQualifiedName).Name);
                Assert.Null(toolbox.GetItemRepresentingDataKey(typeof(Obnevio.Workflow.Activities.Proxies.SequenceActivityProxy).AssemblyQualifiedName));
            }
        }

        // A For Each Entry step selected in the designer shows its Entries (the base's hidden Collection, shown by the
        // override), which offers a Find Entries step's result to loop over; For Each File's, hidden itself, stays hidden.
        [Fact]
        public void AForEachEntryStepShowsItsEntriesWhichOfferAFindEntriesResult()
        {
            WFSettings.Current = WFSettings.Current ?? new WFSettings();
            using (MainForm form = new MainForm())
            {
                DUIManager.Instance.Initialize(form);
                // (The document tabs tell which document the pane follows once they have a window.)
                Assert.NotEqual(IntPtr.Zero, form.Controls.Find("Documents", false).Single().Handle);
                IWorkflowUIDocument document = DUIManager.Instance.CreateNewCanvas(typeof(SequentialWorkflowCanvas), new LfSequentialWorkflowProxy(), "Loop");
                var root = (LfSequentialWorkflowProxyBase)document.Workflow.RootActivity;
                var find = new FindEntriesActivityProxy { DisplayName = "Find" };
                var loop = new ForEachEntryActivityProxy { DisplayName = "Loop" };
                var files = new ForEachFileActivityProxy { DisplayName = "Files" };
                root.AddChild(find);
                root.AddChild(loop);
                root.AddChild(files);
                var pane = CanvasDocumentTests.Find<PropertyEditPanelContainer>(DUIManager.Instance.PropertiesViewer).Single();
                document.WorkflowUI.SelectionManager.SelectActivity(loop, true);

                PropertyEditPanel entries = pane.GetProperty(ForEachActivityProxyBase.CollectionPropertyName);
                Assert.Equal("Entries", entries.Title);
                ComboBox sources = CanvasDocumentTests.Find<ComboBox>((Control)entries.EditControl).Single();
                sources.SelectedIndex = 1;
                Assert.Equal(find.SafeName, loop.GetBinding(ForEachActivityProxyBase.CollectionPropertyName).BoundActivity);

                document.WorkflowUI.SelectionManager.SelectActivity(files, true);
                Assert.Null(pane.GetProperty(ForEachActivityProxyBase.CollectionPropertyName));
            }
        }

        // A Wait for Entry Change step's condition (Template = Invoice, made by its own factory as the condition editor
        // makes it while the step's entry is the starting entry) follows the entry then chosen for the step in the pane.
        [Fact]
        public void AWaitForEntryChangeConditionFollowsTheEntryChosenInThePane()
        {
            WFSettings.Current = WFSettings.Current ?? new WFSettings();
            using (MainForm form = new MainForm())
            {
                DUIManager.Instance.Initialize(form);
                Assert.NotEqual(IntPtr.Zero, form.Controls.Find("Documents", false).Single().Handle);
                IWorkflowUIDocument document = DUIManager.Instance.CreateNewCanvas(typeof(SequentialWorkflowCanvas), new LfSequentialWorkflowProxy(), "Invoices");
                var root = (LfSequentialWorkflowProxyBase)document.Workflow.RootActivity;
                var find = new FindEntryActivityProxy { DisplayName = "Find" };
                var wait = new WaitForEntryChangedActivityProxy { DisplayName = "Wait" };
                root.AddChild(find);
                root.AddChild(wait);
                IConditionExFactory factory = wait;
                CompositeConditionEx condition = factory.CreateRootCondition();
                condition.EntryConditions.Add(factory.CreateCondition(typeof(EntryTemplateConditionProxy), factory.CreateBlankCondition()));
                condition.EntryConditions[0].Value = "Invoice";
                wait.Condition = condition;
                var pane = CanvasDocumentTests.Find<PropertyEditPanelContainer>(DUIManager.Instance.PropertiesViewer).Single();
                document.WorkflowUI.SelectionManager.SelectActivity(wait, true);

                CanvasDocumentTests.Find<ComboBox>((Control)pane.GetProperty("EntryInformation").EditControl).Single().SelectedIndex = 1;
                Assert.Equal("Find.OutputEntry", wait.GetBinding("EntryInformation").BoundActivity + "." + wait.GetBinding("EntryInformation").BoundProperty);
                ActivityBindingProxy entry = ((EntryConditionProxy)wait.Condition.EntryConditions.Single()).EntryInformation;
                Assert.Equal("Find.OutputEntry", entry == null ? "(no binding)" : entry.BoundActivity + "." + entry.BoundProperty);
                // (The change leaves no undo step that would put back nothing.)
                Assert.DoesNotContain(((IMultiUndo)document.Workflow.UndoManager).UndoTransactions, undo => undo.Contains("BindingChanged"));
            }
        }

        // A Create Link step in a For Each Entry loop links the loop's current entry: the loop's Entries, chosen in the
        // pane, bring the profile of the Find step that gives them, which Link's check (OnAnyActivityPropertyChanged) then
        // tells from the step's own. The Find step renamed, the loop's summary (OnAnyActivityDisplayNameChanged) follows,
        // though an Update Exchange Item step with no item chosen stands between them. Link's summary names its options.
        [Fact]
        public void ACreateLinkFollowsTheStepItIsBoundTo()
        {
            WFSettings.Current = WFSettings.Current ?? new WFSettings();
            using (MainForm form = new MainForm())
            {
                DUIManager.Instance.Initialize(form);
                Assert.NotEqual(IntPtr.Zero, form.Controls.Find("Documents", false).Single().Handle);
                IWorkflowUIDocument document = DUIManager.Instance.CreateNewCanvas(typeof(SequentialWorkflowCanvas), new LfSequentialWorkflowProxy(), "Links");
                var root = (LfSequentialWorkflowProxyBase)document.Workflow.RootActivity;
                var find = new FindEntriesActivityProxy { DisplayName = "Find", ProfileId = Guid.NewGuid() };
                var loop = new ForEachEntryActivityProxy { DisplayName = "Loop" };
                var link = new CreateLinkActivityProxy();
                root.AddChild(find);
                root.AddChild(new Obnevio.Workflow.Activities.Exchange.UpdateExchangeItemActivityProxy());
                root.AddChild(loop);
                loop.AddChild(link);
                link.Link = new CreateLinkInformation { SourceName = "Parent", Source = new ActivityBindingProxy(loop, ForEachEntryActivityProxy.CurrentEntryPropertyName), Targets = { null } };
                Assert.Equal(string.Join(Environment.NewLine, "Source: (Loop::CurrentEntry)", "Relationship: Parent", "Targets:", "\u2022 Starting Entry", "Warn if the link already exists"), link.Description.Summary);
                Func<bool> profileError = () => link.ValidationErrors.Cast<ValidationError>().Any(error => error.ErrorText.Contains("connection profile"));
                Assert.False(profileError());
                var pane = CanvasDocumentTests.Find<PropertyEditPanelContainer>(DUIManager.Instance.PropertiesViewer).Single();
                document.WorkflowUI.SelectionManager.SelectActivity(loop, true);

                CanvasDocumentTests.Find<ComboBox>((Control)pane.GetProperty(ForEachActivityProxyBase.CollectionPropertyName).EditControl).Single().SelectedIndex = 1;
                Assert.True(profileError());
                Assert.Contains("Find", loop.Description.Summary);
                find.DisplayName = "Found";
                Assert.Contains("Found", loop.Description.Summary);
            }
        }

        // A Conditional Sequence dropped on the canvas edits its condition in the pane: Add offers the step's kinds of
        // conditions, and the value of the one added is typed in the condition's grid; the step then holds the condition,
        // which its shape's summary and the editor's clause list show (not the condition's class, nor the empty id of the
        // profile it names none of; a field clause with its field, a tag clause with its tag).
        [Fact]
        public void AConditionalSequenceTakesItsConditionFromThePane()
        {
            WFSettings.Current = WFSettings.Current ?? new WFSettings();
            using (MainForm form = new MainForm())
            {
                DUIManager.Instance.Initialize(form);
                // (The document tabs tell which document the pane follows once they have a window.)
                Assert.NotEqual(IntPtr.Zero, form.Controls.Find("Documents", false).Single().Handle);
                IWorkflowUIDocument document = DUIManager.Instance.CreateNewCanvas(typeof(SequentialWorkflowCanvas), new LfSequentialWorkflowProxy(), "Invoices");
                CanvasDocumentTests.DropFromToolbox(document, typeof(ConditionalSequenceActivityProxy), 0);
                var branch = Assert.IsType<ConditionalSequenceActivityProxy>(Assert.Single(document.Workflow.RootActivity.Children));
                var pane = CanvasDocumentTests.Find<PropertyEditPanelContainer>(DUIManager.Instance.PropertiesViewer).Single();

                ConditionExEditor editor = Assert.IsType<ConditionExEditControl>(pane.GetProperty("Condition").EditControl).Editor;
                var kinds = (ContextMenuStrip)typeof(ConditionExEditor).GetField("uxKinds", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(editor);
                PropertyGrid grid = CanvasDocumentTests.Find<PropertyGrid>(editor).Single();
                Action<string> add = kind => kinds.Items.Cast<ToolStripItem>().Single(k => k.Text == kind).PerformClick();
                Action<string, string> type = (property, text) =>
                {
                    System.ComponentModel.PropertyDescriptor value = System.ComponentModel.TypeDescriptor.GetProperties(grid.SelectedObject)[property];
                    value.SetValue(grid.SelectedObject, value.Converter.ConvertFromString(text));
                    typeof(PropertyGrid).GetMethod("OnPropertyValueChanged", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(grid, new object[] { new PropertyValueChangedEventArgs(grid.SelectedGridItem, null) });
                };
                add("EntryTemplateConditionProxy");
                type("Value", "Invoice");

                var clause = Assert.Single(branch.Condition.EntryConditions);
                Assert.Equal(Obnevio.Workflow.BusinessProcess.Filters.EntryConditionType.Template, clause.ConditionType);
                Assert.Equal("Invoice", clause.Value);
                Assert.Equal("Template Equals Invoice", branch.Description.Summary);
                Assert.Equal("Template Equals Invoice", CanvasDocumentTests.Find<ListBox>(editor).Single().SelectedItem);

                add("EntryFieldConditionProxy");
                type("FieldName", "Customer");
                type("Value", "Acme");
                add("EntryTagConditionProxy");
                type("TagName", "Approved");
                Assert.Equal(string.Join(Environment.NewLine + "or ", "Template Equals Invoice", "Field Customer Equals Acme", "Tag Equals Approved"), branch.Description.Summary);
                Assert.Equal(new[] { "Template Equals Invoice", "Field Customer Equals Acme", "Tag Equals Approved" }, CanvasDocumentTests.Find<ListBox>(editor).Single().Items.Cast<string>());
            }
        }

        // A Read XML step dropped on the canvas has two categories of properties: the pane shows its category strip, which
        // the viewer's title bar renderer draws in the pane's colours.
        [Fact]
        public void AStepWithTwoCategoriesShowsTheCategoryStrip()
        {
            WFSettings.Current = WFSettings.Current ?? new WFSettings();
            using (MainForm form = new MainForm())
            {
                DUIManager.Instance.Initialize(form);
                Assert.NotEqual(IntPtr.Zero, form.Controls.Find("Documents", false).Single().Handle);
                IWorkflowUIDocument document = DUIManager.Instance.CreateNewCanvas(typeof(SequentialWorkflowCanvas), new LfSequentialWorkflowProxy(), "Xml");
                CanvasDocumentTests.DropFromToolbox(document, typeof(Obnevio.Workflow.Activities.Xml.ReadXmlActivityProxy), 0);
                var pane = CanvasDocumentTests.Find<PropertyEditPanelContainer>(DUIManager.Instance.PropertiesViewer).Single();
                ToolStrip strip = pane.Controls.OfType<ToolStrip>().Single();

                Assert.Equal(2, strip.Items.Count);
                using (var bitmap = new System.Drawing.Bitmap(strip.Width, strip.Height))
                    strip.DrawToBitmap(bitmap, strip.ClientRectangle);
            }
        }

        [Fact]
        public void AReportedErrorIsLoggedAndItsIdSelectsIt()
        {
            WFSettings.Current = WFSettings.Current ?? new WFSettings();
            using (MainForm form = new MainForm())
            {
                DUIManager.Instance.Initialize(form);
                Assert.True(form.IsActive(DUIManager.Instance.Toolbox));
                ErrorLogView log = DUIManager.Instance.ErrorLog;
                Assert.False(form.IsActive(log));

                InvalidOperationException error = new InvalidOperationException("The server did not answer");
                BaseProject.ShowErrorMessage(error, false);

                ErrorLogView.ErrorLogEntry entry = log.Entries.Last();
                Assert.Equal("The server did not answer", entry.Message);
                log.SelectedErrorId = entry.Id;
                Assert.Equal(error.HResult, log.SelectedErrorId);
            }
        }
    }
}
