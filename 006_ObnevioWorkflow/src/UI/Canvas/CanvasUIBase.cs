/*
 * Builds the editing surface of a workflow. CanvasUIBase is the root composite shape and also
 * holds the state of the whole canvas: zoom, compact layout, right-to-left, description width, the
 * drag being tracked and the shape under the mouse. It subscribes to the workflow, so each add,
 * move or remove of an activity rebuilds the shapes of the affected parent, prunes the selection
 * and lays the canvas out again. SelectionManager keeps the selected shapes with the focus at
 * index 0, and the mouse and command managers turn clicks and arrow keys into calls on it. The
 * edit-menu methods work on proxies, not shapes, wrapping each change in one undo transaction.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Obnevio.ComponentModel;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI.Adornments;

namespace Obnevio.Workflow.UI
{
    /// <summary>
    /// The shape of a workflow's root on a canvas, and the canvas itself: zoom level, compact
    /// layout, the selection, the shapes of all activities (made again as the workflow changes),
    /// and the mouse and key handling of the control showing it.
    /// </summary>
    public class CanvasUIBase : CompositeActivityUI, IWorkflowUI, ICanvasUI, ISupportCompactLayout, IWorkflowNotifyTarget, IServiceProvider, ISupportPrinting, ISupportEditMenu
    {
        /// <summary>Copies of the activities last cut or copied on a canvas, for pasting on any canvas of the designer.</summary>
        private static readonly List<IActivityProxyEx> clipboard = new List<IActivityProxyEx>();
        /// <summary>
        /// Handed out only as a clone through ZoomLevels, so no caller can change the levels the
        /// canvas offers; SetZoomLevel itself accepts any value, not just these.
        /// </summary>
        private static readonly decimal[] zoomLevels = { 2m, 1m, 0.75m, 0.5m, 0.25m };
        private readonly SelectionManager selectionManager;
        /// <summary>
        /// Starts at 1, that is 100%; the overridden ZoomLevel and the ICanvasUI property both read
        /// this one field.
        /// </summary>
        private decimal zoomLevel = 1m;
        private bool useCompactLayout, rightToLeft;
        private int? maxDescriptionWidth;
        private IContainerUI container;
        private CanvasMouseEventManager mouseEventManager;
        private CanvasCommandManager commandManager;

        /// <summary>
        /// The base constructor gets the root activity, so this object is the root's own shape; the
        /// subscription made below is undone in Dispose.
        /// </summary>
        public CanvasUIBase(IWorkflow workflow)
            : base(workflow.RootActivity)
        {
            this.Workflow = workflow;
            this.selectionManager = new SelectionManager(this);
            this.ShowActivityDescriptionsByDefault = true;
            this.ShowActivitySummariesByDefault = true;
            workflow.SubscribeToNotifications(this);
        }

        /// <summary>The zoom levels, largest first (one Zoom_Percent text each).</summary>
        public static decimal[] ZoomLevels
        {
            get { return (decimal[])zoomLevels.Clone(); }
        }

        public IWorkflow Workflow { get; private set; }

        public WorkflowUIDisplayStyle Style { get; set; }

        public ISelectionManager SelectionManager
        {
            get { return this.selectionManager; }
        }

        public IActivityUI RootActivityUI
        {
            get { return this; }
        }

        /// <summary>Where property selections of this canvas go (the properties pane); none here.</summary>
        public virtual IPropertySelector PropertySelector
        {
            get { return null; }
        }

        public override IContainerUI Container
        {
            get { return this.container; }
        }

        IContainerUI IWorkflowUI.Container
        {
            get { return this.container; }
        }

        public override decimal ZoomLevel
        {
            get { return this.zoomLevel; }
        }

        decimal ICanvasUI.ZoomLevel
        {
            get { return this.zoomLevel; }
            // The public override is read-only, so a zoom change must come through this setter,
            // which notifies and relays out through SetZoomLevel.
            set { this.SetZoomLevel(value); }
        }

        public override bool UseCompactLayout
        {
            get { return this.useCompactLayout; }
        }

        bool ICanvasUI.UseCompactLayout
        {
            get { return this.useCompactLayout; }
            // Both interfaces share the field and the setter, so toggling through either one
            // notifies and relays out exactly once.
            set { this.SetCompactLayout(value); }
        }

        bool ISupportCompactLayout.UseCompactLayout
        {
            get { return this.useCompactLayout; }
            set { this.SetCompactLayout(value); }
        }

        public override bool RightToLeft
        {
            get { return this.rightToLeft; }
        }

        public override int? MaxDescriptionWidth
        {
            get { return this.maxDescriptionWidth; }
        }

        int? ICanvasUI.MaxDescriptionWidth
        {
            get { return this.maxDescriptionWidth; }
            // Unlike zoom and compact layout, this relays out even when the value is unchanged,
            // and raises no NotifyViewChanged.
            set
            {
                this.maxDescriptionWidth = value;
                this.PerformLayout();
            }
        }

        public bool ShowActivityDescriptionsByDefault { get; set; }

        public bool CanPrint
        {
            get { return true; }
        }

        public System.Drawing.Printing.PageSettings PageSettings { get; set; }

        public void ShowPrintDialog()
        {
            CanvasPrintManager.Instance.ShowPrintDialog(this);
        }

        public void ShowPrintPreviewDialog()
        {
            CanvasPrintManager.Instance.ShowPrintPreviewDialog(this);
        }

        public void ShowPageSetupDialog()
        {
            CanvasPrintManager.Instance.ShowPageSetupDialog(this);
        }

        public bool ShowActivitySummariesByDefault { get; set; }

        internal CanvasMouseEventManager MouseEventManager
        {
            // Made on first use rather than in the constructor, so an override of
            // NewMouseEventManager in a derived class runs on a fully constructed object.
            get { return this.mouseEventManager ?? (this.mouseEventManager = this.NewMouseEventManager()); }
        }

        internal CanvasCommandManager CommandManager
        {
            get { return this.commandManager ?? (this.commandManager = this.NewCommandManager()); }
        }

        /// <summary>Makes the mouse handling of the canvas (a flowchart canvas makes its own kind).</summary>
        internal virtual CanvasMouseEventManager NewMouseEventManager()
        {
            // Overriding either this or CreateMouseEventHandler changes the manager the canvas
            // uses.
            return this.CreateMouseEventHandler();
        }

        internal virtual CanvasCommandManager NewCommandManager()
        {
            return this.CreateCommandManager();
        }

        /// <summary>Shows the canvas in the container (null takes it out).</summary>
        internal void SetContainer(IContainerUI container, bool rightToLeft)
        {
            // The container is stored even when the direction is unchanged. Only a change of
            // direction notifies, with equal old and new zoom and true as the last argument, where
            // zoom and compact-layout changes pass false.
            this.container = container;
            if (this.rightToLeft != rightToLeft)
            {
                this.rightToLeft = rightToLeft;
                this.NotifyViewChanged(this.zoomLevel, this.zoomLevel, true);
            }
        }

        private void SetZoomLevel(decimal value)
        {
            // Setting the same level again returns here, so it neither notifies nor relays out;
            // otherwise the old and new levels are passed, for example 1 and 0.75, before the
            // layout runs.
            if (value == this.zoomLevel)
                return;
            decimal old = this.zoomLevel;
            this.zoomLevel = value;
            this.NotifyViewChanged(old, value, false);
            this.PerformLayout();
        }

        private void SetCompactLayout(bool value)
        {
            // Same early return as zoom: notification only on a real change, then layout.
            if (value == this.useCompactLayout)
                return;
            this.useCompactLayout = value;
            this.NotifyViewChanged(this.zoomLevel, this.zoomLevel, false);
            this.PerformLayout();
        }

        /// <summary>Where something is dragged over the canvas, and the drop zone it would land in; null when nothing is.</summary>
        internal Point? DragLocation { get; private set; }

        internal IDropZone DragZone { get; private set; }

        /// <summary>The shape under the mouse.</summary>
        public IActivityUI HotActivity { get; internal set; }

        public override void UpdateLayout()
        {
            this.UpdateLayout(false);
        }

        /// <summary>Lays the canvas out, filling at least the container's visible area (less the vertical bar when it is assumed).</summary>
        protected virtual void UpdateLayout(bool useVScrollBar)
        {
            // With no container the minimum is Size.Empty, so the layout gets no floor. With the
            // bar assumed, an 800-pixel-wide area and a 17-pixel bar lay out at 783.
            Size minimum = this.Container == null ? Size.Empty : this.Container.MinimumCanvasSize;
            this.LayoutComposite(minimum.Width - (useVScrollBar ? this.Container.VerticalScrollBar.Width : 0), minimum.Height);
        }

        protected virtual CanvasMouseEventManager CreateMouseEventHandler()
        {
            return new CanvasMouseEventManager(this);
        }

        protected virtual CanvasCommandManager CreateCommandManager()
        {
            return new CanvasCommandManager(this);
        }

        /// <summary>Follows a drag at the point (null: the drag ended): the nearest drop zone within reach snaps.</summary>
        internal IDropZone TrackDrag(Point? location)
        {
            this.DragLocation = location;
            this.DragZone = null;
            if (location != null && !this.ReadOnly)
            {
                // Reach and distance are Manhattan distances from the point to each zone's
                // rectangle, zero when the point is inside. With ImageSize 32 the reach is 64.
                int reach = 2 * this.LayoutConstants["ImageSize"], best = int.MaxValue;
                foreach (IDropZone zone in this.GetAllDropZones())
                {
                    Rectangle r = zone.Bounds;
                    // For a zone spanning x 100 to 140 and y 50 to 60, and the point at (150, 80):
                    // dx is 10 and dy is 20. The sum, 30, is within 64, so the zone is a
                    // candidate.
                    int dx = Math.Max(0, Math.Max(r.Left - location.Value.X, location.Value.X - r.Right));
                    int dy = Math.Max(0, Math.Max(r.Top - location.Value.Y, location.Value.Y - r.Bottom));
                    // The strict less-than keeps the first zone found when two lie at the same
                    // distance.
                    if (dx + dy <= reach && dx + dy < best)
                    {
                        best = dx + dy;
                        this.DragZone = zone;
                    }
                }
            }
            // Invalidates even when the drag ended or the canvas is read-only, so zones drawn for
            // an earlier position are erased.
            this.Invalidate();
            return this.DragZone;
        }

        public override void Draw(Graphics g)
        {
            // Shapes are drawn first so the drop zones and the cursor shadow lie over them; zones
            // show only while a drag is tracked, and only for expanded composites whose ancestors
            // are all expanded.
            base.Draw(g);
            if (this.DragLocation == null)
                return;
            foreach (CompositeActivityUI composite in this.GetAllActivities().OfType<CompositeActivityUI>())
                if (composite.IsExpanded && !composite.IsAncestorCollapsed)
                    this.DrawDropZones(g, composite);
            this.DrawCursorShadow(g);
        }

        /// <summary>
        /// Draws the root's parts, and the start and finish shapes where a canvas lays out its start and finish
        /// images ("StartImage", "FinishImage"): the images it draws there are blank placeholders (the first
        /// commit holds none), so the shapes stand under them in the colours the minimap marks them with.
        /// </summary>
        protected override void DrawContent(Graphics g)
        {
            base.DrawContent(g);
            Rectangle start = this.GetComponentBounds("StartImage"), finish = this.GetComponentBounds("FinishImage");
            // The smoothing mode is saved and put back so anti-aliasing does not carry over into
            // drawing done after this method; an empty bounds skips its shape.
            System.Drawing.Drawing2D.SmoothingMode smoothing = g.SmoothingMode;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            if (!start.IsEmpty)
                g.FillEllipse(Drawing.MinimapTheme.StartIndicatorBrush, start);
            if (!finish.IsEmpty)
                g.FillEllipse(Drawing.MinimapTheme.FinishIndicatorBrush, finish);
            g.SmoothingMode = smoothing;
        }

        /// <summary>Draws the drop zones of the shape while something is dragged.</summary>
        protected virtual void DrawDropZones(Graphics g, ICompositeActivityUI activity)
        {
            // The cast requires each composite passed in to be a CompositeActivityUI; the zone
            // equal to DragZone is drawn as the one the drop would land in.
            foreach (IDropZone zone in ((CompositeActivityUI)activity).DropZones)
                zone.DrawActive(g, zone == this.DragZone);
        }

        /// <summary>Draws the outline of what is dragged at the mouse.</summary>
        protected virtual void DrawCursorShadow(Graphics g)
        {
            // Depends on Draw having returned when DragLocation is null. With ImageSize 32 and the
            // mouse at (200, 150), the dashed square is 32 by 32 at (184, 134).
            int size = this.LayoutConstants["ImageSize"];
            using (Pen pen = new Pen(SystemColors.ControlDark) { DashStyle = System.Drawing.Drawing2D.DashStyle.Dash })
                g.DrawRectangle(pen, this.DragLocation.Value.X - size / 2, this.DragLocation.Value.Y - size / 2, size, size);
        }

        #region Edit menu

        /// <summary>The selected activities (not the workflow itself), those inside another selected one left out, in workflow order.</summary>
        private List<IActivityProxyEx> SelectedActivities
        {
            get
            {
                // The canvas's own shape is left out first, so the root activity is never cut,
                // copied or deleted.
                List<IActivityProxyEx> selected = this.SelectionManager.SelectedActivities.Where(ui => ui != this).Select(ui => ui.Activity).ToList();
                // Walking the workflow's activities puts the result in workflow order whatever
                // order the user selected in. Dropping nested ones means that selecting a
                // composite and one of its children copies or removes the child only once, inside
                // its parent.
                return this.Workflow.GetAllActivities().Where(a => selected.Contains(a) && !selected.Any(other => other != a && ProxyTokenService.IsInside(a, other))).ToList();
            }
        }

        private IMultiUndo History
        {
            // Null when the undo manager is not an IMultiUndo; then CanUndo and CanRedo are false.
            get { return this.Workflow.UndoManager as IMultiUndo; }
        }

        public bool CanUndo()
        {
            return !this.ReadOnly && this.History != null && this.History.UndoTransactions.Length > 0;
        }

        public bool CanRedo()
        {
            return !this.ReadOnly && this.History != null && this.History.RedoTransactions.Length > 0;
        }

        public bool CanCut()
        {
            // Cut removes activities, so it has the same conditions as Delete.
            return this.CanDelete();
        }

        public bool CanCopy()
        {
            // Unlike Paste and Delete, copying ignores ReadOnly, so activities can be copied out
            // of a read-only canvas.
            return this.SelectedActivities.Count > 0;
        }

        public bool CanPaste()
        {
            return !this.ReadOnly && clipboard.Count > 0;
        }

        public bool CanDelete()
        {
            return !this.ReadOnly && this.SelectedActivities.Count > 0;
        }

        public bool CanSelectAll()
        {
            return this.Workflow.RootActivity.Children.Count > 0;
        }

        public void Undo()
        {
            if (this.CanUndo())
                this.History.Undo(1);
        }

        public void Redo()
        {
            if (this.CanRedo())
                this.History.Redo(1);
        }

        public void Cut()
        {
            if (!this.CanCut())
                return;
            // The copies are taken before the activities leave the workflow.
            this.Copy();
            this.RemoveSelected(Obnevio.Workflow.Designer.Resources.Command_Cut);
        }

        /// <summary>Keeps copies of the selected activities (as they are now) for Paste.</summary>
        public void Copy()
        {
            List<IActivityProxyEx> selected = this.SelectedActivities;
            if (selected.Count == 0)
                return;
            // Cleared only after a non-empty selection is found, so a copy with nothing selected
            // keeps the earlier clipboard. Cloning here means later edits to the originals do not
            // change what is pasted.
            clipboard.Clear();
            clipboard.AddRange(selected.Select(a => a.Clone()));
        }

        /// <summary>Inserts copies of the cut or copied activities after the selected activity (at the end of the workflow when none is), one undo step, and selects them.</summary>
        public void Paste()
        {
            if (!this.CanPaste())
                return;
            IActivityProxyEx focus = this.SelectionManager.SelectionFocus == null ? null : this.SelectionManager.SelectionFocus.Activity;
            // With no focus, or with the root in focus (it has no parent), the copies go to the
            // end of the root. Otherwise they go after the focus in its parent: focus at index 2
            // places them at 3, 4 and on.
            ICompositeActivityProxyEx parent = focus == null || focus.Parent == null ? this.Workflow.RootActivity : focus.Parent;
            int index = focus == null || focus.Parent == null ? parent.Children.Count : parent.Children.IndexOf(focus) + 1;
            // Cloned again so the same clipboard can be pasted many times, each paste inserting
            // new objects.
            List<IActivityProxyEx> pasted = clipboard.Select(a => a.Clone()).ToList();
            this.Workflow.UndoManager.BeginTransaction();
            try
            {
                foreach (IActivityProxyEx copy in pasted)
                    parent.InsertChild(index++, copy);
            }
            finally
            {
                // In finally, so the transaction is closed even when an insert throws; its text
                // reads like the command followed by "A, B".
                this.Workflow.UndoManager.EndTransaction(Describe(Obnevio.Workflow.Designer.Resources.Command_Paste, pasted));
            }
            // The first call clears the selection and the rest add to it. Because Select inserts
            // at index 0, the last pasted activity ends up as the focus.
            for (int i = 0; i < pasted.Count; i++)
                this.SelectionManager.SelectActivity(pasted[i], i == 0);
        }

        public void Delete()
        {
            if (this.CanDelete())
                this.RemoveSelected(Obnevio.Workflow.Designer.Resources.Command_Delete);
        }

        public void SelectAll()
        {
            // Only the first shape clears the selection. As each later one is inserted at the
            // front, the last shape in tree order becomes the focus. Nested shapes are selected
            // too; SelectedActivities drops them again for edits.
            bool first = true;
            foreach (IActivityUI ui in this.GetAllActivities())
                if (ui != this)
                {
                    ((SelectionManager)this.SelectionManager).Select(ui, first);
                    first = false;
                }
        }

        /// <summary>Takes the selected activities out of the workflow, one undo step described by the command.</summary>
        private void RemoveSelected(string command)
        {
            // Nested activities are already excluded, so none is removed through a parent that was
            // itself just removed.
            List<IActivityProxyEx> selected = this.SelectedActivities;
            this.Workflow.UndoManager.BeginTransaction();
            try
            {
                foreach (IActivityProxyEx activity in selected)
                    activity.Parent.RemoveChild(activity);
            }
            finally
            {
                this.Workflow.UndoManager.EndTransaction(Describe(command, selected));
            }
        }

        private static string Describe(string command, IEnumerable<IActivityProxyEx> activities)
        {
            // For example "Delete Send, Wait": the command text, a space, then the display names
            // joined by commas.
            return command + " " + string.Join(", ", activities.Select(a => a.DisplayName));
        }

        #endregion

        public IActivityUI GetActivityUI(IActivityProxyEx activity)
        {
            // A linear search that walks the whole shape tree on each call.
            return this.GetAllActivities().FirstOrDefault(ui => ui.Activity == activity);
        }

        public IList<IActivityUI> GetAllActivities()
        {
            // Depth-first pre-order, the canvas first. Children are pushed in reverse so the first
            // child pops first: a root with children A (holding A1) and B gives root, A, A1, B.
            List<IActivityUI> all = new List<IActivityUI>();
            Stack<ActivityUI> pending = new Stack<ActivityUI>();
            pending.Push(this);
            while (pending.Count > 0)
            {
                ActivityUI ui = pending.Pop();
                all.Add(ui);
                CompositeActivityUI composite = ui as CompositeActivityUI;
                if (composite != null)
                    for (int i = composite.ChildUIs.Count - 1; i >= 0; i--)
                        pending.Push(composite.ChildUIs[i]);
            }
            return all;
        }

        public override object GetService(Type serviceType)
        {
            // The canvas answers first, then the workflow, else null; for example, asking for
            // ICanvasUI returns this canvas.
            if (serviceType.IsInstanceOfType(this))
                return this;
            if (serviceType.IsInstanceOfType(this.Workflow))
                return this.Workflow;
            return null;
        }

        public override void Dispose()
        {
            // Unsubscribes before the base disposes, balancing the subscription made in the
            // constructor.
            this.Workflow.UnsubscribeFromNotifications(this);
            base.Dispose();
        }

        /// <summary>The shapes of the parent's children are made again and the canvas laid out.</summary>
        private void OnChildrenChanged(ICompositeActivityProxyEx parent)
        {
            // A null parent, or one with no shape on this canvas, changes nothing.
            CompositeActivityUI ui = (parent == null ? null : this.GetActivityUI(parent)) as CompositeActivityUI;
            if (ui == null)
                return;
            // Rebuilding the children replaces their shape objects, so the selection is pruned of
            // the old ones before layout.
            ui.CreateChildren();
            this.selectionManager.Prune();
            this.PerformLayout();
        }

        void IWorkflowNotifyTarget.OnActivityAdded(IWorkflow workflow, IActivityProxyEx activity)
        {
            this.OnChildrenChanged(activity.Parent);
        }

        void IWorkflowNotifyTarget.OnActivityMoved(IWorkflow workflow, IActivityProxyEx activity, ICompositeActivityProxyEx previousParent, int previousIndex)
        {
            // The old parent is always rebuilt, the new one only when different, so a move within
            // one parent rebuilds it once.
            this.OnChildrenChanged(previousParent);
            if (activity.Parent != previousParent)
                this.OnChildrenChanged(activity.Parent);
        }

        void IWorkflowNotifyTarget.OnActivityRemoved(IWorkflow workflow, IActivityProxyEx activity, ICompositeActivityProxyEx previousParent, int previousIndex)
        {
            this.OnChildrenChanged(previousParent);
        }

        void IWorkflowNotifyTarget.OnActivityCopied(IWorkflow workflow, IActivityProxyEx source, IActivityProxyEx copy)
        {
        }

        void IWorkflowNotifyTarget.OnActivityUpdated(IWorkflow workflow, IActivityProxyEx activity, string reason)
        {
            // An update keeps the existing shapes and only lays the canvas out again.
            this.PerformLayout();
        }
    }

    /// <summary>The selected shapes of a canvas, the focused one first.</summary>
    public class SelectionManager : ISelectionManager
    {
        private readonly CanvasUIBase canvas;
        private readonly List<IActivityUI> selected = new List<IActivityUI>();

        public SelectionManager(CanvasUIBase canvas)
        {
            this.canvas = canvas;
        }

        public event EventHandler SelectionFocusChanged;

        public IActivityUI SelectionFocus
        {
            // The focus is whatever sits at index 0; Select and Prune keep it there.
            get { return this.selected.Count > 0 ? this.selected[0] : null; }
        }

        public IList<IActivityUI> SelectedActivities
        {
            // A read-only wrapper, so callers change the selection only through Select.
            get { return this.selected.AsReadOnly(); }
        }

        public void SelectActivity(IActivityProxyEx activity, bool clear)
        {
            this.Select(this.canvas.GetActivityUI(activity), clear);
        }

        /// <summary>Makes the shape the focus (clear: the only selected one; else added, or taken out when it was selected).</summary>
        public void Select(IActivityUI ui, bool clear)
        {
            // For example: with clear, the shape becomes the only one selected. Without clear, a
            // selected shape is taken out and the next one becomes the focus, while an unselected
            // one goes to the front. A null shape with clear empties the selection.
            IActivityUI focus = this.SelectionFocus;
            if (clear)
                this.selected.Clear();
            if (ui != null)
            {
                if (!clear && this.selected.Remove(ui))
                {
                    this.Changed(focus);
                    return;
                }
                this.selected.Insert(0, ui);
            }
            this.Changed(focus);
        }

        /// <summary>Drops the shapes no longer on the canvas.</summary>
        internal void Prune()
        {
            IActivityUI focus = this.SelectionFocus;
            IList<IActivityUI> all = this.canvas.GetAllActivities();
            // Shapes are compared by reference, so a shape replaced by CreateChildren counts as
            // gone even when its activity remains.
            this.selected.RemoveAll(ui => !all.Contains(ui));
            this.Changed(focus);
        }

        private void Changed(IActivityUI oldFocus)
        {
            // Always repaints; the event fires only when the focus object itself changed.
            this.canvas.Invalidate();
            if (oldFocus != this.SelectionFocus)
                this.SelectionFocusChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>What a canvas does with the mouse: a click selects the shape under it (with Ctrl, adds or removes it) or works an adornment.</summary>
    public class CanvasMouseEventManager
    {
        public CanvasMouseEventManager(CanvasUIBase canvas)
        {
            this.Canvas = canvas;
        }

        public CanvasUIBase Canvas { get; private set; }

        public virtual bool OnMouseDown(Point location, MouseButtons button)
        {
            // Adornments of all shapes are tried before any shape, in tree order. The first one
            // that handles the click ends it and leaves the selection untouched. Each shape must
            // be an ActivityUI for the cast.
            foreach (IActivityUI ui in this.Canvas.GetAllActivities())
                foreach (IActivityUIAdornment adornment in ((ActivityUI)ui).Adornments)
                    if (adornment.Visible && adornment.Bounds.Contains(location) && adornment.OnClick())
                        return true;
            IActivityUI hit = this.Canvas.GetActivityAtPoint(location);
            ((SelectionManager)this.Canvas.SelectionManager).Select(hit, (Control.ModifierKeys & Keys.Control) == 0);
            return hit != null;
        }

        /// <summary>The shape under the mouse becomes the hot one.</summary>
        public virtual void OnMouseMove(Point location)
        {
            IActivityUI hot = this.Canvas.GetActivityAtPoint(location);
            // Repaints only when the hot shape changes, not on every mouse move.
            if (hot == this.Canvas.HotActivity)
                return;
            this.Canvas.HotActivity = hot;
            this.Canvas.Invalidate();
        }

        public virtual bool OnMouseDoubleClick(Point location, MouseButtons button)
        {
            // Double-clicks are not handled here; the method is virtual so a derived manager can
            // take them.
            return false;
        }
    }

    /// <summary>What a canvas does with keys: the arrows move the selection to the previous or next activity.</summary>
    public class CanvasCommandManager
    {
        public CanvasCommandManager(CanvasUIBase canvas)
        {
            this.Canvas = canvas;
        }

        public CanvasUIBase Canvas { get; private set; }

        public virtual bool HandleDialogKeyPress(Keys key)
        {
            if (key != Keys.Up && key != Keys.Down)
                return false;
            IList<IActivityUI> all = this.Canvas.GetAllActivities();
            // Steps through the pre-order list: with root, A, A1, B and A1 in focus, Down selects
            // B. With no focus IndexOf gives -1, so Down reaches the canvas itself at index 0,
            // while Up gives -2.
            int index = all.IndexOf(this.Canvas.SelectionManager.SelectionFocus) + (key == Keys.Down ? 1 : -1);
            // At either end the key is left unhandled and false is returned.
            if (index < 0 || index >= all.Count)
                return false;
            ((SelectionManager)this.Canvas.SelectionManager).Select(all[index], true);
            return true;
        }
    }
}
