using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>How far an activity ran in the workflow instance a run-time view shows.</summary>
    public enum ExecutionState
    {
        None,
        Running,
        Finished,
        Completed,
    }

    /// <summary>The shape of an activity on a workflow view: where it stands (canvas coordinates) and how it is laid out.</summary>
    public interface IActivityUI
    {
        IActivityProxyEx Activity { get; }

        /// <summary>Whether the activity is enabled (and none of its ancestors disabled).</summary>
        bool Enabled { get; }

        ICompositeActivityUI Parent { get; }

        int Left { get; }

        int Top { get; }

        int Width { get; }

        int Height { get; }

        Rectangle Bounds { get; }

        decimal ZoomLevel { get; }

        bool IsAncestorDisabled { get; }

        bool ReadOnly { get; set; }

        /// <summary>What the activity did in the instance a run-time view shows (None on a design view).</summary>
        ExecutionState ExecutionState { get; set; }

        bool IsSelected { get; }

        bool IsSelectionFocus { get; }

        /// <summary>The parts of the shape (Image, Name, Description, Contents, ...) relative to its top left corner.</summary>
        Dictionary<string, Rectangle> ComponentBounds { get; }

        /// <summary>Spaces of the layout by name, at the current zoom level.</summary>
        Dictionary<string, int> LayoutConstants { get; }

        bool IsPointWithinBounds(Point point);
    }

    /// <summary>A shape that names the category of properties to show when it gets the selection focus.</summary>
    public interface IActivityUI902 : IActivityUI
    {
        string SelectedPropertyCategory { get; }
    }

    /// <summary>The shape of an activity that holds other activities.</summary>
    public interface ICompositeActivityUI : IActivityUI
    {
        ReadOnlyCollection<IActivityUI> Children { get; }
    }

    /// <summary>A shape drawn for a printer of the given resolution.</summary>
    public interface IPrintableActivityUI : IActivityUI
    {
        float DpiX { get; set; }

        float DpiY { get; set; }
    }

    /// <summary>The activities selected on a workflow view and the one that has the focus.</summary>
    public interface ISelectionManager
    {
        event EventHandler SelectionFocusChanged;

        IActivityUI SelectionFocus { get; }

        IList<IActivityUI> SelectedActivities { get; }

        /// <summary>Selects the activity's shape; with clear, the shape alone.</summary>
        void SelectActivity(IActivityProxyEx activity, bool clear);
    }

    /// <summary>A workflow view drawn on a canvas: its zoom, the width of descriptions and the compact layout.</summary>
    public interface ICanvasUI
    {
        decimal ZoomLevel { get; set; }

        /// <summary>The width descriptions wrap at; null for the default.</summary>
        int? MaxDescriptionWidth { get; set; }

        bool UseCompactLayout { get; set; }

        bool ShowActivityDescriptionsByDefault { get; set; }

        bool ShowActivitySummariesByDefault { get; set; }
    }

    /// <summary>A workflow open in the designer: a document tab showing it, the file it came from and whether it was published.</summary>
    public interface IWorkflowUIDocument : Obnevio.UI.IBackendItem
    {
        IWorkflow Workflow { get; }

        IWorkflowUI WorkflowUI { get; }

        Obnevio.Workflow.UI.IWorkflowUIControl WorkflowUIControl { get; }

        /// <summary>The workflow's name.</summary>
        string Name { get; }

        /// <summary>The file the workflow is saved in; null until saved.</summary>
        string FilePath { get; set; }

        /// <summary>The last automatic save of the workflow; null when none.</summary>
        string AutoSaveFilePath { get; set; }

        /// <summary>Whether the workflow was opened from an automatic save after a crash.</summary>
        bool Recovered { get; set; }

        bool HasBeenPublished { get; set; }

        /// <summary>Whether the workflow changed since it was opened or saved.</summary>
        bool Modified { get; set; }
    }

    /// <summary>The designer's activity toolbox as the views see it.</summary>
    public interface IActivityToolbox
    {
        bool IsFilterApplied { get; }

        Obnevio.UI.Toolbox2.IToolboxMember SelectedMember { get; }
    }
}

namespace Obnevio.Workflow.UI
{
    /// <summary>The control showing a workflow view (canvas or tree) in a document of the designer.</summary>
    public interface IWorkflowUIControl
    {
        event EventHandler<ChangedEventArgs<IWorkflowUI>> WorkflowUIChanged;

        IWorkflowUI WorkflowUI { get; }

        /// <summary>The workflow shown; setting one shows it on a view of its own.</summary>
        IWorkflow Workflow { get; set; }

        /// <summary>Whether dragging moves the view instead of selecting.</summary>
        bool PanMode { get; set; }

        bool ContainsFocus { get; }

        /// <summary>Whether the view only shows its workflow and refuses changes.</summary>
        bool ReadOnly { get; set; }

        bool Focus();

        void SuspendDrawing();

        void ResumeDrawing();
    }

    /// <summary>A view (its root shape) offering action links, shown under the properties pane.</summary>
    public interface ISupportActionLinks
    {
        event EventHandler<EventArgs<string>> LinkTextChanged;

        event EventHandler<EventArgs<string>> EnableLinkChanged;

        event EventHandler<EventArgs<string>> ShowLinkChanged;

        IList<string> Links { get; }

        string GetLinkText(string link);

        Image GetLinkImage(string link);

        bool ShouldEnableLink(string link);

        bool ShouldShowLink(string link);

        void HandleLinkClicked(string link);
    }

    /// <summary>An undo manager that undoes or redoes several transactions at once, the latest first.</summary>
    public interface IMultiUndo
    {
        string[] UndoTransactions { get; }

        string[] RedoTransactions { get; }

        void Undo(int times);

        void Redo(int times);
    }

    /// <summary>A view that can show its activities in the compact layout.</summary>
    public interface ISupportCompactLayout
    {
        bool UseCompactLayout { get; set; }
    }

    /// <summary>The properties pane: the categories of the selected activity's properties, and their saved layout.</summary>
    public interface IPropertiesViewer : Obnevio.ComponentModel.IPropertySelector, Obnevio.ComponentModel.ISupportEditMenu
    {
        Dictionary<string, bool> PropertyVisibleOverrides { get; }

        int MaxLineLengthForValidationMessages { get; }

        ReadOnlyCollection<string> Categories { get; }

        string ActiveCategory { get; set; }

        bool ContainsFocus { get; }

        void Save(XmlWriter writer);

        void Load(XmlReader reader);

        void SuspendPropertyValueUpdates();

        void ResumePropertyValueUpdates();

        /// <summary>Shows the next category.</summary>
        void ToggleCategory();

        /// <summary>Brings up the editor of the selected activity's default property.</summary>
        void EditDefaultProperty();
    }
}

namespace Obnevio.ComponentModel
{
    /// <summary>A view that can be printed.</summary>
    public interface ISupportPrinting
    {
        bool CanPrint { get; }

        /// <summary>The page settings the view is printed with; null until set.</summary>
        System.Drawing.Printing.PageSettings PageSettings { get; set; }

        void ShowPrintDialog();

        void ShowPrintPreviewDialog();

        void ShowPageSetupDialog();
    }
}
