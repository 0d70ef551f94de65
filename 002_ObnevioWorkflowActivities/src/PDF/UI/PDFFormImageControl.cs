/*
 * Shows the rendered pages of a PDF form in a zoomable image view. A toolbar offers select or pan
 * mode, zoom, paging, and a toggle that enables or disables every form field. Initialize takes a
 * PDFFormImages source, resets the control through Clear, fills the zoom list, loads the starting
 * page and applies the caller's enabled and selected field names. A page that is not yet rendered
 * shows a placeholder until the source's ImageLoaded callback hands LoadImage the bitmap. Field
 * subjects carry an Enable or Disable status that double click, Enter, the context menu and the
 * select-all button change, and each change is reported through the public events.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Obnevio.Collections;
using Obnevio.UI;
using Obnevio.Workflow;
using Obnevio.Workflow.Activities.UI;

namespace Obnevio.Workflow.Activities.PDF.UI
{
    public class PDFFormImageControl : RtlUserControl
    {
        #region dllimport
        /// <summary>
        /// Win32 message that switches a window's redrawing off or on; SuspendDrawing and
        /// ResumeDrawing send it to the parent window.
        /// </summary>
        const int WM_SETREDRAW = 11;

        /// <summary>
        /// Native window message call used only for the redraw switch; wParam carries the on/off
        /// flag.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        static extern int SendMessage(IntPtr hWnd, int wMsg, bool wParam, int lParam);
        #endregion

        #region Event
        /// <summary>
        /// Backing delegate for BeginEditField, raised when the Edit item of the image context menu
        /// is clicked, with that menu item as sender.
        /// </summary>
        private EventHandler beginEditField;
        public event EventHandler BeginEditField
        {
            // Lock-free subscribe: read the current delegate, build the combined one, and swap it
            // in only if the field still holds what was read. If another thread changed it in
            // between, CompareExchange returns the newer delegate and the loop retries with it, so
            // no subscription is lost.
            add
            {
                EventHandler handler = this.beginEditField;
                EventHandler assumed;
                do
                {
                    assumed = handler;
                    EventHandler newHandler = (EventHandler)System.Delegate.Combine(assumed, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref this.beginEditField, newHandler, assumed);
                } while (handler != assumed);
            }
            // Same retry loop as add, using Delegate.Remove; removing a handler that is not
            // subscribed leaves the delegate unchanged.
            remove
            {
                EventHandler handler = this.beginEditField;
                EventHandler assumed;
                do
                {
                    assumed = handler;
                    EventHandler newHandler = (EventHandler)System.Delegate.Remove(assumed, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref this.beginEditField, newHandler, assumed);
                } while (handler != assumed);
            }
        }

        /// <summary>
        /// Raised when field statuses on the current page change through Enter, double click or the
        /// Enable menu item; the old and new values are the statuses before and after.
        /// </summary>
        private EventHandler<ChangedEventArgs<PDFFieldStatus>> selectedFieldsStatusChanged;
        public event EventHandler<ChangedEventArgs<PDFFieldStatus>> SelectedFieldsStatusChanged
        {
            // Uses the same compare-and-retry loop as BeginEditField's add.
            add
            {
                EventHandler<ChangedEventArgs<PDFFieldStatus>> handler = this.selectedFieldsStatusChanged;
                EventHandler<ChangedEventArgs<PDFFieldStatus>> assumed;
                do
                {
                    assumed = handler;
                    EventHandler<ChangedEventArgs<PDFFieldStatus>> newHandler = (EventHandler<ChangedEventArgs<PDFFieldStatus>>)System.Delegate.Combine(assumed, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref this.selectedFieldsStatusChanged, newHandler, assumed);
                } while (handler != assumed);
            }
            remove
            {
                EventHandler<ChangedEventArgs<PDFFieldStatus>> handler = this.selectedFieldsStatusChanged;
                EventHandler<ChangedEventArgs<PDFFieldStatus>> assumed;
                do
                {
                    assumed = handler;
                    EventHandler<ChangedEventArgs<PDFFieldStatus>> newHandler = (EventHandler<ChangedEventArgs<PDFFieldStatus>>)System.Delegate.Remove(assumed, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref this.selectedFieldsStatusChanged, newHandler, assumed);
                } while (handler != assumed);
            }
        }

        /// <summary>
        /// Raised by the select-all button after every field on every page with subjects has been
        /// set to one status.
        /// </summary>
        private EventHandler<ChangedEventArgs<PDFFieldStatus>> allFieldsStatusChanged;
        public event EventHandler<ChangedEventArgs<PDFFieldStatus>> AllFieldsStatusChanged
        {
            add
            {
                EventHandler<ChangedEventArgs<PDFFieldStatus>> handler = this.allFieldsStatusChanged;
                EventHandler<ChangedEventArgs<PDFFieldStatus>> assumed;
                do
                {
                    assumed = handler;
                    EventHandler<ChangedEventArgs<PDFFieldStatus>> newHandler = (EventHandler<ChangedEventArgs<PDFFieldStatus>>)System.Delegate.Combine(assumed, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref this.allFieldsStatusChanged, newHandler, assumed);
                } while (handler != assumed);
            }
            remove
            {
                EventHandler<ChangedEventArgs<PDFFieldStatus>> handler = this.allFieldsStatusChanged;
                EventHandler<ChangedEventArgs<PDFFieldStatus>> assumed;
                do
                {
                    assumed = handler;
                    EventHandler<ChangedEventArgs<PDFFieldStatus>> newHandler = (EventHandler<ChangedEventArgs<PDFFieldStatus>>)System.Delegate.Remove(assumed, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref this.allFieldsStatusChanged, newHandler, assumed);
                } while (handler != assumed);
            }
        }

        /// <summary>
        /// Raised on Ctrl+A inside the image; the control only reports the key, and subscribers
        /// decide what to select.
        /// </summary>
        private EventHandler<System.EventArgs> selectAll;
        public event EventHandler<System.EventArgs> SelectAll
        {
            add
            {
                EventHandler<System.EventArgs> handler = this.selectAll;
                EventHandler<System.EventArgs> assumed;
                do
                {
                    assumed = handler;
                    EventHandler<System.EventArgs> newHandler = (EventHandler<System.EventArgs>)System.Delegate.Combine(assumed, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref this.selectAll, newHandler, assumed);
                } while (handler != assumed);
            }
            remove
            {
                EventHandler<System.EventArgs> handler = this.selectAll;
                EventHandler<System.EventArgs> assumed;
                do
                {
                    assumed = handler;
                    EventHandler<System.EventArgs> newHandler = (EventHandler<System.EventArgs>)System.Delegate.Remove(assumed, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref this.selectAll, newHandler, assumed);
                } while (handler != assumed);
            }
        }

        /// <summary>
        /// Raised from LoadImage once a page's bitmap is shown; the old value is always -1 and the
        /// new one is the current page number.
        /// </summary>
        private EventHandler<ChangedEventArgs<int>> pageChanged;
        public event EventHandler<ChangedEventArgs<int>> PageChanged
        {
            add
            {
                EventHandler<ChangedEventArgs<int>> handler = this.pageChanged;
                EventHandler<ChangedEventArgs<int>> assumed;
                do
                {
                    assumed = handler;
                    EventHandler<ChangedEventArgs<int>> newHandler = (EventHandler<ChangedEventArgs<int>>)System.Delegate.Combine(assumed, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref this.pageChanged, newHandler, assumed);
                } while (handler != assumed);
            }
            remove
            {
                EventHandler<ChangedEventArgs<int>> handler = this.pageChanged;
                EventHandler<ChangedEventArgs<int>> assumed;
                do
                {
                    assumed = handler;
                    EventHandler<ChangedEventArgs<int>> newHandler = (EventHandler<ChangedEventArgs<int>>)System.Delegate.Remove(assumed, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref this.pageChanged, newHandler, assumed);
                } while (handler != assumed);
            }
        }
        #endregion

        #region CurrentPageImageSubjects
        /// <summary>
        /// Subjects of the current page. This is null when no source is set, or a new empty
        /// collection held nowhere when the source has none for that page, so enumerating it yields
        /// nothing and changes made to it are discarded.
        /// </summary>
        private ImageSubjectCollection CurrentPageImageSubjects
        {
            get
            {
                ImageSubjectCollection currentSubjects = null;
                if (pdfFormImages != null && !pdfFormImages.TryGetPageImageSubjects(currentPage, out currentSubjects))
                {
                    currentSubjects = new ImageSubjectCollection();
                }
                return currentSubjects;
            }
        }
        #endregion

        #region Zoom
        /// <summary>
        /// Zoom choices whose numeric values are percentages; PercentFit is 0 and means
        /// fit-to-view. Enum.GetValues lists them by value, so the combo box order is Fit, 25, 50,
        /// 75, 100, 200, 300, 400, which ZoomIn and ZoomOut rely on when scanning.
        /// </summary>
        private enum ZoomFactor
        {
            [Obnevio.Workflow.CommonWorkflowDisplayName("ZoomFactor_Percent25")]
            Percent25 = 025,

            [Obnevio.Workflow.CommonWorkflowDisplayName("ZoomFactor_Percent50")]
            Percent50 = 050,

            [Obnevio.Workflow.CommonWorkflowDisplayName("ZoomFactor_Percent75")]
            Percent75 = 075,

            [Obnevio.Workflow.CommonWorkflowDisplayName("ZoomFactor_Percent100")]
            Percent100 = 100,

            [Obnevio.Workflow.CommonWorkflowDisplayName("ZoomFactor_Percent200")]
            Percent200 = 200,

            [Obnevio.Workflow.CommonWorkflowDisplayName("ZoomFactor_Percent300")]
            Percent300 = 300,

            [Obnevio.Workflow.CommonWorkflowDisplayName("ZoomFactor_Percent400")]
            Percent400 = 400,

            [Obnevio.Workflow.CommonWorkflowDisplayName("ZoomFactor_PercentFit")]
            PercentFit = 000
        }

        /// <summary>
        /// Current image zoom as a truncated percentage, e.g. a fit factor of 0.637 gives 63;
        /// ZoomIn and ZoomOut compare list entries against it.
        /// </summary>
        private int ZoomValue
        {
            get { return (int)(uxImage.ZoomFactor * 100); }
        }

        /// <summary>
        /// When true, Enter, double click and the Enable menu item cannot change field statuses,
        /// and the context menu is not opened at all.
        /// </summary>
        internal bool ReadOnly { get; set; }

        internal int TotalPages
        {
            get { return totalPage; }
        }

        /// <summary>
        /// Last zoom choice, kept separately because in Fit mode the image factor is recomputed on
        /// resize and for each new page.
        /// </summary>
        private ZoomFactor zoom;
        private ZoomFactor Zoom
        {
            get
            {
                return this.zoom;
            }
            // Applies the choice to the image and updates the zoom text and the zoom-in/out
            // buttons. Example: Percent75 gives factor 0.75, enables both buttons and shows
            // (int)(75 + 0.5) = 75; Percent400 gives 4.0 and disables zoom-in; Percent25 disables
            // zoom-out.
            set
            {
                this.zoom = value;

                double zoomFactorValue;
                // Fit takes the image control's fit factor and leaves the zoom-in/out buttons as
                // they were.
                if (value == (int)ZoomFactor.PercentFit)
                {
                    zoomFactorValue = uxImage.ZoomFactorFit;
                    uxZoomScale.Text = CommonWorkflowStrings.ZoomFactor_PercentFit;
                }
                else
                {
                    zoomFactorValue = ((int)value * 1.0) / 100;
                    if (ZoomFactorTooLarge(zoomFactorValue))
                    {
                        uxZoomIn.Enabled = false;
                    }
                    else
                    {
                        uxZoomIn.Enabled = true;
                    }

                    if (ZoomFactorTooSmall(zoomFactorValue))
                    {
                        uxZoomOut.Enabled = false;
                    }
                    else
                    {
                        uxZoomOut.Enabled = true;
                    }
                    // Adding 0.5 before truncating rounds the percentage, so a factor such as
                    // 0.29, whose product is slightly below 29 in floating point, still shows 29.
                    uxZoomScale.Text = string.Format(CommonWorkflowStrings.ZoomFactorFormat, (int)(zoomFactorValue * 100 + 0.5));
                }

                uxImage.ZoomFactor = zoomFactorValue;
            }
        }
        #endregion

        #region Members
        /// <summary>
        /// Page images and field subjects, owned by this control; Clear disposes and nulls them.
        /// </summary>
        private PDFFormImages pdfFormImages;
        /// <summary>
        /// One-based number of the shown page; 0 means no page is loaded, so the first
        /// SetCurrentPage after Clear always reloads.
        /// </summary>
        private int currentPage;
        private int totalPage;
        /// <summary>
        /// Set while UpdateSelectAllButtonCheckState changes the button, so that its CheckedChanged
        /// handler ignores the change.
        /// </summary>
        private bool updatingSelectAllButton;
        /// <summary>
        /// Becomes true at the end of Initialize; until then OnResize does not touch the zoom.
        /// </summary>
        private bool initialized;

        private global::System.ComponentModel.IContainer components;

        private ToolStrip uxLayout;
        private ToolStripButton uxMoving;
        private ToolStripButton uxSelection;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton uxZoomIn;
        private ToolStripButton uxZoomOut;
        private ToolStripComboBox uxZoomScale;
        private ImageControl uxImage;
        private ContextMenuStrip uxImageContextMenu;
        private ToolStripMenuItem uxEditField;
        private ToolStripMenuItem uxEnableField;
        private ToolStripButton uxSelectAll;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripButton uxPreviousPage;
        private ToolStripButton uxFirstPage;
        private ToolStripButton uxLastPage;
        private ToolStripTextBox uxPage;
        private ToolStripButton uxNextPage;
        private ToolStripLabel uxTotalPages;
        #endregion

        /// <summary>
        /// Starts in select mode, matching the select button that the designer marks as checked,
        /// with the toolbar disabled until Initialize supplies pages.
        /// </summary>
        public PDFFormImageControl()
        {
            InitializeComponent();

            InitToolStripImages();

            uxImage.SetControlMode(ImageControlMode.SelectMode);
            Clear();
        }

        #region Methods
        /// <summary>
        /// Resets the control and shows the given source starting at initPage. On the current page,
        /// enabledFields names the fields that become Enable (all others there become Disable), and
        /// selectedFields becomes the selection. A null source is replaced by a new PDFFormImages;
        /// with zero pages the toolbar stays disabled and no page is loaded.
        /// </summary>
        internal void Initialize(PDFFormImages pdfFormImages, int initPage, ReadOnlyCollection<string> enabledFields, ReadOnlyCollection<string> selectedFields, PDFFormFieldEditMode editMode)
        {
            // In a right-to-left layout only the images of the paging buttons are exchanged; each
            // button keeps its own click handler.
            if (this.uxLayout.GetRightToLeftSetting() == RightToLeft.Yes)
            {
                SwapButtons(uxPreviousPage, uxNextPage);
                SwapButtons(uxFirstPage, uxLastPage);
            }

            // Clear disposes any previous source and detaches events, so AttachEvents below wires
            // each handler only once.
            Clear();
            uxEditField.Text = editMode == PDFFormFieldEditMode.ForFieldReader ? Obnevio.Workflow.Resources.EditPDFValueReaderCommand : Obnevio.Workflow.Resources.EditPDFValueWriterCommand;
            if (pdfFormImages == null)
            {
                this.pdfFormImages = new PDFFormImages();
            }
            else
            {
                this.pdfFormImages = pdfFormImages;
            }

            // Navigation is enabled only with more than one page; LoadCurrentPage then disables
            // first/previous or next/last at the ends.
            totalPage = this.pdfFormImages.Count;
            EnablePageNavigation(totalPage > 1);

            if (totalPage > 0)
            {
                uxTotalPages.Text = string.Format(Obnevio.Workflow.Resources.PDFFilePageFormat, totalPage.ToString());
                uxLayout.Enabled = true;

                this.pdfFormImages.AttachImageSubjectsZoomFactorChangedEvent(uxImage);

                // Filling the list leaves no item selected. Selecting index 0 (Fit, the lowest
                // enum value) then fires the combo handler and sets Zoom to Fit.
                this.LoadZoomFactors();
                this.uxZoomScale.SelectedIndex = 0;
                // Because Clear reset currentPage to 0, the clamped page always differs and is
                // loaded.
                this.SetCurrentPage(initPage);
            }

            // Statuses and selection are applied after the page is set, so they act on that page's
            // subjects.
            UpdateFieldsStatus(enabledFields);
            UpdateSelectedFields(selectedFields, null);
            AttachEvents();
            initialized = true;
        }

        /// <summary>
        /// Exchanges only the images of the two buttons; their sizes, enabled state and click
        /// handlers are untouched.
        /// </summary>
        private void SwapButtons(ToolStripButton button1, ToolStripButton button2)
        {
            var tempImage = button1.Image;
            button1.Image = button2.Image;
            button2.Image = tempImage;
        }

        /// <summary>
        /// Returns the current page's selected subject names. The list is empty in pan mode or when
        /// the page has no subjects, which also disables the Enable menu item.
        /// </summary>
        public ReadOnlyCollection<string> GetSelectedFields()
        {
            ReadOnlyCollection<string> selectedFields = new List<string>().AsReadOnly();
            ImageSubjectCollection currentSubjects;
            if (uxImage.ControlMode == ImageControlMode.SelectMode && pdfFormImages.TryGetPageImageSubjects(currentPage, out currentSubjects))
            {
                selectedFields = currentSubjects.SelectedSubjects;
            }
            return selectedFields;
        }

        /// <summary>
        /// Applies a selection and an optional focused field to the current page's subjects, then
        /// repaints.
        /// </summary>
        public void UpdateSelectedFields(ReadOnlyCollection<string> selectedFields, string focusedField)
        {
            if (CurrentPageImageSubjects != null)
            {
                CurrentPageImageSubjects.SetSelectedSubjects(selectedFields, focusedField);
            }
            uxImage.Refresh();
        }

        /// <summary>
        /// Sets each field on the current page to Enable if its name is in the list and to Disable
        /// otherwise. For example, list {A} on a page with A and B gives A Enable and B Disable;
        /// fields on other pages keep their status. The select-all button is then recomputed over
        /// all pages.
        /// </summary>
        public void UpdateFieldsStatus(ReadOnlyCollection<string> statusChangedFields)
        {
            foreach (ImageSubject i in CurrentPageImageSubjects)
            {
                if (i is PDFFieldImageSubject)
                {
                    PDFFieldImageSubject f = (PDFFieldImageSubject)i;
                    if (statusChangedFields.Contains(f.GetSubjectName()))
                    {
                        f.Status = PDFFieldStatus.Enable;
                    }
                    else
                    {
                        f.Status = PDFFieldStatus.Disable;
                    }
                }
            }
            uxImage.Refresh();
            UpdateSelectAllButtonCheckState();
        }

        /// <summary>
        /// In Fit mode the fit factor depends on the view size, so it is recomputed on every
        /// resize. It is set on the image directly, so the zoom text keeps showing Fit.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            if (initialized)
            {
                if (zoom == ZoomFactor.PercentFit)
                {
                    uxImage.ZoomFactor = uxImage.ZoomFactorFit;                    
                }            
            }
        }

        /// <summary>
        /// Events are detached whether or not disposing is true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            DetachEvents();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Clamps the request into 1..totalPage and reloads only when the page changes; e.g. with 5
        /// pages a request of 0 becomes 1 and a request of 9 becomes 5. The paging handlers rely on
        /// this clamp instead of checking bounds themselves.
        /// </summary>
        public void SetCurrentPage(int currentPage)
        {
            // Change (pdf file) current page
            if (currentPage < 1)
            {
                currentPage = 1;
            }
            else if (currentPage > totalPage)
            {
                currentPage = totalPage;
            }

            if (this.currentPage != currentPage)
            {
                this.currentPage = currentPage;
                LoadCurrentPage();
            }
        }

        /// <summary>
        /// Returns the control to its empty state. The zoom list is emptied so LoadZoomFactors does
        /// not add duplicates, the toolbar and paging are disabled, the counters are zeroed and the
        /// source is disposed.
        /// </summary>
        private void Clear()
        {
            uxZoomScale.Items.Clear();
            uxLayout.Enabled = false;
            EnablePageNavigation(false);

            totalPage = 0;
            currentPage = 0;
            if (pdfFormImages != null)
            {
                pdfFormImages.Dispose();
                pdfFormImages = null;
            }
            DetachEvents();
        }

        /// <summary>
        /// Enables or disables all paging controls together; LoadCurrentPage refines the end
        /// buttons afterwards.
        /// </summary>
        private void EnablePageNavigation(bool enable)
        {
            uxFirstPage.Enabled = enable;
            uxPreviousPage.Enabled = enable;
            uxNextPage.Enabled = enable;
            uxLastPage.Enabled = enable;
            uxPage.Enabled = enable;
        }

        /// <summary>
        /// Each icon resource is loaded at 16x16 and converted to a bitmap for its button. The icon
        /// is disposed after ToBitmap because the bitmap is a separate copy.
        /// </summary>
        private void InitToolStripImages()
        {
            var iconSize = new Size(16, 16);
            using (var icon = new System.Drawing.Icon(Obnevio.Workflow.Resources.select, iconSize))
            {
                uxSelection.Size = iconSize;
                uxSelection.Image = icon.ToBitmap();
            }

            using (var icon = new System.Drawing.Icon(Obnevio.Workflow.CommonWorkflowIcons.Hand, iconSize))
            {
                uxMoving.Size = iconSize;
                uxMoving.Image = icon.ToBitmap();
            }

            using (var icon = new System.Drawing.Icon(Obnevio.Workflow.Resources.firstPage, iconSize))
            {
                uxFirstPage.Size = iconSize;
                uxFirstPage.Image = icon.ToBitmap();
            }

            using (var icon = new System.Drawing.Icon(Obnevio.Workflow.Resources.previousPage, iconSize))
            {
                uxPreviousPage.Size = iconSize;
                uxPreviousPage.Image = icon.ToBitmap();
            }

            using (var icon = new System.Drawing.Icon(Obnevio.Workflow.Resources.nextPage, iconSize))
            {
                uxNextPage.Size = iconSize;
                uxNextPage.Image = icon.ToBitmap();
            }

            using (var icon = new System.Drawing.Icon(Obnevio.Workflow.Resources.lastPage, iconSize))
            {
                uxLastPage.Size = iconSize;
                uxLastPage.Image = icon.ToBitmap();
            }

            using (var icon = new System.Drawing.Icon(Obnevio.Workflow.Resources.zoomIn, iconSize))
            {
                uxZoomIn.Size = iconSize;
                uxZoomIn.Image = icon.ToBitmap();
            }

            using (var icon = new System.Drawing.Icon(Obnevio.Workflow.Resources.zoomOut, iconSize))
            {
                uxZoomOut.Size = iconSize;
                uxZoomOut.Image = icon.ToBitmap();
            }
        }

        /// <summary>
        /// Updates the page box and the end buttons, then shows the page. A rendered bitmap goes
        /// through LoadImage; otherwise a 64x64 placeholder at zoom 1 is shown, and PageImageLoaded
        /// swaps in the bitmap later.
        /// </summary>
        private void LoadCurrentPage()
        {
            uxPage.Text = this.currentPage.ToString();
            // With a single page these buttons stay disabled from the EnablePageNavigation(false)
            // call in Initialize.
            if (totalPage > 1)
            {
                // first page and previous page
                if (currentPage == 1)
                {
                    uxFirstPage.Enabled = false;
                    uxPreviousPage.Enabled = false;
                }
                else
                {
                    uxFirstPage.Enabled = true;
                    uxPreviousPage.Enabled = true;
                }

                // last page and next page
                if (currentPage == totalPage)
                {
                    uxLastPage.Enabled = false;
                    uxNextPage.Enabled = false;
                }
                else
                {
                    uxLastPage.Enabled = true;
                    uxNextPage.Enabled = true;
                }
            }

            Bitmap image = this.pdfFormImages.TryGetPageImage(currentPage);
            if (image == null)
            {
                using (var icon = new System.Drawing.Icon(Obnevio.Workflow.Resources.GeneratingThumbnail, new Size(64, 64)))
                {
                    uxImage.Image = icon.ToBitmap();
                    uxImage.ZoomFactor = 1;
                }
            }
            else
            {
                LoadImage(image);
            }
            // Asks the source to queue page loading for the current page whether or not its image
            // was already available; finished pages come back through ImageLoaded.
            this.pdfFormImages.QueueLoadingPages(currentPage);
        }

        /// <summary>
        /// Shows a page bitmap. When called off the UI thread, it re-posts itself to the UI thread
        /// with BeginInvoke and returns at once.
        /// </summary>
        private void LoadImage(Bitmap image)
        {
            if (InvokeRequired)
            {
                MethodInvoker method = () => { this.LoadImage(image); };
                BeginInvoke(method);
                return;
            }

            // Parent redrawing is paused while the image and zoom change, so the view repaints
            // once. Assigning Zoom its own value recomputes the fit factor and the button states
            // for the new image.
            SuspendDrawing();
            uxImage.Image = image;
            Zoom = this.zoom;
            ResumeDrawing();

            // Subject events of all pages are detached first, so only the shown page's subjects
            // end up attached to the image.
            this.pdfFormImages.DetachImageSubjectsEvents();
            this.CurrentPageImageSubjects.AttachEvents(this.uxImage);

            if (this.pageChanged != null)
            {
                this.pageChanged(this, new ChangedEventArgs<int>(-1, this.currentPage));
            }
        }

        /// <summary>
        /// Handler for the source's ImageLoaded. It loads the bitmap only if the finished page is
        /// still current; e.g. page 3 finishing while page 5 is shown is ignored until page 3 is
        /// visited.
        /// </summary>
        private void PageImageLoaded(object sender, Obnevio.EventArgs<int> e)
        {
            if (e.Value == currentPage)
            {
                Bitmap image = this.pdfFormImages.TryGetPageImage(currentPage);
                LoadImage(image);
            }
        }

        /// <summary>
        /// The selection handler is detached while items are added and the index is reset to -1.
        /// That handler indexes Items with SelectedIndex and would throw at -1; it would also
        /// change the zoom while the list is being filled.
        /// </summary>
        private void LoadZoomFactors()
        {
            uxZoomScale.SelectedIndexChanged -= new EventHandler(uxZoomScaleComboBox_SelectedIndexChanged);
            foreach (ZoomFactor v in Enum.GetValues(typeof(ZoomFactor)))
            {
                uxZoomScale.Items.Add(new Display<ZoomFactor>(v, v.GetEnumDisplayName()));
            }
            this.uxZoomScale.SelectedIndex = -1;
            uxZoomScale.SelectedIndexChanged += new EventHandler(uxZoomScaleComboBox_SelectedIndexChanged);
        }

        /// <summary>
        /// Returns true as soon as one selected field on the current page is enabled; e.g.
        /// selection {A Disable, B Enable} gives true. The result sets the check of the Enable menu
        /// item.
        /// </summary>
        private bool WhetherSelectedFieldsContainsEnabledFields()
        {
            ReadOnlyCollection<string> selectedFields = GetSelectedFields();
            foreach (ImageSubject i in CurrentPageImageSubjects)
            {
                if (i is PDFFieldImageSubject)
                {
                    PDFFieldImageSubject f = (PDFFieldImageSubject)i;
                    if (selectedFields.Contains(f.GetSubjectName()) && f.Status == PDFFieldStatus.Enable)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Sets the status of the selected fields on the current page only; it does not repaint.
        /// </summary>
        private void SetSelectedSubjectsStatus(PDFFieldStatus status)
        {
            ReadOnlyCollection<string> selectedFields = GetSelectedFields();
            foreach (ImageSubject i in CurrentPageImageSubjects)
            {
                if (i is PDFFieldImageSubject)
                {
                    PDFFieldImageSubject f = (PDFFieldImageSubject)i;
                    if (selectedFields.Contains(f.GetSubjectName()))
                    {
                        f.Status = status;
                    }
                }
            }
        }

        /// <summary>
        /// Sets every field on every page that has subjects, then repaints the shown page.
        /// </summary>
        private void UpdateAllFieldsStatus(PDFFieldStatus status)
        {
            for (int i = 1; i <= totalPage; i++)
            {
                ImageSubjectCollection currentSubjects;
                if (pdfFormImages.TryGetPageImageSubjects(i, out currentSubjects))
                {
                    foreach (ImageSubject j in currentSubjects)
                    {
                        if (j is PDFFieldImageSubject)
                        {
                            PDFFieldImageSubject f = (PDFFieldImageSubject)j;
                            f.Status = status;
                        }
                    }
                }
            }
            uxImage.Refresh();
        }

        /// <summary>
        /// Checks the select-all button only when no field on any page with subjects is disabled.
        /// The scan stops at the first disabled field; with no pages or no fields the button ends
        /// up checked.
        /// </summary>
        private void UpdateSelectAllButtonCheckState()
        {
            // Without this flag the CheckedChanged handler would treat the change as a user click
            // and set every field to the new status.
            updatingSelectAllButton = true;
            bool disableFieldsExist = false;
            for (int c = 1; c <= totalPage; c++)
            {
                ImageSubjectCollection currentSubjects;
                if (pdfFormImages.TryGetPageImageSubjects(c, out currentSubjects))
                {
                    foreach (ImageSubject i in currentSubjects)
                    {
                        if (i is PDFFieldImageSubject)
                        {
                            PDFFieldImageSubject f = (PDFFieldImageSubject)i;
                            if (f.Status == PDFFieldStatus.Disable)
                            {
                                disableFieldsExist = true;
                                break;
                            }
                        }
                    }
                }
                if (disableFieldsExist)
                {
                    break;
                }
            }
            uxSelectAll.Checked = (!disableFieldsExist);
            updatingSelectAllButton = false;
        }

        /// <summary>
        /// The limit equals the largest list entry, so at 400 percent zoom-in is disabled.
        /// </summary>
        private static bool ZoomFactorTooLarge(double zoomFactor)
        {
            return ((zoomFactor * 100) >= 400);
        }

        /// <summary>
        /// The limit is the smallest list entry, so at 25 percent zoom-out is disabled.
        /// </summary>
        private static bool ZoomFactorTooSmall(double zoomFactor)
        {
            return ((zoomFactor * 100) <= 25);
        }
        #endregion

        #region Events

        #region Attach, Detach
        /// <summary>
        /// Wires image input and the source's ImageLoaded. DetachEvents removes the same handlers
        /// using new delegate instances, which works because delegates with the same target and
        /// method compare equal.
        /// </summary>
        private void AttachEvents()
        {
            this.uxImage.MouseDown += new MouseEventHandler(Control_MouseDown);
            this.uxImage.MouseDoubleClick += new MouseEventHandler(Control_MouseDoubleClick);
            this.uxImage.MouseWheel += new MouseEventHandler(Control_MouseWheel);
            this.uxImage.KeyDown += new KeyEventHandler(Control_KeyDown);
            this.uxImage.PreviewKeyDown += new PreviewKeyDownEventHandler(uxImage_PreviewKeyDown);

            if (pdfFormImages != null)
            {
                pdfFormImages.ImageLoaded += new EventHandler<Obnevio.EventArgs<int>>(PageImageLoaded);
            }
        }

        /// <summary>
        /// Marking Return as an input key keeps it with the image rather than sending it to dialog
        /// processing. Unless the control is read-only, Return sets the focused field to Enable and
        /// reports a change from Disable to Enable.
        /// </summary>
        void uxImage_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                e.IsInputKey = true;
                PDFFieldImageSubject imageSubject = CurrentPageImageSubjects.FocusedSubject as PDFFieldImageSubject;
                if (!this.ReadOnly && imageSubject != null)
                {
                    imageSubject.Status = PDFFieldStatus.Enable;
                    if (this.selectedFieldsStatusChanged != null)
                    {
                        this.selectedFieldsStatusChanged(sender, new ChangedEventArgs<PDFFieldStatus>(PDFFieldStatus.Disable, PDFFieldStatus.Enable));
                    }
                }
            }
        }

        /// <summary>
        /// Removing a handler that was never added has no effect, so Clear and Dispose can both
        /// call this.
        /// </summary>
        private void DetachEvents()
        {
            if (this.uxImage != null)
            {
                this.uxImage.MouseDown -= new MouseEventHandler(Control_MouseDown);
                this.uxImage.MouseDoubleClick -= new MouseEventHandler(Control_MouseDoubleClick);
                this.uxImage.MouseWheel -= new MouseEventHandler(Control_MouseWheel);
                this.uxImage.KeyDown -= new KeyEventHandler(Control_KeyDown);
                this.uxImage.PreviewKeyDown -= new PreviewKeyDownEventHandler(uxImage_PreviewKeyDown);

                if (pdfFormImages != null)
                {
                    pdfFormImages.ImageLoaded -= new EventHandler<Obnevio.EventArgs<int>>(PageImageLoaded);
                }
            }
        }
        #endregion

        #region Mouse and Key Events
        /// <summary>
        /// Forwards presses on the image to this control's own MouseDown, with coordinates relative
        /// to the image.
        /// </summary>
        private void Control_MouseDown(object sender, MouseEventArgs e)
        {
            OnMouseDown(e);
        }

        /// <summary>
        /// Only the first subject under the pointer is handled, hit-tested with the image's
        /// top-left offset. A disabled field becomes enabled and is reported unless the control is
        /// read-only; an enabled field is left alone. A double click on no subject switches the
        /// zoom to Fit.
        /// </summary>
        private void Control_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Enalbe single form field
            foreach (ImageSubject i in CurrentPageImageSubjects)
            {
                if (i.IsHit(e.X, e.Y, uxImage.ImageTopLeft.X, uxImage.ImageTopLeft.Y))
                {
                    PDFFieldImageSubject imageSubject = (PDFFieldImageSubject)i;
                    if (!this.ReadOnly && imageSubject.Status == PDFFieldStatus.Disable)
                    {
                        imageSubject.Status = PDFFieldStatus.Enable;
                        if (this.selectedFieldsStatusChanged != null)
                        {
                            this.selectedFieldsStatusChanged(sender, new ChangedEventArgs<PDFFieldStatus>(PDFFieldStatus.Disable, PDFFieldStatus.Enable));
                        }
                    }
                    return;
                }
            }

            // Double click out side of subject
            Zoom = ZoomFactor.PercentFit;
        }

        /// <summary>
        /// Zooms only when the turn is not already handled and Ctrl alone is held: a positive delta
        /// steps in, any other steps out. The event is then forwarded to this control in every
        /// case.
        /// </summary>
        private void Control_MouseWheel(object sender, MouseEventArgs e)
        {
            if (!((HandledMouseEventArgs)e).Handled)
            {
                if (ModifierKeys == Keys.Control)
                {
                    if (e.Delta > 0)
                    {
                        ZoomIn();
                    }
                    else
                    {
                        ZoomOut();
                    }
                }
            }
            OnMouseWheel(e);
        }

        /// <summary>
        /// Ctrl+A raises SelectAll with the key arguments; the key is then forwarded to this
        /// control's KeyDown.
        /// </summary>
        private void Control_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Control && e.KeyCode == Keys.A)
            {
                EventHandler<System.EventArgs> handler = this.selectAll;
                if (handler != null)
                {
                    handler(this, e);
                }
            }
            OnKeyDown(e);
        }
        #endregion

        #region Context Menu
        private void uxEditFieldMenuItem_Click(object sender, EventArgs e)
        {
            if (this.beginEditField != null)
            {
                this.beginEditField(sender, e);
            }
        }

        /// <summary>
        /// Toggles the menu check and applies the new status to the selected fields on the current
        /// page. For example, a checked item (some selected field enabled) becomes unchecked, every
        /// selected field becomes Disable, and Enable to Disable is reported.
        /// </summary>
        private void uxEnableFieldMenuItem_Click(object sender, EventArgs e)
        {
            // Update Status
            PDFFieldStatus oldStatus = uxEnableField.Checked ? PDFFieldStatus.Enable : PDFFieldStatus.Disable;
            uxEnableField.Checked = !uxEnableField.Checked;
            PDFFieldStatus newStatus = uxEnableField.Checked ? PDFFieldStatus.Enable : PDFFieldStatus.Disable;
            this.SetSelectedSubjectsStatus(newStatus);
            if (this.selectedFieldsStatusChanged != null)
            {
                this.selectedFieldsStatusChanged(sender, new ChangedEventArgs<PDFFieldStatus>(oldStatus, newStatus));
            }
        }

        /// <summary>
        /// Sets the menu state before it shows. Read-only mode cancels the menu. In select mode,
        /// Enable is available when something is selected and is checked if any selected field is
        /// enabled, and Edit is available only when Enable is checked. In pan mode both items are
        /// disabled.
        /// </summary>
        private void uxImageContextMenu_Opening(object sender, CancelEventArgs e)
        {
            if (this.ReadOnly)
            {
                e.Cancel = true;
            }
            // Show menu only in marquee
            else if (uxImage.ControlMode == ImageControlMode.SelectMode)
            {
                uxEnableField.Enabled = GetSelectedFields().Count > 0;
                uxEnableField.Checked = uxEnableField.Enabled && WhetherSelectedFieldsContainsEnabledFields();
                uxEditField.Enabled = uxEnableField.Checked;
            }
            else
            {
                uxEditField.Enabled = false;
                uxEnableField.Enabled = false;
            }
        }
        #endregion

        #region Pages
        /// <summary>
        /// The paging handlers pass possibly out-of-range numbers and SetCurrentPage clamps them;
        /// e.g. previous on page 1 stays on page 1.
        /// </summary>
        private void uxPrePageToolStripBtn_Click(object sender, EventArgs e)
        {
            SetCurrentPage(currentPage - 1);
        }

        private void uxNextPageToolStripBtn_Click(object sender, EventArgs e)
        {
            SetCurrentPage(currentPage + 1);
        }

        private void uxLastPageToolStripBtn_Click(object sender, EventArgs e)
        {
            SetCurrentPage(totalPage);
        }

        private void uxFirstPageToolStripBtn_Click(object sender, EventArgs e)
        {
            SetCurrentPage(1);
        }

        /// <summary>
        /// Enter in the page box jumps to a valid page in 1..totalPage. Returning true consumes the
        /// key so it does not reach the form's default button; an invalid number leaves the box
        /// text as typed.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Return && uxPage.Focused)
            {
                int targetPage = 0;
                if (int.TryParse(uxPage.Text, out targetPage) && targetPage > 0 && targetPage <= totalPage)
                {
                    SetCurrentPage(targetPage);
                }
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// On leaving the page box a valid number navigates; anything else, such as text, 0 or a
        /// number past the last page, restores the current page number.
        /// </summary>
        private void uxPage_Leave(object sender, EventArgs e)
        {
            int targetPage = 0;
            if (int.TryParse(uxPage.Text, out targetPage) && targetPage > 0 && targetPage <= totalPage)
            {
                SetCurrentPage(targetPage);
            }
            else
            {
                uxPage.Text = currentPage.ToString();
            }
        }

        /// <summary>
        /// Reacts only to user toggles: checked sets every field to Enable and reports Disable to
        /// Enable, and unchecked does the reverse.
        /// </summary>
        private void uxSelectAll_CheckedChanged(object sender, EventArgs e)
        {
            if (!updatingSelectAllButton)
            {
                PDFFieldStatus newStatus = uxSelectAll.Checked ? PDFFieldStatus.Enable : PDFFieldStatus.Disable;
                PDFFieldStatus oldStatus = uxSelectAll.Checked ? PDFFieldStatus.Disable : PDFFieldStatus.Enable;
                UpdateAllFieldsStatus(newStatus);
                if (this.allFieldsStatusChanged != null)
                {
                    this.allFieldsStatusChanged(this, new ChangedEventArgs<PDFFieldStatus>(oldStatus, newStatus));
                }
            }
        }
        #endregion

        #region Drwaing Speed up
        /// <summary>
        /// Suspends layout and tells the parent window to stop repainting; the control needs a
        /// parent for this.
        /// </summary>
        private void SuspendDrawing()
        {
            this.SuspendLayout();
            SendMessage(this.Parent.Handle, WM_SETREDRAW, false, 0);
        }

        /// <summary>
        /// Must follow SuspendDrawing: it resumes layout, turns parent repainting back on and
        /// repaints the parent once.
        /// </summary>
        private void ResumeDrawing()
        {
            this.ResumeLayout();
            SendMessage(this.Parent.Handle, WM_SETREDRAW, true, 0);
            this.Parent.Refresh();
        }
        #endregion
        #endregion

        #region Tool Strip
        /// <summary>
        /// The select and pan buttons are kept mutually exclusive by hand, and the image control
        /// mode follows the checked one.
        /// </summary>
        private void uxSelectToolStripBtn_Click(object sender, EventArgs e)
        {
            if (this.uxMoving.Checked)
            {
                this.uxMoving.Checked = false;
            }
            this.uxSelection.Checked = true;
            uxImage.SetControlMode(ImageControlMode.SelectMode);
        }

        private void uxPanToolStripBtn_Click(object sender, EventArgs e)
        {
            if (this.uxSelection.Checked)
            {
                this.uxSelection.Checked = false;
            }
            this.uxMoving.Checked = true;
            uxImage.SetControlMode(ImageControlMode.PanMode);
        }

        #region Zoom
        private void uxZoomInToolStripBtn_Click(object sender, EventArgs e)
        {
            ZoomIn();
        }

        /// <summary>
        /// Selects the first list entry above the current percentage, skipping Fit; selecting it
        /// fires the combo handler, which sets Zoom. Example: at 63 percent in Fit, 25 and 50 are
        /// skipped and 75 is chosen; at 400 nothing is chosen.
        /// </summary>
        private void ZoomIn()
        {
            int currentZoomFactor = ZoomValue;
            for (int i = 0; i < this.uxZoomScale.Items.Count; i++)
            {
                Display<ZoomFactor> d = (Display<ZoomFactor>)this.uxZoomScale.Items[i];
                if (d.Value != (int)ZoomFactor.PercentFit && (int)d.Value > currentZoomFactor)
                {
                    uxZoomScale.SelectedItem = d;
                    return;
                }
            }
        }

        private void uxZoomOutToolStripBtn_Click(object sender, EventArgs e)
        {
            ZoomOut();
        }

        /// <summary>
        /// Scans the list from the end for the first entry below the current percentage, skipping
        /// Fit; e.g. 63 gives 50 and 100 gives 75, and at 25 nothing is chosen.
        /// </summary>
        private void ZoomOut()
        {
            int currentZoomFactor = ZoomValue;
            for (int i = this.uxZoomScale.Items.Count - 1; i >= 0; i--)
            {
                Display<ZoomFactor> d = (Display<ZoomFactor>)this.uxZoomScale.Items[i];
                if (d.Value != (int)ZoomFactor.PercentFit && (int)d.Value < currentZoomFactor)
                {
                    uxZoomScale.SelectedItem = d;
                    return;
                }
            }
        }

        /// <summary>
        /// Applies the chosen entry through the Zoom setter; LoadZoomFactors keeps this handler
        /// detached while the index is -1.
        /// </summary>
        private void uxZoomScaleComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            Zoom = ((Display<ZoomFactor>)this.uxZoomScale.Items[this.uxZoomScale.SelectedIndex]).Value;
        }
        #endregion
        #endregion
        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PDFFormImageControl));
            this.uxLayout = new Obnevio.UI.ThemedToolStrip();
            this.uxSelection = new System.Windows.Forms.ToolStripButton();
            this.uxMoving = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.uxZoomIn = new System.Windows.Forms.ToolStripButton();
            this.uxZoomOut = new System.Windows.Forms.ToolStripButton();
            this.uxZoomScale = new System.Windows.Forms.ToolStripComboBox();
            this.uxSelectAll = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.uxFirstPage = new System.Windows.Forms.ToolStripButton();
            this.uxPreviousPage = new System.Windows.Forms.ToolStripButton();
            this.uxPage = new System.Windows.Forms.ToolStripTextBox();
            this.uxTotalPages = new System.Windows.Forms.ToolStripLabel();
            this.uxNextPage = new System.Windows.Forms.ToolStripButton();
            this.uxLastPage = new System.Windows.Forms.ToolStripButton();
            this.uxImageContextMenu = new Obnevio.UI.ThemedContextMenuStrip(this.components);
            this.uxEnableField = new System.Windows.Forms.ToolStripMenuItem();
            this.uxEditField = new System.Windows.Forms.ToolStripMenuItem();
            this.uxImage = new Obnevio.Workflow.Activities.UI.ImageControl();
            this.uxLayout.SuspendLayout();
            this.uxImageContextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxLayout
            // 
            this.uxLayout.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.uxLayout.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.uxSelection,
            this.uxMoving,
            this.toolStripSeparator2,
            this.uxZoomIn,
            this.uxZoomOut,
            this.uxZoomScale,
            this.uxSelectAll,
            this.toolStripSeparator1,
            this.uxFirstPage,
            this.uxPreviousPage,
            this.uxPage,
            this.uxTotalPages,
            this.uxNextPage,
            this.uxLastPage});
            resources.ApplyResources(this.uxLayout, "uxLayout");
            this.uxLayout.Name = "uxLayout";
            // 
            // uxSelection
            // 
            this.uxSelection.Checked = true;
            this.uxSelection.CheckState = System.Windows.Forms.CheckState.Checked;
            this.uxSelection.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.uxSelection, "uxSelection");
            this.uxSelection.Name = "uxSelection";
            this.uxSelection.Click += new System.EventHandler(this.uxSelectToolStripBtn_Click);
            // 
            // uxMoving
            // 
            this.uxMoving.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.uxMoving, "uxMoving");
            this.uxMoving.Name = "uxMoving";
            this.uxMoving.Click += new System.EventHandler(this.uxPanToolStripBtn_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // uxZoomIn
            // 
            this.uxZoomIn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.uxZoomIn, "uxZoomIn");
            this.uxZoomIn.Name = "uxZoomIn";
            this.uxZoomIn.Click += new System.EventHandler(this.uxZoomInToolStripBtn_Click);
            // 
            // uxZoomOut
            // 
            this.uxZoomOut.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.uxZoomOut, "uxZoomOut");
            this.uxZoomOut.Name = "uxZoomOut";
            this.uxZoomOut.Click += new System.EventHandler(this.uxZoomOutToolStripBtn_Click);
            // 
            // uxZoomScale
            // 
            this.uxZoomScale.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxZoomScale.Name = "uxZoomScale";
            resources.ApplyResources(this.uxZoomScale, "uxZoomScale");
            // 
            // uxSelectAll
            // 
            this.uxSelectAll.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.uxSelectAll.CheckOnClick = true;
            this.uxSelectAll.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            resources.ApplyResources(this.uxSelectAll, "uxSelectAll");
            this.uxSelectAll.Name = "uxSelectAll";
            this.uxSelectAll.CheckedChanged += new System.EventHandler(this.uxSelectAll_CheckedChanged);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // uxFirstPage
            // 
            this.uxFirstPage.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.uxFirstPage, "uxFirstPage");
            this.uxFirstPage.Name = "uxFirstPage";
            this.uxFirstPage.Click += new System.EventHandler(this.uxFirstPageToolStripBtn_Click);
            // 
            // uxPreviousPage
            // 
            this.uxPreviousPage.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.uxPreviousPage, "uxPreviousPage");
            this.uxPreviousPage.Name = "uxPreviousPage";
            this.uxPreviousPage.Click += new System.EventHandler(this.uxPrePageToolStripBtn_Click);
            // 
            // uxPage
            // 
            this.uxPage.AcceptsReturn = true;
            resources.ApplyResources(this.uxPage, "uxPage");
            this.uxPage.Name = "uxPage";
            this.uxPage.Leave += new System.EventHandler(this.uxPage_Leave);
            // 
            // uxTotalPages
            // 
            this.uxTotalPages.Name = "uxTotalPages";
            resources.ApplyResources(this.uxTotalPages, "uxTotalPages");
            // 
            // uxNextPage
            // 
            this.uxNextPage.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.uxNextPage, "uxNextPage");
            this.uxNextPage.Name = "uxNextPage";
            this.uxNextPage.Click += new System.EventHandler(this.uxNextPageToolStripBtn_Click);
            // 
            // uxLastPage
            // 
            this.uxLastPage.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.uxLastPage, "uxLastPage");
            this.uxLastPage.Name = "uxLastPage";
            this.uxLastPage.Click += new System.EventHandler(this.uxLastPageToolStripBtn_Click);
            // 
            // uxImageContextMenu
            // 
            this.uxImageContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.uxEnableField,
            this.uxEditField});
            this.uxImageContextMenu.Name = "uxImageContextMenu";
            resources.ApplyResources(this.uxImageContextMenu, "uxImageContextMenu");
            this.uxImageContextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.uxImageContextMenu_Opening);
            // 
            // uxEnableField
            // 
            resources.ApplyResources(this.uxEnableField, "uxEnableField");
            this.uxEnableField.Name = "uxEnableField";
            this.uxEnableField.Click += new System.EventHandler(this.uxEnableFieldMenuItem_Click);
            // 
            // uxEditField
            // 
            resources.ApplyResources(this.uxEditField, "uxEditField");
            this.uxEditField.Name = "uxEditField";
            this.uxEditField.Click += new System.EventHandler(this.uxEditFieldMenuItem_Click);
            // 
            // uxImage
            // 
            resources.ApplyResources(this.uxImage, "uxImage");
            this.uxImage.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.uxImage.CenterImage = true;
            this.uxImage.ContextMenuStrip = this.uxImageContextMenu;
            this.uxImage.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.uxImage.ForeColor = System.Drawing.SystemColors.Control;
            this.uxImage.Image = null;
            this.uxImage.Name = "uxImage";
            this.uxImage.RightToLeftLayout = false;
            this.uxImage.ZoomFactor = 1D;
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxImage);
            this.Controls.Add(this.uxLayout);
            this.Name = "PDFFormImageControl";
            this.uxLayout.ResumeLayout(false);
            this.uxLayout.PerformLayout();
            this.uxImageContextMenu.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
