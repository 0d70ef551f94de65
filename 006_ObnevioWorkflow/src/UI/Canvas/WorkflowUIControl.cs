/*
 * Hosts a workflow canvas in a scrollable WinForms control and serves as the container the canvas
 * talks back to. The canvas reaches its container through IContainerUI for its minimum size, the
 * scroll bars and redraws in canvas coordinates. The control shifts painting and mouse positions
 * by the scroll offset so that the canvas works only in its own coordinates. WorkflowUIDocument
 * wraps the control as a tab and tracks the modified state. CanvasDragDropManager passes drags
 * that do not involve toolbox items to static event handlers.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Obnevio.UI;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.UI
{
    /// <summary>The control a canvas is drawn in, as the canvas sees it: its size, scroll bars and redrawing.</summary>
    public interface IContainerUI : IWin32Window
    {
        /// <summary>The smallest size the canvas takes: the visible area.</summary>
        Size MinimumCanvasSize { get; }

        CanvasScrollBar VerticalScrollBar { get; }

        CanvasScrollBar HorizontalScrollBar { get; }

        bool DrawBorder { get; }

        /// <summary>The display style of the view shown (kept for the next view while none is).</summary>
        WorkflowUIDisplayStyle Style { get; set; }

        /// <summary>How far the view is scrolled right (0 when the bar is hidden).</summary>
        int EffectiveHorizontalScrollBarValue { get; }

        int EffectiveVerticalScrollBarValue { get; }

        /// <summary>The width the vertical bar takes (0 when hidden).</summary>
        int EffectiveVerticalScrollBarWidth { get; }

        /// <summary>Whether dragging moves the view instead of selecting.</summary>
        bool PanMode { get; set; }

        /// <summary>
        /// useVScrollBar tells whether the vertical bar takes width away from the visible area
        /// before the comparison is made.
        /// </summary>
        bool IsHorizontalScrollBarNeeded(int canvasWidth, bool useVScrollBar);

        bool IsVerticalScrollBarNeeded(int canvasHeight, bool useHScrollBar);

        /// <summary>Redraws the canvas rectangle (canvas coordinates).</summary>
        void Invalidate(Rectangle rectangle);

        void SuspendDrawing();

        void ResumeDrawing();

        /// <summary>The canvas was laid out: scroll bars follow its size.</summary>
        void OnCanvasLayoutChanged();
    }

    /// <summary>A scroll bar of the canvas control.</summary>
    public class CanvasScrollBar
    {
        private readonly ScrollBar bar;

        public CanvasScrollBar(ScrollBar bar)
        {
            this.bar = bar;
        }

        public int Width
        {
            get { return this.bar.Width; }
        }

        public int Height
        {
            get { return this.bar.Height; }
        }

        public bool IsVisible
        {
            get { return this.bar.Visible; }
        }

        public int Value
        {
            get { return this.bar.Value; }
            // Clamps to 0..MaximumScrollValue, so callers can pass raw arithmetic results.
            // Example: with Maximum 999 and LargeChange 300, 900 becomes 700 and -5 becomes 0.
            set { this.bar.Value = Math.Max(0, Math.Min(value, this.MaximumScrollValue)); }
        }

        /// <summary>The largest value the bar can take (its range less the visible part).</summary>
        public int MaximumScrollValue
        {
            // Range 0..999 with LargeChange 300 gives 999 - 300 + 1 = 700, so a value of 700 shows
            // the last 300 pixels.
            get { return Math.Max(0, this.bar.Maximum - this.bar.LargeChange + 1); }
        }
    }

    /// <summary>
    /// The control showing a workflow canvas: draws it scrolled, passes the mouse and keys to
    /// it, and in pan mode moves the view with the mouse.
    /// </summary>
    public class WorkflowUIControl : UserControl, IWorkflowUIControl, IContainerUI
    {
        private readonly VScrollBar vertical = new VScrollBar { Dock = DockStyle.Right, Visible = false };
        private readonly HScrollBar horizontal = new HScrollBar { Dock = DockStyle.Bottom, Visible = false };
        private readonly CanvasScrollBar verticalBar, horizontalBar;
        private CanvasUIBase canvas;
        /// <summary>
        /// A nesting counter: drawing resumes only when every SuspendDrawing call has been matched
        /// by a ResumeDrawing call.
        /// </summary>
        private int drawingSuspended;
        /// <summary>
        /// Both points are in client coordinates. panStart is set only in pan mode; dragStart is
        /// set only on a left press over empty canvas.
        /// </summary>
        private Point? panStart, dragStart;
        /// <summary>
        /// Remembers a style set while no canvas is attached, so the next canvas gets it.
        /// </summary>
        private WorkflowUIDisplayStyle? style;
        private bool readOnly;

        public WorkflowUIControl()
            : this(null)
        {
        }

        public WorkflowUIControl(CanvasUIBase canvas)
        {
            this.DoubleBuffered = true;
            this.AllowDrop = true;
            this.BackColor = SystemColors.Window;
            this.verticalBar = new CanvasScrollBar(this.vertical);
            this.horizontalBar = new CanvasScrollBar(this.horizontal);
            // Painting is shifted by the bars' values, so any scroll needs a full repaint.
            this.vertical.Scroll += (s, e) => this.Invalidate();
            this.horizontal.Scroll += (s, e) => this.Invalidate();
            this.Controls.Add(this.vertical);
            this.Controls.Add(this.horizontal);
            this.WorkflowUI = canvas;
        }

        public event EventHandler<ChangedEventArgs<IWorkflowUI>> WorkflowUIChanged;

        public IWorkflowUI WorkflowUI
        {
            get { return this.canvas; }
            set
            {
                CanvasUIBase old = this.canvas;
                // Assigning the same canvas again does nothing and raises no event.
                if (old == value)
                    return;
                if (old != null)
                    old.SetContainer(null, false);
                // The cast makes CanvasUIBase a precondition; any other IWorkflowUI throws
                // InvalidCastException.
                this.canvas = (CanvasUIBase)value;
                if (this.canvas != null)
                {
                    // The remembered style is applied before the container is set and the canvas
                    // is laid out.
                    if (this.style != null)
                        this.canvas.Style = this.style.Value;
                    this.canvas.SetContainer(this, this.RightToLeft == System.Windows.Forms.RightToLeft.Yes);
                    this.canvas.PerformLayout();
                }
                // Raised for every real change, including to or from null, with both the old and
                // the new canvas.
                this.WorkflowUIChanged?.Invoke(this, new ChangedEventArgs<IWorkflowUI>(old, value));
            }
        }

        /// <summary>Setting a workflow shows it on a view in this control's style; a run-time view (an instance's) refuses changes.</summary>
        public IWorkflow Workflow
        {
            get { return this.canvas == null ? null : this.canvas.Workflow; }
            set
            {
                // The new view is created in the current style. A RunTimeView style, or an earlier
                // ReadOnly = true, makes it read-only.
                this.WorkflowUI = value == null ? null : WorkflowSerializer.Instance.CreateWorkflowUI(value, this.Style);
                if (this.canvas != null)
                    this.canvas.ReadOnly = this.readOnly || this.Style == WorkflowUIDisplayStyle.RunTimeView;
            }
        }

        public bool PanMode { get; set; }

        public bool ReadOnly
        {
            // With no canvas this reports false even after ReadOnly was set to true; the stored
            // flag is applied only when Workflow is assigned.
            get { return this.canvas != null && this.canvas.ReadOnly; }
            set
            {
                this.readOnly = value;
                if (this.canvas != null)
                    this.canvas.ReadOnly = value;
            }
        }

        public Size MinimumCanvasSize
        {
            get { return this.ClientSize; }
        }

        public CanvasScrollBar VerticalScrollBar
        {
            get { return this.verticalBar; }
        }

        public CanvasScrollBar HorizontalScrollBar
        {
            get { return this.horizontalBar; }
        }

        public bool DrawBorder
        {
            get { return this.BorderStyle != BorderStyle.None; }
            set { this.BorderStyle = value ? BorderStyle.FixedSingle : BorderStyle.None; }
        }

        public WorkflowUIDisplayStyle Style
        {
            // With no canvas, returns the remembered style, or the enum default if none was set.
            get { return this.canvas != null ? this.canvas.Style : this.style.GetValueOrDefault(); }
            set
            {
                this.style = value;
                if (this.canvas != null)
                    this.canvas.Style = value;
            }
        }

        public int EffectiveHorizontalScrollBarValue
        {
            get { return this.horizontal.Visible ? this.horizontal.Value : 0; }
        }

        public int EffectiveVerticalScrollBarValue
        {
            get { return this.vertical.Visible ? this.vertical.Value : 0; }
        }

        public int EffectiveVerticalScrollBarWidth
        {
            get { return this.vertical.Visible ? this.vertical.Width : 0; }
        }

        private Point ScrollOffset
        {
            get { return new Point(this.EffectiveHorizontalScrollBarValue, this.EffectiveVerticalScrollBarValue); }
        }

        public bool IsHorizontalScrollBarNeeded(int canvasWidth, bool useVScrollBar)
        {
            // Example: a 400-wide client with a 17-wide vertical bar in use leaves 383, so a
            // 390-wide canvas needs the horizontal bar.
            return canvasWidth > this.ClientSize.Width - (useVScrollBar ? this.vertical.Width : 0);
        }

        public bool IsVerticalScrollBarNeeded(int canvasHeight, bool useHScrollBar)
        {
            return canvasHeight > this.ClientSize.Height - (useHScrollBar ? this.horizontal.Height : 0);
        }

        public void Invalidate(Rectangle rectangle)
        {
            if (this.drawingSuspended > 0)
                return;
            // Turns canvas coordinates into client coordinates, then grows the area by 2 pixels
            // per side. Example: (100,50,40,20) with scroll (30,10) becomes (70,40,40,20), then
            // (68,38,44,24).
            rectangle.Offset(-this.EffectiveHorizontalScrollBarValue, -this.EffectiveVerticalScrollBarValue);
            rectangle.Inflate(2, 2);
            base.Invalidate(rectangle);
        }

        public void SuspendDrawing()
        {
            this.drawingSuspended++;
        }

        public void ResumeDrawing()
        {
            // An extra ResumeDrawing at 0 is ignored. Only the call that brings the count back to
            // 0 repaints.
            if (this.drawingSuspended > 0 && --this.drawingSuspended == 0)
                this.Invalidate();
        }

        public void OnCanvasLayoutChanged()
        {
            if (this.canvas == null)
                return;
            Size client = this.ClientSize;
            // Each bar narrows the other's space, so the vertical need is checked again once the
            // horizontal need is known. Example: client 400×300, bars 17 thick, canvas 410×290: no
            // vertical bar at first, a horizontal bar since 410 > 400, and then a vertical bar
            // since 290 > 300 - 17.
            bool needV = this.IsVerticalScrollBarNeeded(this.canvas.Height, false);
            bool needH = this.IsHorizontalScrollBarNeeded(this.canvas.Width, needV);
            needV |= this.IsVerticalScrollBarNeeded(this.canvas.Height, needH);
            SetBar(this.vertical, needV, this.canvas.Height, client.Height - (needH ? this.horizontal.Height : 0));
            SetBar(this.horizontal, needH, this.canvas.Width, client.Width - (needV ? this.vertical.Width : 0));
            this.Invalidate();
        }

        private static void SetBar(ScrollBar bar, bool visible, int total, int visiblePart)
        {
            bar.Visible = visible;
            if (!visible)
            {
                // A hidden bar is reset to 0, so it adds no offset when it becomes visible again.
                bar.Value = 0;
                return;
            }
            // Maximum is total - 1 and LargeChange is the visible part, so the value runs from 0
            // to total - visiblePart. Example: 1000 and 283 allow 0..717.
            bar.Maximum = Math.Max(0, total - 1);
            bar.LargeChange = Math.Max(1, visiblePart);
            bar.SmallChange = 16;
            // Pulls the value back inside the new range after the canvas shrinks or the window
            // grows.
            bar.Value = Math.Min(bar.Value, Math.Max(0, bar.Maximum - bar.LargeChange + 1));
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // MinimumCanvasSize is the client size, so a resize lays the canvas out again.
            if (this.canvas != null)
                this.canvas.PerformLayout();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (this.canvas == null || this.drawingSuspended > 0)
                return;
            // Shifts the origin by the scroll offset, so the canvas draws in its own coordinates.
            e.Graphics.TranslateTransform(-this.EffectiveHorizontalScrollBarValue, -this.EffectiveVerticalScrollBarValue);
            this.canvas.Draw(e.Graphics);
        }

        private Point ToCanvas(Point location)
        {
            return new Point(location.X + this.ScrollOffset.X, location.Y + this.ScrollOffset.Y);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Taking focus lets key presses reach ProcessDialogKey and the canvas's commands.
            this.Focus();
            if (this.canvas == null)
                return;
            // In pan mode the press only marks the start point and is not passed on to the canvas.
            if (this.PanMode)
                this.panStart = e.Location;
            else
            {
                Point location = this.ToCanvas(e.Location);
                this.canvas.MouseEventManager.OnMouseDown(location, e.Button);
                // GetActivityAtPoint returning the canvas itself means no activity is under the
                // press, so dragging from there may start a drag of the whole workflow.
                if (e.Button == MouseButtons.Left && this.canvas.GetActivityAtPoint(location) == this.canvas)
                    this.dragStart = e.Location;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // The drag starts only once the movement exceeds the system drag size on either axis.
            // Clearing dragStart first makes it start only once per press.
            if (this.dragStart != null && e.Button == MouseButtons.Left
                && (Math.Abs(e.X - this.dragStart.Value.X) > SystemInformation.DragSize.Width || Math.Abs(e.Y - this.dragStart.Value.Y) > SystemInformation.DragSize.Height))
            {
                this.dragStart = null;
                CanvasDragDropManager.StartDrag(this, this.canvas);
                return;
            }
            if (this.panStart == null)
            {
                if (this.canvas != null)
                    this.canvas.MouseEventManager.OnMouseMove(this.ToCanvas(e.Location));
                return;
            }
            if (this.vertical.Visible)
                this.verticalBar.Value = this.vertical.Value + this.panStart.Value.Y - e.Y;
            if (this.horizontal.Visible)
                this.horizontalBar.Value = this.horizontal.Value + this.panStart.Value.X - e.X;
            this.panStart = e.Location;
            this.Invalidate();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // Releasing any button ends both panning and an armed drag.
            this.panStart = this.dragStart = null;
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            if (this.canvas != null && !this.PanMode)
                this.canvas.MouseEventManager.OnMouseDoubleClick(this.ToCanvas(e.Location), e.Button);
        }

        /// <summary>The activity type of a toolbox item dragged here (its proxy type's name), or null.</summary>
        private static Type GetDraggedActivityType(IDataObject data)
        {
            string name = data.GetData(typeof(string)) as string;
            // The dragged string is read as a type name. An unknown name gives null instead of an
            // exception, and only concrete IActivityProxyEx types count.
            Type type = name == null ? null : Type.GetType(name, false);
            return type != null && typeof(IActivityProxyEx).IsAssignableFrom(type) && !type.IsAbstract ? type : null;
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);
            if (this.canvas == null)
                return;
            if (GetDraggedActivityType(e.Data) == null)
            {
                // Data that is not a toolbox item is left to the CanvasDragDropManager handlers to
                // accept or refuse.
                e.Effect = CanvasDragDropManager.OnDragOver(this.canvas, e.Data);
                return;
            }
            // DragEventArgs carries screen coordinates, so they pass through client coordinates to
            // canvas coordinates.
            IDropZone zone = this.canvas.TrackDrag(this.ToCanvas(this.PointToClient(new Point(e.X, e.Y))));
            e.Effect = zone != null ? DragDropEffects.Copy : DragDropEffects.None;
        }

        protected override void OnDragLeave(EventArgs e)
        {
            base.OnDragLeave(e);
            // Ends the drop-zone tracking when the drag leaves without a drop.
            if (this.canvas != null)
                this.canvas.TrackDrag(null);
        }

        /// <summary>A toolbox item dropped on a drop zone: a new activity of its type is inserted there and selected.</summary>
        protected override void OnDragDrop(DragEventArgs e)
        {
            base.OnDragDrop(e);
            if (this.canvas == null)
                return;
            // The zone is read before TrackDrag(null) ends the tracking.
            IDropZone zone = this.canvas.DragZone;
            this.canvas.TrackDrag(null);
            Type type = GetDraggedActivityType(e.Data);
            // Other data goes to the drop handlers and inserts nothing.
            if (type == null)
                CanvasDragDropManager.OnDragDrop(this.canvas, e.Data);
            if (zone == null || type == null)
                return;
            // An error of the new activity (or of the editors its selection builds) is shown as the designer
            // shows errors; let through, it would end the window system's drop and leave the window half updated.
            try
            {
                IActivityProxyEx activity = (IActivityProxyEx)Activator.CreateInstance(type);
                // One undo step, with the changes the activity makes as it comes into the workflow.
                IUndo<UndoOperation> undo = this.canvas.Workflow.UndoManager;
                undo.BeginTransaction();
                try
                {
                    ((ICompositeActivityProxyEx)zone.Target.Activity).InsertChild(zone.Index, activity);
                }
                finally
                {
                    // Called from finally, so the transaction is closed even when the insert
                    // throws. It is named after the new activity.
                    undo.EndTransaction(activity.DisplayName);
                }
                // Selection happens only after a successful insert.
                this.canvas.SelectionManager.SelectActivity(activity, true);
            }
            catch (Exception ex)
            {
                Obnevio.Project.BaseProject.ShowErrorMessage(ex);
            }
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            // The canvas's command manager sees dialog keys first. A key it handles is not
            // processed by the form.
            if (this.canvas != null && this.canvas.CommandManager.HandleDialogKeyPress(keyData))
                return true;
            return base.ProcessDialogKey(keyData);
        }

        protected override void Dispose(bool disposing)
        {
            // Detaches the canvas, so the canvas no longer refers to a disposed container.
            if (disposing && this.canvas != null)
                this.canvas.SetContainer(null, false);
            base.Dispose(disposing);
        }
    }

    /// <summary>The document tab of a workflow: its canvas control, titled with the workflow's name (a star while modified).</summary>
    public class WorkflowUIDocument : BackendUserControl, IWorkflowUIDocument, IWorkflowNotifyTarget
    {
        private readonly WorkflowUIControl control;

        public WorkflowUIDocument(CanvasUIBase canvas)
        {
            this.IsTabbedDocument = true;
            // Each document gets a fresh GUID key, so two tabs showing workflows with the same
            // name still have distinct keys.
            this.Key = Guid.NewGuid().ToString();
            this.control = new WorkflowUIControl(canvas) { Dock = DockStyle.Fill };
            this.Controls.Add(this.control);
            // Property and display-name changes mark the workflow modified, which also updates the
            // title star.
            canvas.Workflow.ActivityPropertyChanged += (s, e) => this.Modified = true;
            canvas.Workflow.ActivityDisplayNameChanged += (s, e) => this.Modified = true;
            // Registers this document for the IWorkflowNotifyTarget callbacks below.
            canvas.Workflow.SubscribeToNotifications(this);
            this.UpdateTitle();
        }

        public IWorkflow Workflow
        {
            get { return this.control.Workflow; }
        }

        public IWorkflowUI WorkflowUI
        {
            get { return this.control.WorkflowUI; }
        }

        public IWorkflowUIControl WorkflowUIControl
        {
            get { return this.control; }
        }

        public new string Name
        {
            // Hides Control.Name and returns the workflow's name.
            get { return this.Workflow.WorkflowName; }
        }

        public string FilePath { get; set; }

        public string AutoSaveFilePath { get; set; }

        public bool Recovered { get; set; }

        public bool HasBeenPublished { get; set; }

        public bool Modified
        {
            get { return this.Workflow.Modified; }
            set
            {
                // Writes through to the workflow's own flag, then refreshes the title.
                this.Workflow.Modified = value;
                this.UpdateTitle();
            }
        }

        private void UpdateTitle()
        {
            string title = this.Name + (this.Modified ? " *" : string.Empty);
            // Title is assigned only when the text actually differs.
            if (title != this.Title)
                this.Title = title;
        }

        // Activities added, moved or removed change the workflow as property changes do.
        void IWorkflowNotifyTarget.OnActivityAdded(IWorkflow workflow, IActivityProxyEx activity)
        {
            this.Modified = true;
        }

        void IWorkflowNotifyTarget.OnActivityMoved(IWorkflow workflow, IActivityProxyEx activity, ICompositeActivityProxyEx previousParent, int previousIndex)
        {
            this.Modified = true;
        }

        void IWorkflowNotifyTarget.OnActivityRemoved(IWorkflow workflow, IActivityProxyEx activity, ICompositeActivityProxyEx previousParent, int previousIndex)
        {
            this.Modified = true;
        }

        /// <summary>
        /// Copies and updates leave the modified flag unchanged.
        /// </summary>
        void IWorkflowNotifyTarget.OnActivityCopied(IWorkflow workflow, IActivityProxyEx source, IActivityProxyEx copy)
        {
        }

        void IWorkflowNotifyTarget.OnActivityUpdated(IWorkflow workflow, IActivityProxyEx activity, string reason)
        {
        }
    }

    /// <summary>
    /// Dragging a whole workflow out of its canvas (from the canvas where no activity stands) and
    /// dropping other things than toolbox items on a canvas: what happens is up to the handlers
    /// (the designer saves the workflow to a file for the drag, opens dropped workflow files).
    /// </summary>
    public static class CanvasDragDropManager
    {
        public static event EventHandler<CanvasDragStartEventArgs> HandleCanvasDragStart;

        public static event EventHandler<CanvasDragOverEventArgs> HandleCanvasDragOver;

        public static event EventHandler<CanvasDragDropEventArgs> HandleCanvasDragDrop;

        /// <summary>Starts the drag a handler fills in (none: no drag); its callback hears how the drag ended.</summary>
        internal static void StartDrag(Control control, IWorkflowUI canvas)
        {
            // The args start cancelled, so without a handler that clears Cancel no drag begins.
            CanvasDragStartEventArgs e = new CanvasDragStartEventArgs(canvas);
            HandleCanvasDragStart?.Invoke(control, e);
            if (e.Cancel)
                return;
            // DoDragDrop blocks until the drag ends, so the callback then receives the final
            // effect.
            DragDropEffects result = control.DoDragDrop(e.Data, e.AllowedEffect);
            e.Callback?.Invoke(e.Data, result);
        }

        internal static DragDropEffects OnDragOver(IWorkflowUI canvas, IDataObject data)
        {
            CanvasDragOverEventArgs e = new CanvasDragOverEventArgs(canvas, data);
            // The sender is the canvas here, whereas StartDrag passes the control.
            HandleCanvasDragOver?.Invoke(canvas, e);
            // Stays None unless a handler sets it, so unhandled data is refused.
            return e.Effect;
        }

        internal static void OnDragDrop(IWorkflowUI canvas, IDataObject data)
        {
            HandleCanvasDragDrop?.Invoke(canvas, new CanvasDragDropEventArgs(canvas, data));
        }

        /// <summary>A drag of the canvas starts: a handler fills Data, AllowedEffect and Callback and clears Cancel.</summary>
        public class CanvasDragStartEventArgs : System.ComponentModel.CancelEventArgs
        {
            public CanvasDragStartEventArgs(IWorkflowUI canvas)
                : base(true)
            {
                this.Canvas = canvas;
                // An empty DataObject with no allowed effect, for a handler to fill.
                this.Data = new DataObject();
                this.AllowedEffect = DragDropEffects.None;
            }

            public IWorkflowUI Canvas { get; private set; }

            public DataObject Data { get; private set; }

            public DragDropEffects AllowedEffect { get; set; }

            public Action<IDataObject, DragDropEffects> Callback { get; set; }
        }

        public class CanvasDragOverEventArgs : EventArgs
        {
            public CanvasDragOverEventArgs(IWorkflowUI canvas, IDataObject data)
            {
                this.Canvas = canvas;
                this.Data = data;
                this.Effect = DragDropEffects.None;
            }

            public IWorkflowUI Canvas { get; private set; }

            public IDataObject Data { get; private set; }

            public DragDropEffects Effect { get; set; }
        }

        public class CanvasDragDropEventArgs : EventArgs
        {
            public CanvasDragDropEventArgs(IWorkflowUI canvas, IDataObject data)
            {
                this.Canvas = canvas;
                this.Data = data;
            }

            public IWorkflowUI Canvas { get; private set; }

            public IDataObject Data { get; private set; }
        }
    }
}
