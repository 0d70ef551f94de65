namespace Obnevio.Workflow.Activities.PDF.UI
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Resources;
    using System.Text.RegularExpressions;
    using System.Windows.Forms;
    using Obnevio.Collections;
    using Obnevio.UI;
    using Obnevio.Workflow.Activities.PDF.Field;
    using Obnevio.Workflow.ComponentModel;
    using Obnevio.Workflow.ComponentModel.PDF.Field;
    using Obnevio.Workflow.UI.DataGridView;
    using Obnevio.Workflow.Activities.PDF;

    public partial class PDFFormFieldsDialog : AbstractDialogForm, ITokenEditorHost
    {
        /// <summary>    The control listing the current fields. </summary>
        private Control pdfFieldControl;

        /// <summary>    The control listing the fields that can be added. </summary>
        private Control pdfAddFieldControl;

        /// <summary>    The PDF field proxies. </summary>
        private PDFFieldProxyCollection pdfFieldProxies;

        /// <summary>    The fields extracted from the PDF. </summary>
        private PDFFieldCollection pdfFields;

        /// <summary>    The groups. </summary>
        private List<PDFFieldGroup> pdfGroups;

        /// <summary>    The proxy. </summary>
        private IActivityProxyEx proxy;

        /// <summary>    The initially selected field or group. </summary>
        private string initialSelectedField;

        /// <summary>    Whether the initial selection is a group. </summary>
        private bool initialSelectGroup;

        /// <summary>    The PDF images. </summary>
        private PDFFormImages pdfImages;

        /// <summary>    The edit mode. </summary>
        private PDFFormFieldEditMode editMode;

        /// <summary>    Whether the splitters are being resized by code. </summary>
        private bool resizing;

        /// <summary>    Whether the user moved the splitter. </summary>
        private bool manualResize;

        /// <summary>    Whether the group result selections are being updated. </summary>
        private bool selectingFields;

        /// <summary>    The PDF file. </summary>
        private string pdfFile;

        /// <summary>    The password to open the PDF file. </summary>
        private byte[] password;

        /// <summary>    The previous current row of the groups grid. </summary>
        private DataGridViewRow previousCurrentRow;

        /// <summary>    The selection state of each field. </summary>
        private Dictionary<string, bool> fieldsSelection = new Dictionary<string, bool>();

        /// <summary>    Whether the bottom grid is fitted to its contents. </summary>
        private bool fitBottom = true;

        /// <summary>    The current page. </summary>
        private int page = 1;

        /// <summary>    The group name before editing. </summary>
        private string oldGroupName = string.Empty;

        /// <summary>    Whether the dialog is still loading. </summary>
        private bool loading = true;

        /// <summary>    Initializes a new instance of the <see cref="PDFFormFieldsDialog"/> class. </summary>
        /// <param name="pdfFile">                      The PDF file. </param>
        /// <param name="password">                     The password to open the PDF file. </param>
        /// <param name="images">                       The PDF images generated from the PDF. </param>
        /// <param name="fields">                       The fields extracted from the PDF. </param>
        /// <param name="pdfFieldProxies">              The existing PDF field proxies. </param>
        /// <param name="pdfGroups">                    The groups. </param>
        /// <param name="selectionIsGroup">             if set to <c>true</c> [selection is group]. </param>
        /// <param name="selectedItem">                 The selected field or group. </param>
        /// <param name="proxy">                        The proxy. </param>
        /// <param name="editMode">                     The edit mode. </param>
        internal PDFFormFieldsDialog(string pdfFile, byte[] password, PDFFormImages images, PDFFieldCollection fields, PDFFieldProxyCollection pdfFieldProxies, List<PDFFieldGroup> pdfGroups, bool selectionIsGroup, string selectedItem, IActivityProxyEx proxy, PDFFormFieldEditMode editMode)
        {
            this.InitializeComponent();
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);

            this.initialSelectGroup = selectionIsGroup;
            this.initialSelectedField = selectedItem;
            bool isModeForReader = editMode == PDFFormFieldEditMode.ForFieldReader;
            this.Text = isModeForReader ? Workflow.Resources.PDFFormDlgName_ForReader : Workflow.Resources.PDFFormDlgName_ForWriter;
            this.HelpTopic = isModeForReader ? "Form Content" : "Form Content (Fill Out PDF Form)";
            this.uxFieldsActionLabel.Text = isModeForReader ? Workflow.Resources.PDFFormDlgLabel_ForReader : Workflow.Resources.PDFFormDlgLabel_ForWriter;
            this.uxGroupActionsLabel.Text = isModeForReader ? Workflow.Resources.PDFFormDlgLabel_ForReaderGroup : Workflow.Resources.PDFFormDlgLabel_ForWriterGroup;
            if (isModeForReader)
            {
                this.uxGroupValue.HeaderText = Workflow.Resources.PDFFields_DefaultValue;
            }

            this.proxy = proxy;
            this.uxGroupValue.Proxy = proxy;
            this.editMode = editMode;
            // The field controls are created before the field data is stored and are only filled
            // in OnLoad.
            this.CreatePDFFieldControls(editMode);
            this.pdfFieldProxies = pdfFieldProxies;
            this.pdfFields = fields;
            this.pdfGroups = pdfGroups;
            this.editMode = editMode;
            this.pdfFile = pdfFile;
            this.password = password;
            this.pdfImages = images;
            // Null collections become empty ones so the PDFFields and PDFGroups getters never
            // return null.
            if (this.pdfFieldProxies == null)
            {
                this.pdfFieldProxies = new PDFFieldProxyCollection();
            }

            if (this.pdfGroups == null)
            {
                this.pdfGroups = new List<PDFFieldGroup>();
            }
        }

        /// <summary>    Occurs when [show token editor]. </summary>
        public event EventHandler<ShowTokenEditorArgs> ShowTokenEditor;

        /// <summary>    Gets the PDF fields. </summary>
        /// <value>  The PDF fields. </value>
        [Browsable(false)]
        public PDFFieldProxyCollection PDFFields
        {
            get
            {
                return this.pdfFieldProxies;
            }
        }

        /// <summary>    Gets the PDF groups. </summary>
        /// <value>  The PDF groups. </value>
        [Browsable(false)]
        public List<PDFFieldGroup> PDFGroups
        {
            get
            {
                return this.pdfGroups;
            }
        }

        /// <summary>    Gets the field control. </summary>
        /// <value>  The field control. </value>
        private IPDFFieldControl PDFFieldControl
        {
            get
            {
                return this.pdfFieldControl as IPDFFieldControl;
            }
        }

        /// <summary>    Gets the adding field control. </summary>
        /// <value>  The adding field control. </value>
        private IPDFFieldControl PDFAddFieldControl
        {
            get
            {
                return this.pdfAddFieldControl as IPDFFieldControl;
            }
        }

        /// <summary>    Gets the selected field control. </summary>
        /// <value>  The selected field control. </value>
        private IPDFFieldControl SelectedPDFFieldControl
        {
            get
            {
                // The add list counts as the active control only while it holds focus; otherwise
                // the current-fields list is used.
                if (pdfAddFieldControl.ContainsFocus)
                {
                    return this.PDFAddFieldControl;
                }
                else
                {
                    return this.PDFFieldControl;
                }
            }
        }

        /// <summary>    Gets the support paging control. </summary>
        /// <value>  The support paging control. </value>
        private ISupportPaging SupportPagingControl
        {
            get
            {
                return this.pdfFieldControl as ISupportPaging;
            }
        }

        /// <summary>    Gets the support paging adding control. </summary>
        /// <value>  The support paging adding control. </value>
        private ISupportPaging SupportPagingAddingControl
        {
            get
            {
                return this.pdfAddFieldControl as ISupportPaging;
            }
        }

        /// <summary>
        /// Overrides the form's onload event.
        /// </summary>
        /// <param name="e">The EventArgs representing the OnLoad event.</param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Marks the splitter moves made while loading as automatic, so they are not taken for
            // user moves.
            this.resizing = true;
            try
            {
                // The images load here, not in the constructor, so the dialog can show its loading
                // state first; OK and the main area stay hidden until loading succeeds.
                this.pdfImages.Load(this.pdfFile, this.password);
                this.pdfImages.GeneratePDFImageSubjects(this.pdfFields);
                this.loading = false;
                this.uxOK.Enabled = true;
                this.uxSplitContainer.Visible = true;
                
                int initialSelectedPage = 1;

                this.PDFFieldControl.Initialize(this.pdfFieldProxies);
                this.PDFAddFieldControl.Initialize(this.pdfFieldProxies);
                List<string> focusedFields = new List<string>();
                foreach (PDFFieldProxy fieldProxy in this.pdfFieldProxies)
                {
                    if (fieldProxy.Selected)
                    {
                        focusedFields.Add(fieldProxy.Name);
                    }
                }

                if (this.initialSelectGroup)
                {
                    this.uxEditModeTab.SelectedTab = this.uxAutomaticTab;
                }
                else
                {
                    this.uxEditModeTab.SelectedTab = this.uxSimpleTab;
                }

                int rowIndex;
                DataGridViewRow initialRow = null;
                foreach (PDFFieldGroup group in this.pdfGroups)
                {
                    // Each group row keeps its group in Tag; editing, removal and deletion all
                    // find the group through it.
                    rowIndex = this.uxConfigureGroups.Rows.Add(new object[] { group.Name, group.Regex, group.Value, this.PageToString(group.Page) });
                    this.uxConfigureGroups.Rows[rowIndex].Tag = group;
                    if (this.initialSelectGroup && string.Equals(group.Name, this.initialSelectedField))
                    {
                        initialRow = this.uxConfigureGroups.Rows[rowIndex];
                        // A global group keeps the starting page at 1; a page-bound group opens on
                        // its own page.
                        if (!group.IsGlobal)
                        {
                            initialSelectedPage = group.Page;
                        }
                    }
                }

                // The selection map needs an entry for every field proxy; a field named as the
                // initial selection opens the preview on its page.
                foreach (PDFFieldProxy fieldProxy in this.pdfFieldProxies)
                {
                    if (!this.initialSelectGroup && string.Equals(fieldProxy.Name, this.initialSelectedField))
                    {
                        this.fieldsSelection.Add(fieldProxy.Name, true);
                        initialSelectedPage = fieldProxy.Page;
                    }
                    else
                    {
                        this.fieldsSelection.Add(fieldProxy.Name, false);
                    }
                }

                this.uxImage.Initialize(this.pdfImages, initialSelectedPage, focusedFields.AsReadOnly(), this.PDFFieldControl.SelectedFields, this.editMode);
                this.page = initialSelectedPage;
                if (initialRow != null)
                {
                    this.uxConfigureGroups.ClearSelection();
                    initialRow.Selected = true;
                    this.uxConfigureGroups.CurrentCell = initialRow.Cells[0];
                    this.RefreshCurrentGroupResults(initialRow);
                }
                else
                {
                    this.RefreshCurrentGroupResults();
                }

                if (this.SupportPagingControl != null)
                {
                    this.SupportPagingControl.UpdateControlBasedOnPage(initialSelectedPage);
                }

                if (this.SupportPagingAddingControl != null)
                {
                    this.SupportPagingAddingControl.UpdateControlBasedOnPage(initialSelectedPage);
                }

                this.PDFFieldControl.UpdateControlBasedOnFieldsSelection(this.fieldsSelection.AsReadOnly(), null);
                this.PDFAddFieldControl.UpdateControlBasedOnFieldsSelection(this.fieldsSelection.AsReadOnly(), null);
                this.UpdateHelpLabelVisible();
                this.UpdateSplitHeights();

                // Events are attached last so the setup above does not raise handlers against a
                // half-built state. If loading throws, they are never attached and the error is
                // shown instead.
                this.AttachEvents();
            }
            catch (Exception ex)
            {
                ShortErrorDialog.ShowDialog(ex, this);
            }

            this.resizing = false;
        }

        /// <summary>    Occurs when read only is changed. </summary>
        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();
            if (this.PDFFieldControl != null)
            {
                this.PDFFieldControl.ReadOnly = this.ReadOnly;
            }

            if (this.pdfAddFieldControl != null)
            {
                this.PDFAddFieldControl.ReadOnly = this.ReadOnly;
            }

            this.uxImage.ReadOnly = this.ReadOnly;
            this.uxConfigureGroups.ReadOnly = this.ReadOnly;
            this.Text = this.ReadOnly ? Workflow.Resources.PDFFormDlgName_View : this.Text;
            if (this.ReadOnly)
            {   // for view, don't want new user to add anything.
                this.uxAddFieldsLabel.Visible = false;
            }
        }

        /// <summary>    Releases the unmanaged resources used by the Control and optionally releases the managed resources. </summary>
        /// <param name="disposing">    true to release both managed and unmanaged resources; false to release only unmanaged resources. </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            // Handlers are detached even when disposing is false; DetachEvents checks each control
            // for null first.
            this.DetachEvents();
            base.Dispose(disposing);

            GC.Collect();
        }

        /// <summary>    Creates PDF field control based on the mode. </summary>
        /// <param name="editMode">  The edit mode. </param>
        private void CreatePDFFieldControls(PDFFormFieldEditMode editMode)
        {
            this.SuspendLayout();
            this.uxCurrentDataPanel.SuspendLayout();
            Control fieldControl = PDFFieldDataGridViewFactory.CreateDataGridViewForFields(editMode, this.proxy);
            this.uxCurrentDataPanel.Controls.Add(fieldControl);
            this.uxCurrentDataPanel.ResumeLayout(false);
            
            this.uxAddableDataPanel.SuspendLayout();
            Control fieldAddControl = PDFFieldDataGridViewFactory.CreateDataGridViewForFields(PDFFormFieldEditMode.ForFieldAdding, this.proxy);
            this.uxAddableDataPanel.Controls.Add(fieldAddControl);
            this.uxAddableDataPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
            this.pdfFieldControl = fieldControl;
            this.pdfAddFieldControl = fieldAddControl;
        }

        /// <summary>    Raises the Resize event. </summary>
        /// <param name="e">    An EventArgs that contains the event data. </param>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (!this.loading)
            {
                this.resizing = true;
                this.UpdateSplitHeights();
                if (this.PDFFieldControl != null)
                {
                    this.PDFFieldControl.AdjustColumnWidth();
                }

                this.resizing = false;
            }
        }

        /// <summary>    Attach events. </summary>
        private void AttachEvents()
        {
            if (this.PDFFieldControl != null)
            {
                this.PDFFieldControl.FieldsStatusChanged += new EventHandler<FieldsChangedEventArgs>(this.PDFFieldControl_EnabledFieldsChanged);
                this.PDFFieldControl.FieldsSelectionChanged += new EventHandler<SelectionChangedEventArgs>(this.PDFFieldControl_SelectedFieldsChanged);
            }

            if (this.PDFAddFieldControl != null)
            {
                this.PDFAddFieldControl.FieldsStatusChanged += new EventHandler<FieldsChangedEventArgs>(this.PDFFieldControl_EnabledFieldsChanged);
                this.PDFAddFieldControl.FieldsSelectionChanged += new EventHandler<SelectionChangedEventArgs>(this.PDFFieldControl_SelectedFieldsChanged);
            }

            this.uxImage.BeginEditField += new EventHandler(this.uxImage_EditField);
            this.uxImage.SelectedFieldsStatusChanged += new EventHandler<ChangedEventArgs<PDFFieldStatus>>(this.uxImage_EnableField);
            this.uxImage.MouseDown += new MouseEventHandler(this.uxImage_MouseDown);
            this.uxImage.PageChanged += new EventHandler<ChangedEventArgs<int>>(this.uxImage_PageChanged);
            this.uxImage.SelectAll += new EventHandler<EventArgs>(this.uxImage_SelectAll);
        }

        /// <summary>    Detach events. </summary>
        private void DetachEvents()
        {
            if (this.PDFFieldControl != null)
            {
                this.PDFFieldControl.FieldsStatusChanged -= new EventHandler<FieldsChangedEventArgs>(this.PDFFieldControl_EnabledFieldsChanged);
                this.PDFFieldControl.FieldsSelectionChanged -= new EventHandler<SelectionChangedEventArgs>(this.PDFFieldControl_SelectedFieldsChanged);
            }

            if (this.PDFAddFieldControl != null)
            {
                this.PDFAddFieldControl.FieldsStatusChanged -= new EventHandler<FieldsChangedEventArgs>(this.PDFFieldControl_EnabledFieldsChanged);
                this.PDFAddFieldControl.FieldsSelectionChanged -= new EventHandler<SelectionChangedEventArgs>(this.PDFFieldControl_SelectedFieldsChanged);
            }

            if (this.uxImage != null)
            {
                this.uxImage.BeginEditField -= new EventHandler(this.uxImage_EditField);
                this.uxImage.SelectedFieldsStatusChanged -= new EventHandler<ChangedEventArgs<PDFFieldStatus>>(this.uxImage_EnableField);
                this.uxImage.MouseDown -= new MouseEventHandler(this.uxImage_MouseDown);
                this.uxImage.PageChanged -= new EventHandler<ChangedEventArgs<int>>(this.uxImage_PageChanged);
                this.uxImage.SelectAll -= new EventHandler<EventArgs>(this.uxImage_SelectAll);
            }
        }

        /// <summary>    Occurs when user wants to select fields. </summary>
        /// <param name="sender">   The sender. </param>
        /// <param name="e">        The event data. </param>
        private void PDFFieldControl_SelectedFieldsChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.PDFFieldControl != null)
            {
                this.uxImage.UpdateSelectedFields(this.SelectedPDFFieldControl.SelectedFields, e.SelectedField);
            }
        }

        /// <summary>    Occurs when user wants to change fields enabled. </summary>
        /// <param name="sender">   The sender. </param>
        /// <param name="e">        The event data. </param>
        private void PDFFieldControl_EnabledFieldsChanged(object sender, FieldsChangedEventArgs e)
        {
            // AddClicked tells the lists whether the change added fields, which decides what they
            // show.
            bool visible = e.AddClicked;
            this.UpdateImageSelectedFields();

            if (this.PDFFieldControl != null)
            {
                this.PDFFieldControl.UpdateVisibleFields(visible);
            }

            if (this.PDFAddFieldControl != null)
            {
                this.PDFAddFieldControl.UpdateVisibleFields(visible);
            }

            this.UpdateHelpLabelVisible();
            this.UpdateSplitHeights();
        }

        /// <summary>    Updates the image selected fields. </summary>
        private void UpdateImageSelectedFields()
        {
            List<string> updatedFields = new List<string>();
            foreach (PDFFieldProxy fieldProxy in this.pdfFieldProxies)
            {
                if (fieldProxy.Selected)
                {
                    updatedFields.Add(fieldProxy.Name);
                }
            }

            this.uxImage.UpdateFieldsStatus(updatedFields.AsReadOnly());
        }

        /// <summary>    Updates the split heights. </summary>
        private void UpdateSplitHeights()
        {
            // Once the user drags the splitter, automatic sizing stops until the page changes.
            if (this.PDFFieldControl != null && this.PDFAddFieldControl != null && !this.manualResize)
            {
                this.resizing = true;
                this.SuspendLayout();
                int selectedHeight = this.PDFFieldControl.GetDesiredHeight();
                int addableHeight = this.PDFAddFieldControl.GetDesiredHeight();
                // Sizes the two lists from their desired heights. If both want more than half,
                // they split evenly. Otherwise one list is fitted: the addable list at the bottom,
                // or the current list at the top. Its height is clamped between a quarter and
                // three quarters of the holder. For example, with a 400 pixel holder and an
                // addable list that wants 50, the bottom gets 100 and the splitter sits at 300.
                int heldHeight = this.uxSimpleGridHolder.Height;
                int heightHalf = heldHeight / 2;
                int splitterHeight = 0;
                if (addableHeight > heightHalf && selectedHeight > heightHalf)
                {   // if both are bigger than half, split evenly
                    splitterHeight = heightHalf;
                }
                else
                {
                    int heightOneQuarter = heldHeight / 4;
                    int heightThreeQuarter = 3 * heldHeight / 4;         // how big does it want?
                    bool wantsMore = addableHeight > heightThreeQuarter;
                    bool selectedWantsMore = selectedHeight > heightThreeQuarter;
                    // The fitted side only switches when one list wants more than three quarters;
                    // otherwise the last choice stays, so the split does not jump back and forth.
                    if (selectedWantsMore)
                    {
                        this.fitBottom = true;
                    }
                    else if (wantsMore)
                    {
                        this.fitBottom = false;
                    }

                    if (this.fitBottom)
                    {                        
                        int shrink = Math.Min(Math.Max(addableHeight, heightOneQuarter), heightThreeQuarter);      // need it at least big enough for 1 row.
                        splitterHeight = heldHeight - shrink;
                    }
                    else
                    {
                        splitterHeight = Math.Min(Math.Max(selectedHeight, heightOneQuarter), heightThreeQuarter);  // need it at least big enough for 1 row.
                    }
                }

                this.uxSimpleGridHolder.SplitterDistance = splitterHeight;
                this.ResumeLayout(false);
                this.resizing = false;
            }
        }

        /// <summary>    Uxes the PDF controls holder splitter moved. </summary>
        /// <param name="sender">   The sender. </param>
        /// <param name="e">        The event data. </param>
        private void uxPDFControlsHolder_SplitterMoved(object sender, SplitterEventArgs e)
        {
            // Splitter moves made by this code set the resizing flag, so only moves made by the
            // user count as manual.
            if (!this.resizing)
            {
                this.manualResize = true;
            }
        }

        /// <summary>    Uxes the image mouse down. </summary>
        /// <param name="sender">   The sender. </param>
        /// <param name="e">        The event data. </param>
        private void uxImage_MouseDown(object sender, MouseEventArgs e)
        {
            this.UpdateFocusedItems();
        }

        /// <summary>    Updates the focused items. </summary>
        private void UpdateFocusedItems()
        {
            // Rebuilds the selection map from the fields picked on the image. On the simple tab a
            // picked field goes to the current-fields list if it is chosen, and to the addable
            // list if not. On the automatic tab the group result grids are updated instead.
            var focusedFields = this.uxImage.GetSelectedFields();
            this.fieldsSelection.Clear();
            string focusedField = null;
            string selectedField = null;
            foreach (PDFFieldProxy fieldProxy in this.pdfFieldProxies)
            {
                if (focusedFields.Contains(fieldProxy.Name))
                {
                    this.fieldsSelection.Add(fieldProxy.Name, true);
                    if (this.uxEditModeTab.SelectedTab != this.uxAutomaticTab)
                    {
                        if (fieldProxy.Selected)
                        {
                            focusedField = fieldProxy.Name;
                        }
                        else
                        {
                            selectedField = fieldProxy.Name;
                        }
                    }
                }
                else
                {
                    this.fieldsSelection.Add(fieldProxy.Name, false);
                }
            }

            if (this.PDFFieldControl != null)
            {
                // Handlers are detached so pushing the image's selection back into the lists does
                // not raise a selection event that would update the image again.
                this.PDFFieldControl.FieldsSelectionChanged -= this.PDFFieldControl_SelectedFieldsChanged;
                this.PDFFieldControl.UpdateControlBasedOnFieldsSelection(this.fieldsSelection.AsReadOnly(), focusedField);
                this.PDFFieldControl.FieldsSelectionChanged += this.PDFFieldControl_SelectedFieldsChanged;
            }

            if (this.PDFAddFieldControl != null)
            {
                this.PDFAddFieldControl.FieldsSelectionChanged -= this.PDFFieldControl_SelectedFieldsChanged;
                this.PDFAddFieldControl.UpdateControlBasedOnFieldsSelection(this.fieldsSelection.AsReadOnly(), selectedField);
                this.PDFAddFieldControl.FieldsSelectionChanged += this.PDFFieldControl_SelectedFieldsChanged;
            }

            if (this.uxEditModeTab.SelectedTab == this.uxAutomaticTab)
            {
                this.uxFieldsInGroup.SelectionChanged -= this.GroupResultsControl_SelectedFieldsChanged;
                this.UpdateFocusedGroups(this.uxFieldsInGroup, focusedFields);
                this.uxFieldsInGroup.SelectionChanged += this.GroupResultsControl_SelectedFieldsChanged;

                this.uxFieldsNotInGroup.SelectionChanged -= this.GroupResultsControl_SelectedFieldsChanged;
                this.UpdateFocusedGroups(this.uxFieldsNotInGroup, focusedFields);
                this.uxFieldsNotInGroup.SelectionChanged += this.GroupResultsControl_SelectedFieldsChanged;
            }
        }

        /// <summary>    Uxes the image enable field. </summary>
        /// <param name="sender">   The sender. </param>
        /// <param name="e">        The event data. </param>
        private void uxImage_EnableField(object sender, ChangedEventArgs<PDFFieldStatus> e)
        {
            var focusedFields = this.uxImage.GetSelectedFields();
            bool visible = e.NewValue == PDFFieldStatus.Enable;
            foreach (PDFFieldProxy fieldProxy in this.pdfFieldProxies)
            {
                if (focusedFields.Contains(fieldProxy.Name))
                {
                    // Only fields whose state differs are changed, so fields that already match
                    // are left untouched.
                    if (fieldProxy.Selected != (e.NewValue == PDFFieldStatus.Enable))
                    {
                        fieldProxy.Selected = visible;
                    }
                }
            }

            if (this.PDFFieldControl != null)
            {
                this.PDFFieldControl.UpdateVisibleFields(visible);
            }

            if (this.PDFAddFieldControl != null)
            {
                this.PDFAddFieldControl.UpdateVisibleFields(visible);
            }

            this.UpdateSplitHeights();
            this.UpdateHelpLabelVisible();
        }

        /// <summary>    Updates the help label visible. </summary>
        private void UpdateHelpLabelVisible()
        {
            // The hint to add fields shows only while the current-fields list has no rows; this
            // cast assumes the factory control derives from PDFFieldDataGridViewBase.
            this.uxAddFieldsLabel.Visible = !(this.pdfFieldControl as PDFFieldDataGridViewBase).HasRows;
        }

        /// <summary>    Uxes the image edit field. </summary>
        /// <param name="sender">   The sender. </param>
        /// <param name="e">        The event data. </param>
        private void uxImage_EditField(object sender, EventArgs e)
        {
            if (this.PDFFieldControl != null)
            {
                this.PDFFieldControl.BeginEditFieldOnControl();
            }
        }

        /// <summary>    Uxes the image page changed. </summary>
        /// <param name="sender">   The sender. </param>
        /// <param name="e">        The event data. </param>
        private void uxImage_PageChanged(object sender, ChangedEventArgs<int> e)
        {
            this.page = e.NewValue;
            this.UpdateImageSelectedFields();
            if (this.SupportPagingControl != null)
            {
                this.SupportPagingControl.UpdateControlBasedOnPage(e.NewValue);
            }

            if (this.SupportPagingAddingControl != null)
            {
                this.SupportPagingAddingControl.UpdateControlBasedOnPage(e.NewValue);
            }

            this.RefreshCurrentGroupResults();
            // A page change returns the splitter to automatic sizing.
            this.manualResize = false;
            this.UpdateSplitHeights();
            this.UpdateHelpLabelVisible();
            this.ValidateAllCells();
        }

        /// <summary>    Uxes the edit mode tab selected index changed. </summary>
        /// <param name="sender">   The sender. </param>
        /// <param name="e">        The event data. </param>
        private void uxEditModeTab_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The preview is read-only on the automatic tab, so fields are enabled through groups
            // and not by clicking the image.
            this.uxImage.ReadOnly = this.ReadOnly || this.uxEditModeTab.SelectedTab == this.uxAutomaticTab;
            if (this.uxEditModeTab.SelectedTab == this.uxAutomaticTab)
            {
                this.uxConfigureGroups.Focus();
            }
            else
            {
                this.pdfFieldControl.Focus();
            }

            this.ValidateAllCells();
            this.UpdatePageAndRefreshGroupResults();
        }

        /// <summary>    Uxes the image select all. </summary>
        /// <param name="sender">   The sender. </param>
        /// <param name="e">        The event data. </param>
        private void uxImage_SelectAll(object sender, EventArgs e)
        {
            this.UpdateFocusedItems();
        }

        /// <summary>    Raises the token editor request. </summary>
        /// <param name="args"> The arguments. </param>
        protected virtual void OnShowTokenEditor(ShowTokenEditorArgs args)
        {
            if (this.ShowTokenEditor != null)
            {
                this.ShowTokenEditor(this, args);
            }
        }

        /// <summary>    Handle token editor request. </summary>
        /// <param name="sender">   The sender. </param>
        /// <param name="e">        The event data. </param>
        private void HandleShowTokenEditor(object sender, ShowTokenEditorArgs e)
        {
            this.OnShowTokenEditor(e);
        }

        /// <summary>    Uxes the configure groups current cell dirty state changed. </summary>
        /// <param name="sender">   The sender. </param>
        /// <param name="e">        The event data. </param>
        private void uxConfigureGroups_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            // The name is saved before the commit, which raises CellValueChanged and the rename
            // handling that compares against this old name.
            if (this.uxConfigureGroups.CurrentCell.ColumnIndex == this.uxGroupName.Index)
            {
                this.oldGroupName = this.uxConfigureGroups.CurrentCell.Value as string;
            }

            // Committing on every keystroke or toggle makes CellValueChanged fire at once, so
            // results and validation follow the edit live.
            this.uxConfigureGroups.CommitEdit(DataGridViewDataErrorContexts.Commit);
            this.ValidateAllCells();
        }

        /// <summary>    Uxes the configure groups cell content click. </summary>
        /// <param name="sender">   The sender. </param>
        /// <param name="e">        The DataGridViewCellEventArgs containing the cell that was clicked. </param>
        private void uxConfigureGroups_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // The row index check skips clicks on the header; in read-only mode, Remove does
            // nothing.
            if (!this.ReadOnly && e.ColumnIndex == this.uxGroupRemove.Index && e.RowIndex >= 0)
            {
                this.pdfGroups.Remove(this.uxConfigureGroups.Rows[e.RowIndex].Tag as PDFFieldGroup);
                this.uxConfigureGroups.Rows.RemoveAt(e.RowIndex);
            }
        }

        /// <summary>    Uxes the configure groups row enter. </summary>
        /// <param name="sender">   The sender. </param>
        /// <param name="e">        The event data. </param>
        private void uxConfigureGroups_RowEnter(object sender, DataGridViewCellEventArgs e)
        {
            // The name is kept on row entry so a later rename can tell whether the pattern is
            // still the default.
            this.oldGroupName = this.uxConfigureGroups.CurrentRow == null ? string.Empty : (string)this.uxConfigureGroups.CurrentRow.Cells[this.uxGroupName.Index].Value;
        }

        private int PageToInt(object value)
        {
            if (value is int)
            {
                return (int)value;
            }
            int page;
            // Only a number from 1 to the document's page count is accepted; anything else, blank
            // included, gives -1.
            if (value is string && !string.IsNullOrWhiteSpace((string)value) && int.TryParse((string)value, out page) && page <= this.uxImage.TotalPages && page >= 1)
            {
                return page;
            }

            return -1;
        }

        private string PageToString(int page)
        {
            // Out-of-range pages show as blank; the upper bound is skipped while TotalPages is 0,
            // before the images report a count.
            if (page < 1 || this.uxImage.TotalPages > 0 && page > this.uxImage.TotalPages)
            {
                return string.Empty;
            }

            return page.ToString();
        }

        /// <summary>    Uxes the configure groups cell value changed. </summary>
        /// <param name="sender">   The sender. </param>
        /// <param name="e">        The event data. </param>
        private void uxConfigureGroups_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex < 0)
            {
                return;
            }

            DataGridViewRow row = this.uxConfigureGroups.Rows[e.RowIndex];
            string name = row.Cells[this.uxGroupName.Index].Value as string;
            string value = row.Cells[this.uxGroupValue.Index].Value as string;
            string regex = row.Cells[this.uxGroupPattern.Index].Value as string;
            int page = this.PageToInt(row.Cells[this.uxGroupGlobal.Index].Value);
            PDFFieldGroup savedGroup = this.uxConfigureGroups.Rows[e.RowIndex].Tag as PDFFieldGroup;
            // A row whose name, value and pattern are all empty is dropped from the grid and from
            // the group list.
            if (string.IsNullOrEmpty(name) && string.IsNullOrEmpty(value) && string.IsNullOrEmpty(regex))
            {
                this.pdfGroups.Remove(this.uxConfigureGroups.Rows[e.RowIndex].Tag as PDFFieldGroup);
                this.uxConfigureGroups.Rows.RemoveAt(e.RowIndex);
                return;
            }
            else if (savedGroup == null)
            {
                savedGroup = new PDFFieldGroup(name, value, regex, page);
                row.Tag = savedGroup;
                this.pdfGroups.Add(savedGroup);
            }
            else
            {
                savedGroup.Name = row.Cells[this.uxGroupName.Index].Value as string;
                savedGroup.Value = row.Cells[this.uxGroupValue.Index].Value as string;
                savedGroup.Regex = row.Cells[this.uxGroupPattern.Index].Value as string;
                savedGroup.Page = page;
            }

            // Picking a valid page for a group moves the preview to that page; -1 means blank or
            // invalid and leaves the page unchanged.
            if (e.ColumnIndex == this.uxGroupGlobal.Index && page != -1)
            {
                this.uxImage.SetCurrentPage(page);
            }

            if (e.ColumnIndex == this.uxGroupName.Index)
            {
                this.HandleGroupNameChanged(e.RowIndex);
            }
            else if (e.ColumnIndex == this.uxGroupPattern.Index || e.ColumnIndex == this.uxGroupGlobal.Index)
            {
                this.RefreshCurrentGroupResults(this.uxConfigureGroups.Rows[e.RowIndex]);
            }
        }

        /// <summary>    Handles the group name changed. </summary>
        /// <param name="row">  The row index that changed. </param>
        private void HandleGroupNameChanged(int row)
        {
            // The pattern is only regenerated while it is empty or still the default (or the earlier
            // default) built from the previous name, so a pattern the user edited is kept. For
            // example, renaming "Item" to "Line" replaces "Item" plus the default suffix with "Line"
            // plus the same suffix.
            string oldPattern = this.oldGroupName + PDFUtility.DefaultGroupRegex;
            string pattern = this.uxConfigureGroups[this.uxGroupPattern.Index, row].Value as string;
            if (string.IsNullOrEmpty(pattern) || pattern == oldPattern || pattern == this.oldGroupName + PDFUtility.LegacyGroupRegex)
            {
                string newPattern = (this.uxConfigureGroups[this.uxGroupName.Index, row].Value as string) + PDFUtility.DefaultGroupRegex;
                this.uxConfigureGroups[this.uxGroupPattern.Index, row].Value = newPattern;
            }
        }

        /// <summary>    Refreshes the current group results. </summary>
        /// <param name="row">  The group row, or null for the selected one. </param>
        private void RefreshCurrentGroupResults(DataGridViewRow row = null)
        {
            Regex pattern = null;
            bool hasGlobal = false;
            int globalPage = -1;
            List<PDFFieldProxy> fieldsIn = new List<PDFFieldProxy>();
            List<PDFFieldProxy> fieldsNotIn = new List<PDFFieldProxy>();
            bool groupSortable = true;
            bool initializedNull = false;

            // Without a row argument the first selected group row is used; with none selected,
            // every field on the current page goes to the not-in list.
            if (row == null && this.uxConfigureGroups.SelectedRows.Count > 0)
            {
                row = this.uxConfigureGroups.SelectedRows[0];
            }

            if (this.uxEditModeTab.SelectedTab == this.uxAutomaticTab && row != null)
            {
                DataGridViewCell cell = row.Cells[this.uxGroupPattern.Index];
                string regex = cell.Value as string;
                if (!string.IsNullOrEmpty(regex))
                {
                    try
                    {
                        pattern = new Regex(regex);
                        // GetGroupNumbers always includes group 0, the whole match, so a length
                        // below 2 means the pattern has no capture group to sort by.
                        if (pattern.GetGroupNumbers().Length < 2)
                        {
                            groupSortable = false;
                        }

                        cell.ErrorText = string.Empty;
                    }
                    catch (Exception e)
                    {
                        // An invalid pattern leaves pattern null, so every field falls into the
                        // not-in list and the error is shown on the pattern cell.
                        cell.ErrorText = e.Message;
                    }
                }

                globalPage = this.PageToInt(row.Cells[this.uxGroupGlobal.Index].Value);
                // A blank or invalid page cell gives -1 from PageToInt, which marks the group as
                // global, so fields from every page are listed rather than only the current one.
                hasGlobal = globalPage == -1;
            }

            List<int> order = new List<int>();
            foreach (PDFFieldProxy fieldProxy in this.pdfFieldProxies)
            {
                if (hasGlobal || fieldProxy.Page == this.page)
                {
                    // Fields are split only when a group is active and either global or pinned to
                    // the shown page; a group pinned to another page leaves every field on this
                    // page in the not-in list.
                    if (pattern == null || (globalPage != this.page && !hasGlobal))
                    {
                        fieldsNotIn.Add(fieldProxy);
                    }
                    else
                    {
                        Match match = pattern.Match(fieldProxy.Caption);
                        if (!match.Success)
                        {
                            fieldsNotIn.Add(fieldProxy);
                        }
                        else
                        {
                            fieldsIn.Add(fieldProxy);
                            if (groupSortable)
                            {
                                int index = -1;
                                // Takes the first capture group whose text parses as a
                                // non-negative integer as the sort key; for a caption "Item 3"
                                // matched by "Item (\d+)", the key is 3. If no group parses, the
                                // key is -1.
                                for (int i = 1; i < match.Groups.Count; ++i)
                                {
                                    if (int.TryParse(match.Groups[i].Value, out index))
                                    {
                                        if (index >= 0)
                                        {
                                            break;
                                        }
                                        else
                                        {
                                            index = -1;
                                        }
                                    }
                                    else
                                    {
                                        index = -1;
                                    }
                                }

                                // Only one match may lack a numeric key; a second keyless match,
                                // or any repeated key, turns off numeric ordering and the list
                                // falls back to tab order.
                                if (index == -1)
                                {
                                    if (initializedNull)
                                    {
                                        groupSortable = false;
                                    }
                                    else
                                    {
                                        initializedNull = true;
                                        order.Add(-1);
                                    }
                                }
                                else if (order.Contains(index))
                                {
                                    groupSortable = false;
                                }
                                else
                                {
                                    order.Add(index);
                                }
                            }
                        }
                    }
                }
            }

            fieldsNotIn.Sort(new PDFFieldProxy.Comparer(PDFFieldProxyCompareOptions.FieldCaption));
            if (groupSortable)
            {
                var fieldsInArray = fieldsIn.ToArray();
                // Sorts the matched fields by their keys in step; this relies on order holding
                // exactly one key per entry in fieldsIn, which holds while groupSortable stays
                // true.
                Array.Sort(order.ToArray(), fieldsInArray);
                fieldsIn = fieldsInArray.ToList();
            }
            else
            {
                fieldsIn.Sort(new PDFFieldProxy.Comparer(PDFFieldProxyCompareOptions.FieldTabOrder));
            }

            // Handlers are detached while rows are rebuilt so clearing and adding rows does not
            // push partial selections to the page image.
            this.uxFieldsInGroup.SelectionChanged -= this.GroupResultsControl_SelectedFieldsChanged;
            this.uxFieldsNotInGroup.SelectionChanged -= this.GroupResultsControl_SelectedFieldsChanged;

            this.uxFieldsInGroup.Rows.Clear();
            this.uxFieldsNotInGroup.Rows.Clear();
            int index2;
            foreach (PDFFieldProxy field in fieldsIn)
            {
                index2 = this.uxFieldsInGroup.Rows.Add(new object[] { field.Caption });
                this.uxFieldsInGroup.Rows[index2].Tag = field.Name;
                this.uxFieldsInGroup.Rows[index2].Selected = false;
            }

            foreach (PDFFieldProxy field in fieldsNotIn)
            {
                index2 = this.uxFieldsNotInGroup.Rows.Add(new object[] { field.Caption });
                this.uxFieldsNotInGroup.Rows[index2].Tag = field.Name;
                this.uxFieldsNotInGroup.Rows[index2].Selected = false;
            }

            this.uxFieldsInGroup.SelectionChanged += this.GroupResultsControl_SelectedFieldsChanged;
            this.uxFieldsNotInGroup.SelectionChanged += this.GroupResultsControl_SelectedFieldsChanged;

            // Selecting every matched row highlights the group's fields on the image through the
            // selection handler; with no matches the image selection is cleared directly.
            if (fieldsIn.Count > 0)
            {
                this.uxFieldsInGroup.SelectAll();
            }
            else 
            {
                this.uxImage.UpdateSelectedFields(new List<string>().AsReadOnly(), null);
            }
        }

        /// <summary>    Uxes the configure groups user deleting row. </summary>
        /// <param name="sender">   The sender. </param>
        /// <param name="e">        The event data. </param>
        private void uxConfigureGroups_UserDeletingRow(object sender, DataGridViewRowCancelEventArgs e)
        {
            this.pdfGroups.Remove(e.Row.Tag as PDFFieldGroup);
        }

        /// <summary>    Uxes the configure groups cell validating. </summary>
        /// <param name="sender">   The sender. </param>
        /// <param name="e">        The event data. </param>
        private void uxConfigureGroups_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            this.ValidateConfigureGroupsCell(e.RowIndex, e.ColumnIndex);
        }

        /// <summary>    Validates the configure groups cell. </summary>
        /// <param name="rowIndex">     The row index. </param>
        /// <param name="columnIndex">  The column index. </param>
        private void ValidateConfigureGroupsCell(int rowIndex, int columnIndex)
        {
            // The last row is skipped because it is the grid's new-row placeholder.
            if (rowIndex == this.uxConfigureGroups.Rows.Count - 1)
            {
                return;
            }

            if (this.editMode == PDFFormFieldEditMode.ForFieldReader && columnIndex == this.uxGroupName.Index)
            {
                string newName = this.uxConfigureGroups[columnIndex, rowIndex].Value as string;
                if (string.IsNullOrEmpty(newName))
                {
                    this.uxConfigureGroups[columnIndex, rowIndex].ErrorText = Workflow.Resources.NameIsNull;
                    return;
                }

                // The group being checked is already in pdfGroups, so a count above 1 means
                // another group shares the name, ignoring case.
                if (this.pdfGroups.FindAll(x => string.Compare(x.Name, newName, true) == 0).Count > 1)
                {
                    this.uxConfigureGroups[columnIndex, rowIndex].ErrorText = string.Format(Workflow.Resources.TokenNameExisted, newName);
                    return;
                }

                // A reader group name may not match the token name of a field that is read,
                // ignoring case.
                if (this.pdfFieldProxies.Exists(x => x.Selected && string.Compare(x.TokenName, newName, true) == 0))
                {
                    this.uxConfigureGroups[columnIndex, rowIndex].ErrorText = string.Format(Workflow.Resources.GroupTokenNameIsField, newName);
                    return;
                }

                this.uxConfigureGroups[columnIndex, rowIndex].ErrorText = string.Empty;
                return;
            }

            if (this.editMode == PDFFormFieldEditMode.ForFieldWriter && columnIndex == this.uxGroupValue.Index)
            {
                string newValue = this.uxConfigureGroups[columnIndex, rowIndex].Value as string;
                if (!string.IsNullOrEmpty(newValue))
                {
                    var tokens = Obnevio.TokenParser.RetrieveTokens(newValue);
                    // A writer group value must hold exactly one token; an empty value is not
                    // checked.
                    if (tokens.Count == 1)
                    {
                        this.uxConfigureGroups[columnIndex, rowIndex].ErrorText = string.Empty;
                        return;
                    }
                    else
                    {
                        this.uxConfigureGroups[columnIndex, rowIndex].ErrorText = Workflow.Resources.PDF_WriteSingleTokenValue;
                        return;
                    }
                }
            }
            else if (columnIndex == this.uxGroupGlobal.Index)
            {
                string page = (string)this.uxConfigureGroups[columnIndex, rowIndex].Value;
                string message = string.Empty;
                if (!string.IsNullOrWhiteSpace(page))
                {
                    int num;
                    if (int.TryParse(page, out num))
                    {
                        if (num < 1)
                        {
                            // Blank means the group applies to all pages; any text must be a page
                            // number within the document.
                            message = string.Format("'{0}' is not a valid page number.", page.Trim());
                        }
                        else if (num > this.uxImage.TotalPages)
                        {
                            message = string.Format("'{0}' is not a valid page number because the document only has {1} pages.", page.Trim(), this.uxImage.TotalPages);
                        }
                    }
                    else
                    {
                        message = string.Format("'{0}' is not a number. The page must be a valid page number or blank.", page.Trim());
                    }
                }

                this.uxConfigureGroups[columnIndex, rowIndex].ErrorText = message;
            }
        }
        
        /// <summary>
        /// Runs every cell's check, because a change in one row, such as a duplicate name or a new
        /// page, can make other rows valid or invalid.
        /// </summary>
        private void ValidateAllCells()
        {
            foreach (DataGridViewRow row in this.uxConfigureGroups.Rows)
            {
                foreach (DataGridViewCell cell in row.Cells)
                {
                    this.ValidateConfigureGroupsCell(cell.RowIndex, cell.ColumnIndex);
                }
            }

            if (this.pdfFieldControl is PDFFieldReaderDataGridView)
            {
                (this.pdfFieldControl as PDFFieldReaderDataGridView).ValidateAllRows();
            }
        }

        /// <summary>    Uxes the configure groups cell formatting. </summary>
        /// <param name="sender">   The sender. </param>
        /// <param name="e">        The event data. </param>
        private void uxConfigureGroups_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // The Remove link turns white on a selected row so it stays readable on the highlight,
            // and gray when read-only.
            if (this.uxConfigureGroups.Columns[e.ColumnIndex].GetType() == typeof(DataGridViewLinkColumn))
            {
                if (this.uxConfigureGroups.Rows[e.RowIndex].Selected)
                {
                    (this.uxConfigureGroups.Rows[e.RowIndex].Cells[e.ColumnIndex] as DataGridViewLinkCell).LinkColor = Color.White;
                }
                else if (this.ReadOnly)
                {
                    (this.uxConfigureGroups.Rows[e.RowIndex].Cells[e.ColumnIndex] as DataGridViewLinkCell).LinkColor = Color.Gray;
                }
                else
                {
                    (this.uxConfigureGroups.Rows[e.RowIndex].Cells[e.ColumnIndex] as DataGridViewLinkCell).LinkColor = (this.uxConfigureGroups.Columns[e.ColumnIndex] as DataGridViewLinkColumn).LinkColor;
                }
            }
        }

        /// <summary>    Updates the focused fields. </summary>
        /// <param name="sender">           The sender. </param>
        /// <param name="focusedFields">    The focused fields. </param>
        private void UpdateFocusedGroups(DataGridView sender, ReadOnlyCollection<string> focusedFields)
        {
            DataGridViewRow firstSelected = null;
            foreach (DataGridViewRow row in sender.Rows)
            {
                // All matching rows are selected; the current cell moves to the last match found.
                row.Selected = focusedFields.Contains(row.Tag as string);
                if (row.Selected)
                {
                    firstSelected = row;
                }
            }

            if (firstSelected != null)
            {
                sender.CurrentCell = firstSelected.Cells[0];
            }
        }

        /// <summary>    Uxes the group results control fields changed fields. </summary>
        /// <param name="sender">   The sender. </param>
        /// <param name="e">        The event data. </param>
        private void GroupResultsControl_SelectedFieldsChanged(object sender, EventArgs e)
        {
            // Clearing the other grid's selection raises this handler again; the flag stops that
            // inner call so only the grid the user touched drives the image.
            if (this.selectingFields)
            {
                return;
            }

            DataGridView view = sender as DataGridView;
            this.selectingFields = true;
            if (view == this.uxFieldsInGroup)
            {
                this.uxFieldsNotInGroup.ClearSelection();
            }
            else
            {
                this.uxFieldsInGroup.ClearSelection();
            }

            this.selectingFields = false;
            List<string> selectedFields = new List<string>();
            string selected = null;
            // The last tagged row becomes the field the image focuses.
            foreach (DataGridViewRow row in view.SelectedRows)
            {
                string token = row.Tag as string;
                if (token != null)
                {
                    selectedFields.Add(token);
                    selected = token;
                }
            }

            this.uxImage.UpdateSelectedFields(selectedFields.AsReadOnly(), selected);
        }

        /// <summary>    Uxes the configure groups selection changed. </summary>
        /// <param name="sender">   The sender. </param>
        /// <param name="e">        The event data. </param>
        private void uxConfigureGroups_SelectionChanged(object sender, EventArgs e)
        {
        }

        /// <summary>    Uxes the configure groups current cell changed. </summary>
        /// <param name="sender">   The sender. </param>
        /// <param name="e">        The event data. </param>
        private void uxConfigureGroups_CurrentCellChanged(object sender, EventArgs e)
        {
            // Only a change of row triggers the refresh; moving between cells in the same row does
            // not.
            if (this.uxConfigureGroups.CurrentRow != this.previousCurrentRow)
            {
                this.UpdatePageAndRefreshGroupResults();
                this.previousCurrentRow = this.uxConfigureGroups.CurrentRow;
            }
        }

        /// <summary>    Updates the page and refresh group results. </summary>
        private void UpdatePageAndRefreshGroupResults()
        {
            if (this.uxConfigureGroups.CurrentRow == null)
            {
                this.oldGroupName = string.Empty;
                this.RefreshCurrentGroupResults();
            }
            else
            {
                PDFFieldGroup group = this.uxConfigureGroups.CurrentRow.Tag as PDFFieldGroup;
                // A group with a page moves the preview there before refreshing, since results
                // depend on the current page.
                if (group != null && group.Page != -1)
                {
                    this.uxImage.SetCurrentPage(group.Page);
                }

                this.oldGroupName = this.uxConfigureGroups.CurrentRow.Cells[this.uxGroupName.Index].Value as string;
                this.RefreshCurrentGroupResults(this.uxConfigureGroups.CurrentRow);
            }

            this.uxFieldsInGroup.SelectAll();
        }
    }
}
