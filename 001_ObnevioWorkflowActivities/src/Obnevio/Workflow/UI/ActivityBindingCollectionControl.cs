/*
 * Shows activity bindings in a two-column list view, bound activity and bound property, and lets
 * the user add them through ActivityBindingDialog or remove them with the Remove button or the
 * Delete key. Each row keeps its ActivityBindingProxy in Tag, and a null Tag stands for the root
 * activity's StartingEntry property. BindingCollection rebuilds the rows from a collection and
 * reads them back in row order. Context must be set before adding, because the Add handler does
 * nothing without it. Each add or delete that changes the rows raises ValueChanged so a host can
 * save the collection, while column widths and button layout follow resizing and scrolling.
 */
using Obnevio.ComponentModel;
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow;
using Obnevio.UI;
using Obnevio.Project;


namespace Obnevio.Workflow.UI
{

    /// <summary>
    /// A user control with two buttons and a list view control. This allows users to add (or remove) bindings by clicking the "add" (or "remove") button.
    /// </summary>
    public partial class ActivityBindingCollectionControl : RtlUserControl, IReadOnly
    {
        #region Member Variables
        /// <summary>
        /// Set only after InitializeComponent returns, so OnResize skips layout work while the
        /// designer code is still sizing the control.
        /// </summary>
        private bool initialized;
        /// <summary>
        /// Activity passed to the binding dialog and used for the root activity's display names;
        /// while it is null, adding is disabled.
        /// </summary>
        private IActivityProxyEx context;
        private bool readOnly;
        /// <summary>
        /// Top of the first row, recorded the first time rows are loaded; UpdateColumnWidths
        /// compares the current top against it to tell whether the list has scrolled. Zero means it
        /// is not recorded yet.
        /// </summary>
        private int unscrolledYOfFirstItem;
        /// <summary>
        /// Add is refused once the row count reaches this value, unless a MaximumBindingsReached
        /// handler clears Cancel.
        /// </summary>
        private int maximumBindingsAllowed = int.MaxValue;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="ActivityBindingCollectionControl"/> class.
        /// </summary>
        public ActivityBindingCollectionControl()
        {
            InitializeComponent();
            initialized = true;
        }
        #endregion

        #region Events
        /// <summary>
        /// Raised from the Add button when the limit is hit; the args start with Cancel set to
        /// true, so with no handler the add is blocked.
        /// </summary>
        public event CancelEventHandler MaximumBindingsReached;
        /// <summary>
        /// Raised after a binding is added or selected bindings are deleted, not when
        /// BindingCollection is assigned or an existing row is reselected.
        /// </summary>
        public event EventHandler ValueChanged;
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets and sets the <see cref="IActivityProxyEx"/> that is used to determine what bindings are available.
        /// </summary>
        public IActivityProxyEx Context
        {
            get { return context; }
            set { context = value; }
        }

        /// <summary> 
        /// Gets and sets maximum bindings allowed. Defaults to <c>int.MaxValue</c> if value is not set.
        /// </summary>
        public int MaximumBindingsAllowed
        {
            get { return this.maximumBindingsAllowed; }
            set { this.maximumBindingsAllowed = value; }
        }

        /// <summary>
        /// Gets and sets if the binding entries are read only.
        /// </summary>
        public bool ReadOnly
        {
            get { return readOnly; }
            set
            {
                readOnly = value;
                // Remove follows the same rule as uxBindings_SelectedIndexChanged: it needs a
                // selection and a writable control.
                uxAdd.Enabled = !this.ReadOnly;
                uxRemove.Enabled = (uxBindings.SelectedIndices.Count > 0 && !this.ReadOnly);
            }
        }

        /// <summary>
        /// Gets and sets the activity bindings available.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ActivityBindingProxyCollection BindingCollection
        {
            get
            {
                ActivityBindingProxyCollection bindings = new ActivityBindingProxyCollection();

                foreach (ListViewItem item in uxBindings.Items)
                {
                    // The as cast turns a null Tag, the root binding row, into a null element, so
                    // the root entry survives a round trip through this property.
                    bindings.Add(item.Tag as ActivityBindingProxy);
                }

                return bindings;
            }
            set
            {
                // Selection is kept by position: the indices selected before the rows are cleared
                // are reselected on the new rows, even if different entries now sit there.
                ArrayList indices = new ArrayList(uxBindings.SelectedIndices);
                uxBindings.Items.Clear();
                if (value != null)
                {
                    for (int index = 0; index < value.Count; index++)
                    {
                        ListViewItem item = AddBinding(value[index]);
                        if (indices.Contains(index))
                        {
                            item.Selected = true;
                            uxBindings.EnsureVisible(item.Index);
                        }

                        // Only the first row ever loaded sets the baseline; later loads leave it
                        // alone because it is no longer zero.
                        if (unscrolledYOfFirstItem == 0)
                        {
                            unscrolledYOfFirstItem = item.Bounds.Top;
                            UpdateColumnWidths();
                        }

                    } // for

                } // if

            } // set

        } // BindingCollection


        /// <summary>
        /// Empty when no Context is set, so root binding rows then show blank text.
        /// </summary>
        private string RootActivityDisplayName
        {
            get
            {
                return (this.Context == null)
                    ? string.Empty
                    : this.Context.RootActivity.DisplayName;
            }
        } // RootActivityDisplayName

        private string StartingEntryPropertyDisplayName
        {
            get
            {
                // Display name of the root activity's StartingEntry property, which the second
                // column shows for a null binding.
                return (this.Context == null)
                    ? string.Empty
                    : GetPropertyDisplayName(this.Context.RootActivity, "StartingEntry");
            }
        } // StartingEntryPropertyDisplayName


        #endregion

        #region Public Methods
        /// <summary>
        /// Performs the default action for this control.
        /// </summary>
        public void EditProperty()
        {
            // With rows present, the first row is selected if none is and focus goes to the list;
            // with no rows, focus goes to Add so the user can create one.
            if (uxBindings.Items.Count > 0)
            {
                if (uxBindings.SelectedItems.Count == 0)
                {
                    uxBindings.Items[0].Selected = true;
                } // if

                uxBindings.Focus();
            } // if
            else
            {
                uxAdd.Focus();
            } // else
        } // EditProperty()

        public void RefreshValue()
        {
            // Only the first column is refreshed, since the bound activity's name can change; the
            // property column keeps the text it got when the row was added.
            foreach (ListViewItem item in uxBindings.Items)
            {
                ActivityBindingProxy binding = (ActivityBindingProxy)item.Tag;

                if (binding != null)
                {
                    // Update the text of the item since the activity binding proxy could have changed.
                    item.SubItems[0].Text = binding.BoundActivity;
                } // if
                else
                {
                    // The binding points to the root.
                    item.SubItems[0].Text = RootActivityDisplayName;
                } // else
            } // foreach
        } // RefreshValue()
        #endregion

        #region Overrides
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (initialized)
            {
                UpdateColumnWidths();

                // Position buttons 1/2 the width of the control.
                int buttonWidth = (Width - uxAdd.Margin.Horizontal - uxAdd.Margin.Horizontal) / 2;
                uxAdd.Width = buttonWidth;
                // In right-to-left layout the buttons swap sides, with Add aligned to the list's
                // right edge and Remove to its left.
                uxAdd.Left = this.RightToLeft == RightToLeft.No ? uxBindings.Left : uxBindings.Right - buttonWidth;
                uxRemove.Width = buttonWidth;
                uxRemove.Left = this.RightToLeft == RightToLeft.No ? uxBindings.Right - buttonWidth : uxBindings.Left;
            }
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            if (Enabled)
            {
                // On enabling, the first row is selected when nothing is; disabling clears the
                // selection, which also turns Remove off through the selection handler.
                if (uxBindings.SelectedIndices.Count == 0 && uxBindings.Items.Count > 0)
                {
                    uxBindings.SelectedIndices.Add(0);
                } // if
            } // if
            else
            {
                uxBindings.SelectedIndices.Clear();
            } // else
        } // OnEnabledChanged()

        protected virtual void OnValueChanged()
        {
            if (ValueChanged != null)
            {
                ValueChanged(this, EventArgs.Empty);
            } // if
        } // OnValueChanged()

        #endregion

        #region Private Routines
        private void UpdateColumnWidths()
        {
            bool hasVerticalScrollBar = false;
            bool hasHortizontalScrollBar = false;

            if (uxBindings.Items.Count > 0)
            {
                Rectangle itemBounds = uxBindings.Items[0].Bounds;

                // A first-row top above the recorded baseline means the list has scrolled
                // vertically.
                hasVerticalScrollBar = itemBounds.Top < unscrolledYOfFirstItem;
                // A last row ending below the list's height means the rows overflow the visible
                // area.
                hasHortizontalScrollBar = uxBindings.Items[uxBindings.Items.Count - 1].Bounds.Bottom > uxBindings.Height;
            } // if

            // Splits the list width, minus 4 pixels and, when either check is true, the system
            // scroll bar width, between the two columns; e.g. width 300 gives 148 each, or 139
            // with a 17-pixel scroll bar, because (300 - 4 - 17) / 2 rounds down.
            int columnWidth = (uxBindings.Width - 4 - ((hasVerticalScrollBar || hasHortizontalScrollBar) ? SystemInformation.VerticalScrollBarWidth : 0)) / 2;
            uxName.Width = columnWidth;
            uxEntry.Width = columnWidth;
        } // UpdateColumnWidths()

        private ListViewItem AddBinding(ActivityBindingProxy entry)
        {
            string name = string.Empty;
            string bindingValue = string.Empty;

            // A real binding shows its activity and its property's display name, falling back to
            // the raw property name; a null binding shows the root activity and its StartingEntry
            // property.
            if (entry != null)
            {
                name = entry.BoundActivity;
                bindingValue = GetPropertyDisplayName(entry.BoundActivityProxy, entry.BoundProperty);
                bindingValue = string.IsNullOrEmpty(bindingValue) ? entry.BoundProperty : bindingValue;
            } // if
            else
            {
                name = RootActivityDisplayName;
                bindingValue = StartingEntryPropertyDisplayName;
            } // else

            ListViewItem item = new ListViewItem(new string[] { name, bindingValue });
            // BindingCollection and the duplicate check in uxAdd_Click read the proxy back from
            // Tag.
            item.Tag = entry;
            return uxBindings.Items.Add(item);
        } // AddBinding()

        private string GetPropertyDisplayName(IActivityProxyEx activity, string property)
        {
            // Looks up a public property by name on the activity's runtime type; a null activity,
            // an empty name or a missing property gives an empty string, which callers treat as no
            // display name.
            if (activity != null && !string.IsNullOrEmpty(property))
            {
                Type type = activity.GetType();
                System.Reflection.PropertyInfo propInfo = type.GetProperty(property);
                if (propInfo != null)
                {
                    return AttributeHelper.GetDisplayName(propInfo, property);
                }
            }

            return string.Empty;
        } // GetPropertyDisplayName()

        private void uxBindings_SelectedIndexChanged(object sender, EventArgs e)
        {
            uxRemove.Enabled = (uxBindings.SelectedIndices.Count > 0 && !ReadOnly);
        } // uxBindings_SelectedIndexChanged()

        /// <summary>
        /// Processes a command key.
        /// </summary>
        /// <param name="msg">The message</param>
        /// <param name="keyData">The keys for the message.</param>
        /// <returns>Boolean value - True if the command was processed.</returns>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Returning true keeps the Delete key from being processed further once the selection
            // is removed.
            if (keyData == Keys.Delete && uxBindings.SelectedItems.Count > 0 && !this.ReadOnly)
            {
                DeleteSelectedBindings();
                return true;
            } // if

            return base.ProcessCmdKey(ref msg, keyData);
        } // ProcessCmdKey()

        private void uxAdd_Click(object sender, EventArgs e)
        {
            try
            {
                if (Context != null)
                {
                    if (uxBindings.Items.Count >= this.maximumBindingsAllowed)
                    {
                        // Cancel starts as true, so the add stays blocked unless a handler sets it
                        // to false.
                        CancelEventArgs warningEventArgs = new CancelEventArgs(true);
                        if (MaximumBindingsReached != null)
                        {
                            MaximumBindingsReached(this, warningEventArgs);
                        }
                        if (warningEventArgs.Cancel)
                        {
                            return;
                        }
                    }

                    // The dialog offers only bindings of these three entry types.
                    using (var dialog = new ActivityBindingDialog(Context, new Type[] { typeof(EntryInformation82), typeof(EntryInformationCollection), typeof(EntryListing) }))
                    {
                        dialog.NoBindingsText = ActivityWarnings.NoBindingsForEntryCollectionsOrEntries;
                        dialog.ReadOnly = ReadOnly;
                        if (dialog.ShowDialogRtl(this) == DialogResult.OK)
                        {
                            ActivityBindingProxy entry = null;
                            // A dialog result without an activity or a property yields a null
                            // entry, which stands for the root activity's binding.
                            if (dialog.BindingProxy != null && dialog.Property != null)
                            {
                                entry = new ActivityBindingProxy();
                                entry.BoundActivityProxy = dialog.BindingProxy;
                                entry.BoundProperty = dialog.Property;
                            }

                            ListViewItem foundItem = null;
                            // Searches for a row holding the same binding: a real entry matches by
                            // Equals, and a null entry matches a row whose Tag is null, so the
                            // root binding is not added twice.
                            foreach (ListViewItem item in uxBindings.Items)
                            {
                                ActivityBindingProxy itemEntry = (ActivityBindingProxy)item.Tag;

                                if (entry != null)
                                {
                                    if (entry.Equals(itemEntry))
                                    {
                                        foundItem = item;
                                        break;
                                    }
                                }
                                else if (itemEntry == null)
                                {
                                    foundItem = item;
                                    break;
                                }
                            } // foreach

                            // A new row is selected alone and scrolled into view, and the column
                            // widths are recalculated because a scroll bar may have appeared,
                            // before ValueChanged is raised.
                            if (foundItem == null)
                            {
                                ListViewItem item = AddBinding(entry);
                                uxBindings.SelectedIndices.Clear();
                                item.Selected = true;
                                uxBindings.EnsureVisible(item.Index);
                                UpdateColumnWidths();
                                OnValueChanged();
                            }
                            else
                            {
                                // A duplicate only selects the existing row and raises no
                                // ValueChanged, since the collection is unchanged.
                                uxBindings.SelectedIndices.Clear();
                                foundItem.Selected = true;
                                uxBindings.EnsureVisible(foundItem.Index);
                            }

                        } // if

                    } // using
                } // if
            }
            catch (Exception ex)
            {
                // Any failure while showing the dialog or adding is shown over the parent control
                // and also passed to BaseProject.ShowErrorMessage.
                RtlMessageBox.ShowError(this.Parent, ex.Message, BaseProject.Name);
                BaseProject.ShowErrorMessage(ex.Message, ex);
            }

        } // uxAdd_Click()

        private void uxRemove_Click(object sender, EventArgs e)
        {
            DeleteSelectedBindings();
        } // uxRemove_Click()

        private void DeleteSelectedBindings()
        {
            if (uxBindings.SelectedIndices.Count > 0)
            {
                int maxIndex = -1;

                // The selection is copied first because removing rows changes the SelectedItems
                // collection being iterated.
                foreach (ListViewItem item in new ArrayList(uxBindings.SelectedItems))
                {
                    // Index is read after the earlier removals have taken effect; with rows 0 to 4
                    // and rows 1 and 2 selected in list order, row 2 has index 1 when it is
                    // removed, so maxIndex ends at 1 and the former row 3 is selected next.
                    maxIndex = Math.Max(item.Index, maxIndex);
                    uxBindings.Items.Remove(item);
                } // foreach

                // Clamps to the last remaining row; with rows 1 and 4 of five selected, maxIndex
                // is 3 but only three rows remain, so index 2 is selected. An emptied list gives
                // -1, and nothing is selected.
                maxIndex = Math.Min(maxIndex, uxBindings.Items.Count - 1);
                if (maxIndex >= 0)
                {
                    uxBindings.Items[maxIndex].Selected = true;
                    uxBindings.EnsureVisible(maxIndex);
                } // if

                OnValueChanged();
                UpdateColumnWidths();
            } // if
        } // DeleteSelectedBindings()
        #endregion
    }//end of class ActivityBindingCollectionControl
} //end of namespace
