/*
 * Shows the custom query and parameters of the Criteria held as this edit panel's Value, and lets
 * the user replace them through a modal query editor. Load copies the query text and parameters
 * into a read-only text box and grid. Clicking the box, the grid or the edit link opens the
 * editor, and a changed, accepted result is stored as a new Criteria that OnValueChanged reloads.
 * The test link passes the current criteria to a designer that is resolved lazily from the context
 * and cached until the context changes. Read-only mode disables editing, hides the links and
 * reshapes the grid and tab order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Obnevio;
using Obnevio.ComponentModel;
using Obnevio.Project.Data;
using Obnevio.Project.Data.UI;
using Obnevio.UI;
using Obnevio.UI.EditPanel;
using Obnevio.Workflow;
using Obnevio.Workflow.Activities.Data;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;
using Resources = Obnevio.Workflow.Resources;

namespace Obnevio.Workflow.Activities.Data.UI
{
    public class CustomQueryEditControl : EditPanelControlBase
    {
        private bool isHot;
        /// <summary>
        /// Cache for the Designer property; cleared whenever the context is refreshed or replaced
        /// so it is looked up again.
        /// </summary>
        private DataSourceDesigner designer;
        private IContainer components;
        private LfLinkLabel uxEditQuery;
        private LfLinkLabel uxTestQuery;
        private DataGridViewEx uxParameters;
        private Label uxQueryLabel;
        private LfTextBox uxQuery;
        private Label uxParametersLabel;
        private DataGridViewTextBoxColumn uxName;
        private DataGridViewTextBoxColumn uxValue;
        private FlowPanelWithLabels uxLinkFlowPanel;

        public CustomQueryEditControl()
        {
            this.InitializeComponent();

            this.uxParameters.StandardEnter = true;
        }

        /// <summary>
        /// Hover highlight for the query box, turned on and off by its mouse enter and leave
        /// handlers; colors and cursor change only when the state actually flips.
        /// </summary>
        private bool IsHot
        {
            get { return this.isHot; }
            set
            {
                if (this.isHot != value)
                {
                    this.isHot = value;
                    if (value)
                    {
                        this.uxQuery.BackColor = DrawingUtil.BlendColors(this.BackColor, Color.CornflowerBlue, 75);
                        this.uxQuery.Cursor = Cursors.Hand;
                    }
                    else
                    {
                        this.uxQuery.BackColor = Color.White;
                        this.uxQuery.Cursor = Cursors.Default;
                    }
                }
            }
        }

        /// <summary>
        /// Null when Value holds anything other than a Criteria; Load and the dialog code
        /// dereference it, so they rely on Value being a Criteria.
        /// </summary>
        protected Criteria Criteria
        {
            get { return this.Value as Criteria; }
        }

        protected virtual DataSourceDesigner Designer
        {
            get
            {
                // A null result is not cached, so the lookup repeats on every access until the
                // context instance is a DataActivityProxy.
                if (this.designer == null && this.Context != null)
                {
                    DataActivityProxy proxy = this.Context.Instance as DataActivityProxy;
                    if (proxy != null)
                        designer = proxy.Designer;
                }

                return this.designer;
            }
        }

        public override void Load()
        {
            this.uxQuery.ReadOnly = true;
            this.uxQuery.BackColor = Color.White;
            this.uxParameters.Enabled = !this.ReadOnly;
            this.uxEditQuery.Enabled = !this.ReadOnly;

            // An empty or null query shows the NotSpecified resource text instead of a blank box.
            this.uxQuery.Text = string.IsNullOrEmpty(this.Criteria.CustomCriteriaQuery) ? Resources.NotSpecified : this.Criteria.CustomCriteriaQuery;

            // Rows are cleared first so each reload shows exactly the criteria's current
            // parameters and never duplicates.
            this.uxParameters.Rows.Clear();
            foreach (InputParameter parameter in this.Criteria.CustomCriteriaParameters)
                this.uxParameters.Rows.Add(parameter.Name, parameter.Value);

            // Clears whatever selection the refilled grid shows, so no parameter appears
            // highlighted after loading.
            foreach (DataGridViewCell cell in this.uxParameters.SelectedCells)
                cell.Selected = false;

            // Testing needs a query to run and is offered only in editable mode.
            this.uxTestQuery.Enabled = !string.IsNullOrEmpty(this.Criteria.CustomCriteriaQuery) && !this.ReadOnly;
        }

        public override void RefreshContext()
        {
            base.RefreshContext();

            this.designer = null;
        }

        protected override void OnContextChanged()
        {
            this.designer = null;

            base.OnContextChanged();
        }

        protected override void OnValueChanged(Obnevio.ComponentModel.PropertyValueChangedEventArgs e)
        {
            base.OnValueChanged(e);

            this.Load();
        }

        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();

            this.uxQuery.TabStop = this.ReadOnly;
            this.uxQuery.ReadOnly = this.ReadOnly;
            this.uxEditQuery.Enabled = !this.ReadOnly;
            this.uxLinkFlowPanel.Visible = !this.ReadOnly;

            this.uxParameters.TabStop = this.ReadOnly;
            // Read-only mode hides the link panel, so the grid stretches to 3 pixels above the
            // control's bottom edge; otherwise it stops 3 pixels above the links. With a client
            // height of 200 and a grid top of 50, the read-only height is 147.
            this.uxParameters.Height = this.ReadOnly ? this.ClientSize.Height - this.uxParameters.Top - 3 : this.uxLinkFlowPanel.Top - this.uxParameters.Top - 3;
            this.uxParameters.Cursor = this.ReadOnly ? Cursors.Default : Cursors.Hand;
            // In read-only mode rows can be selected and copied; in edit mode a grid click opens
            // the query dialog instead, so selection is kept minimal.
            this.uxParameters.MultiSelect = this.ReadOnly;
            this.uxParameters.SelectionMode = this.ReadOnly ? DataGridViewSelectionMode.FullRowSelect : DataGridViewSelectionMode.RowHeaderSelect;
        }

        public override void EditProperty()
        {
            if (this.ReadOnly)
                this.uxQuery.Select();
            else
                this.uxEditQuery.Select();
        }

        /// <summary>
        /// Steps keyboard focus through this panel's parts. Read-only: query box, then parameter
        /// grid, then the next property. Editable: edit link, then test link if enabled, then the
        /// next property; from anywhere else focus returns to the edit link.
        /// </summary>
        public override void EditValue()
        {
            if (this.ReadOnly)
            {
                if (this.uxQuery.ContainsFocus)
                    this.uxParameters.Select();
                else if ( this.uxParameters.ContainsFocus)
                    this.SelectNextProperty();
            }
            else
            {
                if (this.uxEditQuery.ContainsFocus)
                {
                    if (this.uxTestQuery.Enabled)
                    {
                        this.uxTestQuery.Focus();
                        this.uxTestQuery.Select();
                    }
                    else
                    {
                        this.SelectNextProperty();
                    }
                }
                else if (this.uxTestQuery.ContainsFocus)
                {
                    this.SelectNextProperty();
                }
                else
                {
                    this.uxEditQuery.Focus();
                    this.uxEditQuery.Select();
                }
            }
        }

        /// <summary>
        /// Opens the query editor on the current criteria and, on OK, stores a modified copy as the
        /// new Value. Any exception, from the dialog or from building the result, is shown in a
        /// short error dialog instead of being thrown.
        /// </summary>
        private void ShowQueryDialog()
        {
            try
            {
                using (CustomQueryEditor editor = new CustomQueryEditor())
                {
                    editor.ReadOnly = this.ReadOnly;
                    editor.ShowTokenDialogItem = true;
                    editor.ShowTokenDialog += this.HandleShowTokenDialog;

                    // A direct cast: a null instance skips token setup, while an instance of
                    // another type throws and lands in the catch below.
                    IActivityProxyEx proxy = (IActivityProxyEx)this.Context.Instance;
                    if(proxy != null)
                    {
                        List<ControlWithTokens.TokenListMenuItem> supportedTokenItems = TokenMenuBuilder.BuildTokenListMenu(proxy);
                        // Adds a NULL entry after the activity's tokens; the same list is passed
                        // for both token arguments of SetTokens.
                        supportedTokenItems.Add(new ControlWithTokens.TokenListMenuItem("NULL", "DB.NULL"));
                        editor.SetTokens(supportedTokenItems, supportedTokenItems);
                    }

                    editor.SetCriteria(this.Criteria);
                    if (editor.ShowDialogRtl(this) == DialogResult.OK)
                    {
                        // Works on a copy made from the current criteria, so the current Value is
                        // left as it is until the new one is assigned.
                        Criteria newCriteria = new Criteria(this.Criteria);
                        newCriteria.CustomCriteriaQuery = editor.CustomQuery;
                        newCriteria.CustomCriteriaParameters = editor.CustomParameters;
                        // A query of only whitespace, such as "   ", leaves HasCustomQuery false.
                        newCriteria.HasCustomQuery = !string.IsNullOrWhiteSpace(newCriteria.CustomCriteriaQuery);

                        Criteria originalCriteria = this.Value as Criteria;
                        // An unchanged result skips the assignment, so closing the dialog with OK
                        // and no edits does not set Value again.
                        if (!newCriteria.IsEqualTo(originalCriteria))
                            this.Value = newCriteria;
                    }
                }
            }
            catch (Exception ex)
            {
                ShortErrorDialog.ShowDialog(ex, this);
            }
        }

        /// <summary>
        /// Clicking the query box opens the dialog only in edit mode; the edit link needs no check
        /// because OnReadOnlyChanged disables it.
        /// </summary>
        private void HandleQueryClick(object sender, EventArgs e)
        {
            if (!this.ReadOnly)
                this.ShowQueryDialog();
        }

        private void HandleEditQueryClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            this.ShowQueryDialog();
        }

        private void HandleTestQueryLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // Any failure while testing, including a missing designer, is reported in the
                // error dialog.
                this.Designer.TestQuery(this, this.Criteria);
            }
            catch (Exception ex)
            {
                ShortErrorDialog.ShowDialog(ex, this);
            }
        }

        private void HandleShowTokenDialog(object sender, HandledEventArgs e)
        {
            // The sender is cast to ControlWithTokens and the context instance to
            // IActivityProxyEx; a mismatch throws, because no exception handling wraps this
            // handler.
            ControlWithTokens provider = (ControlWithTokens)sender;
            IProxyTokenService proxy = ((IActivityProxyEx)this.Context.Instance).GetTokenService();
            TokenCollection dataSource = proxy.RetrieveTokenDataFromContextActivity((IActivityProxyEx)this.Context.Instance);
            ControlWithTokensMenu.ShowTokenDialog(provider, (IActivityProxyEx)this.Context.Instance, dataSource, null);
            // Marks the event as handled for the editor that raised it.
            e.Handled = true;
        }

        /// <summary>
        /// In edit mode the whole grid acts as a button: the selection is cleared and the query
        /// dialog opens.
        /// </summary>
        private void HandleParametersClicked(object sender, EventArgs e)
        {
            if (!this.ReadOnly)
            {
                foreach (DataGridViewCell cell in uxParameters.SelectedCells)
                    cell.Selected = false;

                ShowQueryDialog();
            }
        }

        private void uxParameters_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Negative indexes come from header clicks, which have no cell to deselect.
            if (!this.ReadOnly && e.ColumnIndex >= 0 && e.RowIndex >= 0)
                uxParameters[e.ColumnIndex, e.RowIndex].Selected = false;
        }

        private void UxQueryMouseEnter(object sender, EventArgs e)
        {
            this.IsHot = true;
        }

        private void UxQueryMouseLeave(object sender, EventArgs e)
        {
            this.IsHot = false;
        }

        #region Component Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the child controls and applies resource-based layout. The grid and both of its
        /// columns are read-only, and users cannot add, delete or resize rows. The query box, grid
        /// and links are wired to the click, hover and link handlers above.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CustomQueryEditControl));
            this.uxEditQuery = new Obnevio.UI.LfLinkLabel();
            this.uxTestQuery = new Obnevio.UI.LfLinkLabel();
            this.uxParameters = new Obnevio.UI.DataGridViewEx();
            this.uxName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.uxValue = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.uxQueryLabel = new System.Windows.Forms.Label();
            this.uxQuery = new Obnevio.UI.LfTextBox();
            this.uxParametersLabel = new System.Windows.Forms.Label();
            this.uxLinkFlowPanel = new Obnevio.UI.FlowPanelWithLabels();
            ((System.ComponentModel.ISupportInitialize)(this.uxParameters)).BeginInit();
            this.uxLinkFlowPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxEditQuery
            // 
            resources.ApplyResources(this.uxEditQuery, "uxEditQuery");
            this.uxEditQuery.Cursor = System.Windows.Forms.Cursors.Hand;
            this.uxEditQuery.LookStupidLikeStandardLinkLabel = true;
            this.uxEditQuery.Name = "uxEditQuery";
            this.uxEditQuery.SpaceClicksLink = false;
            this.uxEditQuery.TabStop = true;
            this.uxEditQuery.UseSystemPainting = true;
            this.uxEditQuery.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.HandleEditQueryClicked);
            // 
            // uxTestQuery
            // 
            resources.ApplyResources(this.uxTestQuery, "uxTestQuery");
            this.uxTestQuery.Cursor = System.Windows.Forms.Cursors.Hand;
            this.uxTestQuery.LookStupidLikeStandardLinkLabel = true;
            this.uxTestQuery.Name = "uxTestQuery";
            this.uxTestQuery.SpaceClicksLink = false;
            this.uxTestQuery.TabStop = true;
            this.uxTestQuery.UseSystemPainting = true;
            this.uxTestQuery.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.HandleTestQueryLinkClicked);
            // 
            // uxParameters
            // 
            this.uxParameters.AllowUserToAddRows = false;
            this.uxParameters.AllowUserToDeleteRows = false;
            this.uxParameters.AllowUserToResizeRows = false;
            resources.ApplyResources(this.uxParameters, "uxParameters");
            this.uxParameters.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.uxParameters.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.uxName,
            this.uxValue});
            this.uxParameters.Cursor = System.Windows.Forms.Cursors.Hand;
            this.uxParameters.CustomSecondarySortColumn = null;
            this.uxParameters.CustomSecondarySortDescending = true;
            this.uxParameters.CustomSortColumn = null;
            this.uxParameters.CustomSortDescending = true;
            this.uxParameters.DefaultCustomSortOrder = System.Windows.Forms.SortOrder.Descending;
            this.uxParameters.MultiSelect = false;
            this.uxParameters.Name = "uxParameters";
            this.uxParameters.ReadOnly = true;
            this.uxParameters.RowHeadersVisible = false;
            this.uxParameters.RowTemplate.DividerHeight = 1;
            this.uxParameters.StandardTab = true;
            this.uxParameters.TabStop = false;
            this.uxParameters.UseAdvancedKeyNavigation = false;
            this.uxParameters.CellMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.uxParameters_CellMouseClick);
            this.uxParameters.Click += new System.EventHandler(this.HandleParametersClicked);
            // 
            // uxName
            // 
            this.uxName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.DisplayedCells;
            resources.ApplyResources(this.uxName, "uxName");
            this.uxName.Name = "uxName";
            this.uxName.ReadOnly = true;
            // 
            // uxValue
            // 
            this.uxValue.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.uxValue, "uxValue");
            this.uxValue.Name = "uxValue";
            this.uxValue.ReadOnly = true;
            // 
            // uxQueryLabel
            // 
            resources.ApplyResources(this.uxQueryLabel, "uxQueryLabel");
            this.uxQueryLabel.AutoEllipsis = true;
            this.uxQueryLabel.Name = "uxQueryLabel";
            // 
            // uxQuery
            // 
            resources.ApplyResources(this.uxQuery, "uxQuery");
            this.uxQuery.Cursor = System.Windows.Forms.Cursors.Hand;
            this.uxQuery.Name = "uxQuery";
            this.uxQuery.ReadOnly = true;
            this.uxQuery.TabStop = false;
            this.uxQuery.UseInternalContextMenu = true;
            this.uxQuery.Click += new System.EventHandler(this.HandleQueryClick);
            this.uxQuery.MouseEnter += new System.EventHandler(this.UxQueryMouseEnter);
            this.uxQuery.MouseLeave += new System.EventHandler(this.UxQueryMouseLeave);
            // 
            // uxParametersLabel
            // 
            resources.ApplyResources(this.uxParametersLabel, "uxParametersLabel");
            this.uxParametersLabel.AutoEllipsis = true;
            this.uxParametersLabel.Name = "uxParametersLabel";
            // 
            // uxLinkFlowPanel
            // 
            resources.ApplyResources(this.uxLinkFlowPanel, "uxLinkFlowPanel");
            this.uxLinkFlowPanel.Control1 = this.uxTestQuery;
            this.uxLinkFlowPanel.Controls.Add(this.uxTestQuery);
            this.uxLinkFlowPanel.Controls.Add(this.uxEditQuery);
            this.uxLinkFlowPanel.Label1 = this.uxEditQuery;
            this.uxLinkFlowPanel.MinimumControlWidth = 0;
            this.uxLinkFlowPanel.Name = "uxLinkFlowPanel";
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxLinkFlowPanel);
            this.Controls.Add(this.uxParametersLabel);
            this.Controls.Add(this.uxQuery);
            this.Controls.Add(this.uxQueryLabel);
            this.Controls.Add(this.uxParameters);
            this.Name = "CustomQueryEditControl";
            ((System.ComponentModel.ISupportInitialize)(this.uxParameters)).EndInit();
            this.uxLinkFlowPanel.ResumeLayout(false);
            this.uxLinkFlowPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
