/*
 * A Windows Forms user control that lists tags in a grid, one row per tag, with a secure/info
 * icon, the name, Apply and Remove check boxes and a comment cell. Callers fill the rows with one
 * of the InitializeTags overloads, then read or preset the choices through TagsToSet and
 * TagsToRemove, which find rows by tag name. Tags_CellValueChanged keeps Apply and Remove from
 * both being ticked and unlocks the comment only while Apply is ticked; it parks a cleared comment
 * in the row's Tag so it can be restored. The nested CustomDataGridView adds hot tracking, an
 * Enter-key event and a message for an empty grid, and this control forwards its events and the
 * comment cells' token events to its own subscribers. The name and comment column widths are
 * recomputed after loads, visibility changes and column resizes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using Obnevio.UI;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI.DataGridView;

namespace Obnevio.Workflow.Activities.AssignTag
{
    public class TagsControl : RtlUserControl
    {
        private System.ComponentModel.IContainer components;
        private CustomDataGridView uxTags;
        private DataGridViewImageColumn uxSecure;
        private DataGridViewTextBoxColumn uxName;
        private DataGridViewCheckBoxColumn uxApply;
        private DataGridViewCheckBoxColumn uxRemove;
        private DataGridViewTextWithTokensMenuColumn uxComment;
        private Image infoTagImage;
        private Image secureTagImage;
        /// <summary>
        /// Backing field for HideTagsThatAreNotSetOrRemoved; when true, UpdateRowVisibility hides
        /// rows with neither Apply nor Remove ticked.
        /// </summary>
        private bool ignoreUnconfiguredTags;
        /// <summary>
        /// Starts at (-2,-2), which matches no column or row index (headers use -1), so the first
        /// CellMouseMove is always treated as entering a new cell.
        /// </summary>
        private Point previousHotCell = new Point(-2, -2);
        /// <summary>
        /// Size of the last cell the mouse entered, placed at the origin because CellMouseMove
        /// reports locations relative to the cell.
        /// </summary>
        private Rectangle previousHotCellBounds = Rectangle.Empty;
        /// <summary>
        /// Nesting depth of Tags_CellValueChanged. Value assignments inside that handler can
        /// re-enter it, and ValueChanged is raised only when the depth returns to 0, once per outer
        /// change.
        /// </summary>
        private int doingCellValueChange;
        private Obnevio.UI.ToolTip uxToolTip;
        /// <summary>
        /// Copied into each editable comment cell when rows are built, so it must be set before the
        /// public InitializeTags to take effect on those rows.
        /// </summary>
        private object tokenFilterState;
        private Func<Token, object, bool> tokenFilter;
        private bool useNarrowMode;
        // keep our old width around to check to see if we resized
        private int prevWidth;

        public TagsControl()
            : base()
        {
            InitializeComponent();
            uxSecure.HeaderText = string.Empty;
            uxApply.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            uxRemove.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            // The icons are read at 16x16 and turned into bitmaps. Each bitmap is shared by every
            // row that shows it and is disposed in Dispose; the Icon itself is released at once.
            using (Icon infoTag = new Icon(Resources.InfoTag, 16, 16))
            {
                infoTagImage = infoTag.ToBitmap();
            }

            using (Icon secureTag = new Icon(Resources.SecureTag, 16, 16))
            {
                secureTagImage = secureTag.ToBitmap();
            }
        }

        public event EventHandler Activated;
        public event EventHandler ValueChanged;
        public event EventHandler<RequestEventArgs<TokenCollection>> CustomizeTokens;
        public event EventHandler<TokenTextBoxBase.ValidateTokenEventArgs> ValidateToken;
        public event EventHandler<HandledEventArgs> ShowTokenDialog;
        public event EventHandler EnterKeyPressed;

        /// <summary>
        /// Only a real change re-runs UpdateRowVisibility, which walks every row.
        /// </summary>
        public bool HideTagsThatAreNotSetOrRemoved
        {
            get { return this.ignoreUnconfiguredTags; }
            set
            {
                if (ignoreUnconfiguredTags != value)
                {
                    this.ignoreUnconfiguredTags = value;
                    UpdateRowVisibility();
                }
            }
        }

        public bool EnableHotTracking
        {
            get { return uxTags.EnableHotTracking; }
            set { uxTags.EnableHotTracking = value; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IList<TagValue> TagsToSet
        {
            get
            {
                List<TagValue> tagsToAdd = new List<TagValue>();
                foreach (DataGridViewRow row in uxTags.Rows)
                {
                    // The cast needs a bool in every Apply cell; both InitializeTags overloads
                    // create rows with true or false there.
                    if ((bool)row.Cells[uxApply.Index].Value)
                    {
                        string name = (string)row.Cells[uxName.Index].Value;
                        string comment = (string)row.Cells[uxComment.Index].Value;
                        tagsToAdd.Add(new TagValue(name, comment));
                    }
                }

                return tagsToAdd;
            }
            // A non-null list ticks Apply and copies the comment on every row whose name matches;
            // rows not named in the list keep their state. A null list unticks Apply on all rows
            // and empties their comments.
            set
            {
                if (value != null)
                {
                    foreach (TagValue tag in value)
                    {
                        foreach (DataGridViewRow row in uxTags.Rows)
                        {
                            if (tag.Name == (string)row.Cells[uxName.Index].Value)
                            {
                                // This assignment goes through Tags_CellValueChanged, which untick
                                // Remove and unlocks the comment cell for this row.
                                row.Cells[uxApply.Index].Value = true;
                                row.Cells[uxComment.Index].Value = tag.Comment;
                            }
                        }
                    }
                }
                else
                {
                    foreach (DataGridViewRow row in uxTags.Rows)
                    {
                        row.Cells[uxApply.Index].Value = false;
                        row.Cells[uxComment.Index].Value = string.Empty;
                    }
                }

                UpdateRowVisibility();
                // Comments set above can be longer than the current column, so the comment
                // column's minimum width is measured again.
                UpdateTagCommentColumnMinimumWidth();
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IList<TagValue> TagsToRemove
        {
            get
            {
                // Only names are returned; removal entries always carry an empty comment.
                List<TagValue> tagsToRemove = new List<TagValue>();
                foreach (DataGridViewRow row in uxTags.Rows)
                {
                    if ((bool)row.Cells[uxRemove.Index].Value)
                    {
                        string name = (string)row.Cells[uxName.Index].Value;
                        tagsToRemove.Add(new TagValue(name, string.Empty));
                    }
                }

                return tagsToRemove;
            }
            // Like TagsToSet, a null value unticks Remove everywhere, while a list only ticks
            // matching rows. Ticking Remove through Tags_CellValueChanged also unticks Apply and
            // stashes any comment.
            set
            {
                if (value != null)
                {
                    foreach (TagValue tag in value)
                    {
                        foreach (DataGridViewRow row in uxTags.Rows)
                        {
                            if (tag.Name == (string)row.Cells[uxName.Index].Value)
                            {
                                row.Cells[uxRemove.Index].Value = true;
                            }
                        }
                    }
                }
                else
                {
                    foreach (DataGridViewRow row in uxTags.Rows)
                    {
                        row.Cells[uxRemove.Index].Value = false;
                    }
                }

                UpdateRowVisibility();
            }
        }

        public string NoTagsMessage
        {
            get { return uxTags.NoTagsMessage; }
            set { uxTags.NoTagsMessage = value; }
        }

        [DefaultValue(true)]
        public bool StandardEnterKeyBehavior
        {
            get { return uxTags.StandardEnterKeyBehavior; }
            set
            {
                // Comparing first keeps Tags_EnterKeyPressed from being subscribed twice. While
                // the grid's standard behavior is off, its ProcessCmdKey swallows Enter and raises
                // EnterKeyPressed, which is forwarded from here.
                if (uxTags.StandardEnterKeyBehavior != value)
                {
                    uxTags.StandardEnterKeyBehavior = value;
                    if (uxTags.StandardEnterKeyBehavior)
                    {
                        uxTags.EnterKeyPressed -= Tags_EnterKeyPressed;
                    }
                    else
                    {
                        uxTags.EnterKeyPressed += Tags_EnterKeyPressed;
                    }
                }
            }
        }

        public bool ReadOnly
        {
            get { return uxTags.ReadOnly; }
            set
            {
                if (uxTags.ReadOnly != value)
                {
                    uxTags.ReadOnly = value;
                    uxTags.DefaultCellStyle.BackColor = !value ? SystemColors.Window : Color.FromArgb(245, 245, 245); // Off-white
                    // Making the selection color match the background means a selected cell isn't
                    // highlighted, in either the editable or the read-only look.
                    uxTags.DefaultCellStyle.SelectionBackColor = uxTags.DefaultCellStyle.BackColor;
                }
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int TagCount
        {
            // Counts hidden rows too.
            get { return uxTags.RowCount; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        private Obnevio.UI.ToolTip ToolTip
        {
            // Created on first use. MaxWidth and the right-to-left flag are taken from the control
            // at that moment and are not updated later, so handlers test uxToolTip for null before
            // hiding to avoid creating it just to hide it.
            get
            {
                if (uxToolTip == null)
                {
                    uxToolTip = new Obnevio.UI.ToolTip(RightToLeft == RightToLeft.Yes);
                    uxToolTip.MaxWidth = Width;
                    uxToolTip.AutoPopDelay = 3000;
                }

                return uxToolTip;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Func<Token, object, bool> TokenFilter
        {
            get { return tokenFilter; }
            set { tokenFilter = value; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object TokenFilterUserState
        {
            get { return tokenFilterState; }
            set { tokenFilterState = value; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool UseNarrowMode
        {
            get { return useNarrowMode; }
            set
            {
                if (useNarrowMode != value)
                {
                    useNarrowMode = value;
                    UpdateTagNameColumnWidth();
                }
            }
        }

        #region Methods

        /// <summary>
        /// Builds read-only rows from saved values: tags to add get Apply ticked, tags to remove
        /// get Remove ticked, and a name present in both lists gets two rows. Comment cells here
        /// are plain text boxes locked against editing.
        /// </summary>
        internal void InitializeTags(List<TagValue> tagsToAdd, List<TagValue> tagsToRemove)
        {
            uxTags.Rows.Clear();
            if (tagsToAdd != null)
            {
                foreach (TagValue tag in tagsToAdd)
                {
                    DataGridViewRow newRow = new DataGridViewRow();
                    // CreateCells takes values in column order: Secure image, Name, Apply, Remove,
                    // Comment. The comment cell is then replaced so it can hold the tag's comment.
                    newRow.CreateCells(uxTags, tag.TagType == TagType.Secured ? secureTagImage : infoTagImage, tag.Name, true, false, string.Empty);
                    DataGridViewCell newCell = new DataGridViewTextBoxCell();
                    newCell.Value = tag.Comment;
                    newRow.Cells[uxComment.Index] = newCell;
                    newRow.Cells[uxComment.Index].ReadOnly = true;
                    // Row.Tag holds a comment parked by Tags_CellValueChanged. It starts as an
                    // empty string so the string casts there never see null.
                    newRow.Tag = string.Empty;
                    uxTags.Rows.Add(newRow);
                }
            }

            if (tagsToRemove != null)
            {
                foreach (TagValue tag in tagsToRemove)
                {
                    DataGridViewRow newRow = new DataGridViewRow();
                    newRow.CreateCells(uxTags, tag.TagType == TagType.Secured ? secureTagImage : infoTagImage, tag.Name, false, true, string.Empty);
                    DataGridViewCell newCell = new DataGridViewTextBoxCell();
                    newCell.Value = tag.Comment;
                    newRow.Cells[uxComment.Index] = newCell;
                    newRow.Cells[uxComment.Index].ReadOnly = true;
                    newRow.Tag = string.Empty;
                    uxTags.Rows.Add(newRow);
                }
            }

            UpdateTagNameColumnWidth();
        }

        /// <summary>
        /// Builds one row per available tag with both boxes unticked and the description as the
        /// name's tooltip. When editable, the comment cell is a token-menu cell wired to this
        /// control's handlers, with the current TokenFilter and its state copied in.
        /// </summary>
        public void InitializeTags(IEnumerable<TagInformation> tags, IActivityProxyEx proxy, bool editable)
        {
            uxTags.Rows.Clear();
            if (tags != null)
            {
                foreach (TagInformation tag in tags)
                {
                    var row = new DataGridViewRow();
                    row.CreateCells(uxTags, tag.IsSecure ? secureTagImage : infoTagImage, tag.Name, false, false, string.Empty);
                    row.Cells[uxName.Index].ToolTipText = tag.Description;
                    DataGridViewCell commentCell;
                    if (editable)
                    {
                        var cell = new DataGridViewTextWithTokensMenuCell(proxy);
                        commentCell = cell;
                        commentCell.Value = tag.Comment;
                        cell.CustomizeTokens += HandleCustomizeCellTokens;
                        cell.ValidateToken += HandleValidateCellTokens;
                        cell.ShowTokenDialog += HandleShowTokenDialog;
                        cell.TokenFilter = tokenFilter;
                        cell.TokenFilterUserState = tokenFilterState;
                    }
                    else
                    {
                        commentCell = new DataGridViewTextBoxCell();
                        commentCell.Value = tag.Comment;
                    }

                    row.Cells[uxComment.Index] = commentCell;
                    // Every comment starts locked because Apply starts unticked;
                    // Tags_CellValueChanged unlocks it when Apply is ticked.
                    row.Cells[uxComment.Index].ReadOnly = true;
                    row.Tag = string.Empty;
                    uxTags.Rows.Add(row);
                }
            }

            UpdateTagNameColumnWidth();
        }

        protected virtual void OnCustomizeTokens(object sender, RequestEventArgs<TokenCollection> e)
        {
            if (CustomizeTokens != null)
            {
                CustomizeTokens(sender, e);
            }
        }

        protected virtual void OnShowTokenDialog(object sender, HandledEventArgs args)
        {
            if (ShowTokenDialog != null)
            {
                ShowTokenDialog(sender, args);
            }
        }

        protected virtual void OnValidateToken(TokenTextBoxBase.ValidateTokenEventArgs e)
        {
            if (ValidateToken != null)
            {
                ValidateToken(this, e);
            }
        }

        protected override void OnCursorChanged(EventArgs e)
        {
            base.OnCursorChanged(e);
            // The grid covers the control, so the cursor is passed down for it to show.
            // CustomDataGridView changes its own cursor while hot tracking.
            this.uxTags.Cursor = Cursor;
        }
        
        /// <summary>
        /// Gives the name column the width left after the fixed columns, the visible scrollbar and
        /// 3 pixels of border. For example, Width 400 with Remove 60, Apply 50, Secure 20 and a
        /// 17-pixel scrollbar leaves 250. In narrow mode the name column takes exactly this width;
        /// otherwise it fits its text and is capped at it. Never below the column's minimum width (which
        /// .NET's column takes by itself and Mono's column refuses).
        /// </summary>
        private void UpdateTagNameColumnWidth()
        {
            int vScrollBarWidth = 0;
            // Looks for the vertical scrollbar among the grid's child controls, at index 1 only. A
            // Maximum of 1 or less is treated as no scrollbar, so no width is reserved for it.
            if (uxTags.Controls.Count > 1 && uxTags.Controls[1] is VScrollBar)
            {
                var vScrollBar = (VScrollBar)uxTags.Controls[1];
                vScrollBarWidth = vScrollBar.Maximum > 1 ? vScrollBar.Width : 0;
            }

            if (UseNarrowMode)
            {
                uxName.Width = Math.Max(uxName.MinimumWidth, Width - uxRemove.Width - uxApply.Width - uxSecure.Width - 3 - vScrollBarWidth);

            }
            else
            {
                // Sizing to all cells first finds the widest name; the next line then caps it to
                // the room that is left.
                uxTags.AutoResizeColumn(uxName.Index, DataGridViewAutoSizeColumnMode.AllCells);
                uxName.Width = Math.Max(uxName.MinimumWidth, Math.Min(uxName.Width, (Width - uxRemove.Width - uxApply.Width - uxSecure.Width - 3 - vScrollBarWidth)));
            }
        }

        /// <summary>
        /// The column is switched out of Fill so AutoResizeColumn can measure its contents, and the
        /// minimum is lowered first so the measured width can be smaller than the old minimum.
        /// Example: comments measured at 130 pixels give a minimum of 150, then Fill resumes above
        /// that.
        /// </summary>
        private void UpdateTagCommentColumnMinimumWidth()
        {
            uxComment.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            uxComment.MinimumWidth = 5;
            uxTags.AutoResizeColumn(uxComment.Index, DataGridViewAutoSizeColumnMode.AllCells);
            uxComment.MinimumWidth = uxComment.Width + 20;
            uxComment.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
        }

        private void UpdateRowVisibility()
        {
            Cursor.Current = Cursors.WaitCursor;
            uxTags.SuspendLayout();
            DataGridViewAutoSizeColumnMode[] autoSizeModes;
            // Column auto-sizing is held off while rows change visibility one by one.
            // autoSizeModes keeps what SuspendColumnAutoSizing saved and hands it back to
            // ResumeColumnAutoSizing.
            ControlExtensions.SuspendColumnAutoSizing(uxTags, out autoSizeModes);
            foreach (DataGridViewRow row in uxTags.Rows)
            {
                if (HideTagsThatAreNotSetOrRemoved)
                {
                    row.Visible = (bool)row.Cells[uxApply.Index].Value || (bool)row.Cells[uxRemove.Index].Value;
                }
                else
                {
                    row.Visible = true;
                }
            }

            ControlExtensions.ResumeColumnAutoSizing(uxTags, autoSizeModes);
            uxTags.ResumeLayout();
            // Hiding or showing rows can change which names are visible and whether the scrollbar
            // shows, so the name width is recomputed.
            UpdateTagNameColumnWidth();
            Cursor.Current = Cursors.Default;
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // The name column absorbs all width change: going from 400 to 450 pixels widens it by
            // 50. prevWidth starts at 0, so the first resize adds the whole width.
            if (prevWidth != Width)
            {
                int widthDifference = Width-prevWidth;
                uxName.Width += widthDifference;
                prevWidth = Width;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                // The two tag images are owned here and are shared by every row, so they are
                // released once, with the control.
                if (infoTagImage != null)
                {
                    infoTagImage.Dispose();
                    infoTagImage = null;
                }

                if (secureTagImage != null)
                {
                    secureTagImage.Dispose();
                    secureTagImage = null;
                }

                if (uxToolTip != null)
                {
                    uxToolTip.Dispose();
                    uxToolTip = null;
                }
            }
            base.Dispose(disposing);
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Escape)
            {
                // Cancel edit w/ Escape key when we're in the comment column
                if (uxTags.IsCurrentCellInEditMode && uxTags.CurrentCell is DataGridViewTextBoxCell)
                {
                    // Cancelling reverts the text, and ending the edit leaves edit mode. Returning
                    // true stops the Escape key from reaching the parent form.
                    uxTags.CancelEdit();
                    uxTags.EndEdit();
                    return true;
                }
                // otherwise let the base class handle it
            }

            return base.ProcessDialogKey(keyData);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(TagsControl));
            DataGridViewCellStyle columnHeadersCellStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle defaultCellStyle = new DataGridViewCellStyle();
            this.uxTags = new CustomDataGridView();
            this.uxSecure = new DataGridViewImageColumn();
            this.uxName = new DataGridViewTextBoxColumn();
            this.uxApply = new DataGridViewCheckBoxColumn();
            this.uxRemove = new DataGridViewCheckBoxColumn();
            this.uxComment = new DataGridViewTextWithTokensMenuColumn();
            ((ISupportInitialize)(this.uxTags)).BeginInit();
            this.SuspendLayout();
            // 
            // uxTags
            // 
            this.uxTags.AllowUserToAddRows = false;
            this.uxTags.AllowUserToDeleteRows = false;
            this.uxTags.AllowUserToResizeRows = false;
            resources.ApplyResources(this.uxTags, "uxTags");
            this.uxTags.CellBorderStyle = DataGridViewCellBorderStyle.SingleHorizontal;
            this.uxTags.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            columnHeadersCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            columnHeadersCellStyle.BackColor = SystemColors.Control;
            columnHeadersCellStyle.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            columnHeadersCellStyle.ForeColor = SystemColors.WindowText;
            columnHeadersCellStyle.SelectionBackColor = SystemColors.Highlight;
            columnHeadersCellStyle.SelectionForeColor = SystemColors.HighlightText;
            columnHeadersCellStyle.WrapMode = DataGridViewTriState.False;
            this.uxTags.ColumnHeadersDefaultCellStyle = columnHeadersCellStyle;
            this.uxTags.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.uxTags.Columns.AddRange(new DataGridViewColumn[] {
                this.uxSecure,
                this.uxName,
                this.uxApply,
                this.uxRemove,
                this.uxComment});
            defaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            defaultCellStyle.BackColor = SystemColors.Window;
            defaultCellStyle.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            defaultCellStyle.ForeColor = SystemColors.ControlText;
            defaultCellStyle.SelectionBackColor = SystemColors.Window;
            defaultCellStyle.SelectionForeColor = SystemColors.ControlText;
            defaultCellStyle.WrapMode = DataGridViewTriState.False;
            this.uxTags.DefaultCellStyle = defaultCellStyle;
            this.uxTags.EnableHotTracking = false;
            this.uxTags.GridColor = Color.LightGray;
            this.uxTags.MultiSelect = false;
            this.uxTags.Name = "uxTags";
            this.uxTags.RowHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            this.uxTags.RowHeadersVisible = false;
            this.uxTags.SelectionMode = DataGridViewSelectionMode.CellSelect;
            this.uxTags.StandardTab = true;
            this.uxTags.Activated += new EventHandler(this.Tags_Activated);
            this.uxTags.CellMouseClick += new DataGridViewCellMouseEventHandler(this.Tags_CellMouseClick);
            this.uxTags.CellMouseMove += new DataGridViewCellMouseEventHandler(this.Tags_CellMouseMove);
            this.uxTags.CellValueChanged += new DataGridViewCellEventHandler(this.Tags_CellValueChanged);
            this.uxTags.ColumnWidthChanged += new DataGridViewColumnEventHandler(this.Tags_ColumnWidthChanged);
            this.uxTags.CurrentCellChanged += new EventHandler(this.Tags_CurrentCellChanged);
            this.uxTags.CurrentCellDirtyStateChanged += new EventHandler(this.Tags_CurrentCellDirtyStateChanged);
            this.uxTags.RowPostPaint += new DataGridViewRowPostPaintEventHandler(this.Tags_RowPostPaint);
            // 
            // uxSecure
            // 
            this.uxSecure.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            resources.ApplyResources(this.uxSecure, "uxSecure");
            this.uxSecure.Name = "uxSecure";
            this.uxSecure.ReadOnly = true;
            this.uxSecure.Resizable = DataGridViewTriState.False;
            // 
            // uxName
            // 
            this.uxName.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            resources.ApplyResources(this.uxName, "uxName");
            this.uxName.Name = "uxName";
            this.uxName.ReadOnly = true;
            this.uxName.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // uxApply
            // 
            this.uxApply.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            resources.ApplyResources(this.uxApply, "uxApply");
            this.uxApply.Name = "uxApply";
            this.uxApply.Resizable = DataGridViewTriState.False;
            // 
            // uxRemove
            // 
            this.uxRemove.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            resources.ApplyResources(this.uxRemove, "uxRemove");
            this.uxRemove.Name = "uxRemove";
            this.uxRemove.Resizable = DataGridViewTriState.False;
            // 
            // uxComment
            // 
            this.uxComment.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.uxComment.FillWeight = 200F;
            resources.ApplyResources(this.uxComment, "uxComment");
            this.uxComment.Name = "uxComment";
            this.uxComment.Proxy = null;
            this.uxComment.Resizable = DataGridViewTriState.True;
            // 
            // TagsControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.uxTags);
            this.Name = "TagsControl";
            ((ISupportInitialize)(this.uxTags)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        #region Components used in designer but not visible to user

        /// <summary>
        /// Grid used by TagsControl. With hot tracking on, the whole grid behaves like one
        /// clickable area: it tints itself and shows a hand cursor while the mouse is over its
        /// rows, and a click there raises Activated.
        /// </summary>
        private class CustomDataGridView : DataGridView
        {
            private bool standardEnterKeyBehavior = true;
            private bool enableHotTracking;
            private bool isHot;
            private string noTagsMessage;

            public event EventHandler Activated;
            public event EventHandler EnterKeyPressed;

            public bool EnableHotTracking
            {
                get { return enableHotTracking; }
                set
                {
                    if (enableHotTracking != value)
                    {
                        enableHotTracking = value;
                        // Double buffering is on only while hot tracking, when the overlay is
                        // repainted on every change of IsHot.
                        DoubleBuffered = EnableHotTracking;
                        if (EnableHotTracking)
                        {
                            // Checks the mouse at once so the grid is tinted without waiting for
                            // the next mouse move.
                            Point location = PointToClient(Control.MousePosition);
                            IsHot = ClientRectangle.Contains(location);
                        }
                        else
                        {
                            IsHot = false;
                        }
                    }
                }
            }

            [Browsable(false)]
            [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
            public new Rectangle ClientRectangle
            {
                get
                {
                    Rectangle clientRectangle = new Rectangle(1, 1, Width - 2, Height - 2);
                    if (ColumnHeadersVisible)
                    {
                        clientRectangle.Y += ColumnHeadersHeight;
                        clientRectangle.Height -= ColumnHeadersHeight;
                    }

                    if (VerticalScrollBar.Visible)
                    {
                        clientRectangle.Width -= VerticalScrollBar.Width;
                    }

                    if (HorizontalScrollBar.Visible)
                    {
                        clientRectangle.Height -= HorizontalScrollBar.Height;
                    }

                    return clientRectangle;
                }
            }

            [Browsable(false)]
            [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
            public bool IsHot
            {
                // Reads false whenever hot tracking is off, while the setter compares the raw
                // field. As a result, turning tracking off and then on still repaints correctly.
                get { return isHot && EnableHotTracking; }
                set
                {
                    if (isHot != value)
                    {
                        isHot = value;
                        Cursor = IsHot ? Cursors.Hand : Cursors.Default;
                        Invalidate();
                    }
                }
            }

            [Localizable(true)]
            [Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(UITypeEditor))]
            public string NoTagsMessage
            {
                get { return noTagsMessage; }
                set { noTagsMessage = value; }
            }

            [DefaultValue(true)]
            public bool StandardEnterKeyBehavior
            {
                get { return standardEnterKeyBehavior; }
                set { standardEnterKeyBehavior = value; }
            }

            protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
            {
                // Enter is consumed only when the standard behavior is off; returning true keeps
                // the grid from moving to the next row.
                if (keyData == Keys.Enter && !StandardEnterKeyBehavior)
                {
                    OnEnterKeyPressed();
                    return true;
                }
                else
                {
                    return base.ProcessCmdKey(ref msg, keyData);
                }
            }

            protected override void OnMouseEnter(EventArgs e)
            {
                base.OnMouseEnter(e);
                if (EnableHotTracking)
                {
                    Point location = PointToClient(Control.MousePosition);
                    IsHot = ClientRectangle.Contains(location);
                }
            }

            protected override void OnMouseMove(MouseEventArgs e)
            {
                base.OnMouseMove(e);
                if (EnableHotTracking)
                {
                    IsHot = ClientRectangle.Contains(e.Location);
                }
            }

            protected override void OnMouseLeave(EventArgs e)
            {
                base.OnMouseLeave(e);
                if (EnableHotTracking)
                {
                    IsHot = false;
                }
            }

            protected override void OnMouseClick(MouseEventArgs e)
            {
                base.OnMouseClick(e);
                // Activation needs the click to land inside the row area while hot tracking is on.
                if (IsHot)
                {
                    if (Activated != null)
                    {
                        Activated(this, EventArgs.Empty);
                    }
                }
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                base.OnPaint(e);
                if (IsHot)
                {
                    // Alpha 75 of 255 gives a light see-through tint over the rows.
                    using (Brush anotherBrush = new SolidBrush(Color.FromArgb(75, Color.CornflowerBlue)))
                    {
                        e.Graphics.FillRectangle(anotherBrush, ClientRectangle);
                    }
                }

                // An empty grid shows NoTagsMessage; if that is unset, the text depends on whether
                // hot tracking is on.
                if (RowCount == 0)
                {
                    string message = NoTagsMessage;
                    if (string.IsNullOrEmpty(message))
                    {
                        message = EnableHotTracking ? Resources.NoTagsInstructions : Resources.NoTagsConfiguredForRepo;
                    }
                    
                    TextRenderer.DrawText(e.Graphics, message, Font, ClientRectangle, SystemColors.HighlightText, TextFormatFlags.HorizontalCenter | TextFormatFlags.NoClipping | TextFormatFlags.NoPrefix | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak | TextFormatFlags.NoPadding);
                }
            }

            protected virtual void OnEnterKeyPressed()
            {
                if (EnterKeyPressed != null)
                {
                    EnterKeyPressed(this, EventArgs.Empty);
                }
            }
        }

        #endregion

        #endregion

        #region Event Handlers

        /// <summary>
        /// Applies the row rules: ticking Apply unticks Remove, unlocks the comment and restores a
        /// parked comment; ticking Remove, or unticking Apply, unticks Apply, parks any comment in
        /// row.Tag and locks the cell. Example: ticking Remove on an applied row with comment "x"
        /// sets Apply false, and the nested call parks "x"; back here the comment is already empty,
        /// so Tag keeps "x".
        /// </summary>
        private void Tags_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0 && e.ColumnIndex >= 0)
            {
                doingCellValueChange++;
                DataGridViewRow row = uxTags.Rows[e.RowIndex];
                DataGridViewCell cell = row.Cells[e.ColumnIndex];
                DataGridViewCell commentCell = row.Cells[uxComment.Index];
                // Direct casts need bool check box values, which the row builders always supply.
                if (e.ColumnIndex == uxApply.Index && (bool)cell.Value)
                {
                    row.Cells[uxRemove.Index].Value = false;
                    commentCell.ReadOnly = false;
                    if (!string.IsNullOrEmpty((string)row.Tag))
                    {
                        commentCell.Value = row.Tag;
                        row.Tag = string.Empty;
                    }
                }
                else if ((((e.ColumnIndex == uxRemove.Index) && (bool)cell.Value)) ||
                    ((e.ColumnIndex == uxApply.Index) && !(bool)cell.Value))
                {
                    row.Cells[uxApply.Index].Value = false;
                    // The empty check stops a nested call's already-cleared comment from
                    // overwriting a comment parked earlier.
                    if (!string.IsNullOrEmpty((string)commentCell.Value))
                    {
                        row.Tag = commentCell.Value;
                        commentCell.Value = string.Empty;
                    }
                    commentCell.ReadOnly = true;
                }
                doingCellValueChange--;
                if (doingCellValueChange == 0)
                {
                    if (ValueChanged != null)
                    {
                        ValueChanged(this, EventArgs.Empty);
                    }
                }

                // This runs at every depth, including nested calls caused by the comment
                // assignments above.
                if (e.ColumnIndex == uxComment.Index)
                {
                    UpdateTagCommentColumnMinimumWidth();
                }
            }
        }

        private void Tags_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            // A check box edit is otherwise committed only when the cell loses focus. Committing
            // on the dirty change makes CellValueChanged, and the row rules, run on the click
            // itself.
            if (uxTags.CurrentCell is DataGridViewCheckBoxCell)
            {
                uxTags.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }

        private void Tags_RowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
        {
            // Don't show the user the focus line when the DataGrid view is not focused
            if ((uxTags.CurrentRow != null) && (e.RowIndex == uxTags.CurrentRow.Index) && (e.RowIndex >= 0) && uxTags.Focused && !uxTags.ReadOnly)
            {
                // Outlines the current cell, in dark gray when the cell can't be edited and in
                // black when it can.
                Rectangle currentRowRect = uxTags.GetCellDisplayRectangle(uxTags.CurrentCell.ColumnIndex, e.RowIndex, false);
                // The line we're drawing doesn't, for some reason, count when figuring out which Y to paint it at.
                currentRowRect.Height -= 1;
                if (uxTags.CurrentCell.ReadOnly)
                {
                    DrawingUtil.DrawFocusRectangle(e.Graphics, currentRowRect, Color.DarkGray, false);
                }
                else
                {
                    DrawingUtil.DrawFocusRectangle(e.Graphics, currentRowRect, Color.Black, false);
                }
            }
        }

        /// <summary>
        /// In an editable grid, a click on a locked comment shows an explanation below the pointer.
        /// A click on an unlocked comment starts editing with the text selected, and any other
        /// click hides the tooltip.
        /// </summary>
        private void Tags_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (!uxTags.ReadOnly)
            {
                // Redirect comment column clicks to point to the actual textbox
                if (e.ColumnIndex == uxComment.Index && e.RowIndex >= 0)
                {
                    DataGridViewCell cell = uxTags[uxComment.Index, e.RowIndex];
                    if (cell.ReadOnly)
                    {
                        var rectangle = uxTags.GetCellDisplayRectangle(uxComment.Index, e.RowIndex, false);
                        // e.X and e.Y are relative to the cell, so the cell's position is added.
                        // The extra 21 pixels place the tip below the pointer.
                        ToolTip.Show(ActivityWarnings.TagsControl_CantComment, this, rectangle.X + e.X, rectangle.Y + e.Y + 21);
                    }
                    else
                    {
                        if (uxToolTip != null)
                        {
                            ToolTip.Hide(this);
                        }

                        uxTags.BeginEdit(true);
                    }
                }
                else if (uxToolTip != null)
                {
                    ToolTip.Hide(this);
                }
            }
        }

        private void Tags_CellMouseMove(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (!uxTags.ReadOnly)
            {
                // Don't hammer the tooltip on every mouse move, only when we've gone somewhere new
                if (!previousHotCellBounds.Contains(e.Location) || previousHotCell.X != e.ColumnIndex || previousHotCell.Y != e.RowIndex)
                {
                    if (uxToolTip != null)
                    {
                        ToolTip.Hide(this);
                    }

                    previousHotCell = new Point(e.ColumnIndex, e.RowIndex);
                    previousHotCellBounds = new Rectangle(Point.Empty, uxTags.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false).Size);
                }
            }
        }

        private void Tags_CurrentCellChanged(object sender, EventArgs e)
        {
            if (uxToolTip != null)
            {
                ToolTip.Hide(this);
            }
        }

        private void Tags_Activated(object sender, EventArgs e)
        {
            if (Activated != null)
            {
                Activated(sender, e);
            }
        }

        private void Tags_EnterKeyPressed(object sender, EventArgs e)
        {
            if (EnterKeyPressed != null)
            {
                EnterKeyPressed(sender, e);
            }
        }

        private void HandleValidateCellTokens(object sender, TokenTextBoxBase.ValidateTokenEventArgs e)
        {
            OnValidateToken(e);
        }

        private void HandleCustomizeCellTokens(object sender, RequestEventArgs<TokenCollection> e)
        {
            // Unlike the other two token handlers, this passes the control rather than the cell as
            // the sender.
            OnCustomizeTokens(this, e);
        }

        private void HandleShowTokenDialog(object sender, HandledEventArgs args)
        {
            OnShowTokenDialog(sender, args);
        }

        /// <summary>
        /// UpdateTagNameColumnWidth changes the name column itself, and the Fill comment column
        /// shifts with it. Skipping both keeps this handler from calling itself again.
        /// </summary>
        private void Tags_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            if ((e.Column != uxName) && (e.Column != uxComment))
            {
                UpdateTagNameColumnWidth();
            }
        }
        #endregion
    }
}
