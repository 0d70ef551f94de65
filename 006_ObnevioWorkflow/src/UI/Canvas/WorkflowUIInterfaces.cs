using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using System.Xml;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>The shape of an activity on a workflow view.</summary>
    public interface IActivityUI
    {
        IActivityProxyEx Activity { get; }

        bool Enabled { get; }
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

        int MaxDescriptionWidth { get; set; }

        bool UseCompactLayout { get; set; }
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

        IWorkflow Workflow { get; }

        /// <summary>Whether dragging moves the view instead of selecting.</summary>
        bool PanMode { get; set; }

        bool ContainsFocus { get; }

        bool Focus();

        void SuspendDrawing();

        void ResumeDrawing();
    }

    /// <summary>An undo manager that undoes or redoes several transactions at once, the latest first.</summary>
    public interface IMultiUndo
    {
        string[] UndoTransactions { get; }

        string[] RedoTransactions { get; }

        void Undo(int times);

        void Redo(int times);
    }

    /// <summary>A view whose content can be fetched again.</summary>
    public interface IRefreshView
    {
        bool CanRefresh { get; }

        void Refresh();
    }

    /// <summary>A view that can show its activities in the compact layout.</summary>
    public interface ISupportCompactLayout
    {
        bool UseCompactLayout { get; set; }
    }

    /// <summary>The properties pane: the categories of the selected activity's properties, and their saved layout.</summary>
    public interface IPropertiesViewer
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
    }
}

namespace Obnevio.Workflow.UI.Canvas.Printing
{
    /// <summary>A view that can be printed.</summary>
    public interface ISupportPrinting
    {
        bool CanPrint { get; }

        void ShowPrintDialog();

        void ShowPrintPreviewDialog();

        void ShowPageSetupDialog();
    }
}
