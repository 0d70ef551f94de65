/*
 * Edits a DeleteLinkInformation value: the entry to delete links from, the relationship to match,
 * whether the reverse link is also deleted, and whether all linked entries or only specific
 * targets are affected. Load copies Value into the controls with the loading flag raised, so
 * control change handlers that call Save stay quiet while it runs. Save builds a fresh
 * DeleteLinkInformation from the controls and assigns it to Value only when it differs, and
 * OnValueChanged and RefreshValue call Load again. The relationship drop-down is filled lazily
 * from the repository's link types, and context changes or the refresh button mark it for
 * reloading.
 */
using Obnevio.Connection;
using Obnevio.Workflow.ComponentModel;
using System;
using System.Drawing;
using System.Windows.Forms;
using Lfso = Obnevio.Connection.Lfso;

namespace Obnevio.Workflow.Activities.CreateLink.UI
{
    public partial class DeleteLinkEditControl : Obnevio.UI.EditPanel.EditPanelControlBase, Obnevio.ComponentModel.IHeightDependsOnWidth
    {
        /// <summary>
        /// Wiring beyond the designer: the source accepts only EntryInformation82 bindings, the
        /// target list is capped at MAX_LINKED_ENTRIES, and the shared "any" item is selected
        /// before any Value is loaded.
        /// </summary>
        public DeleteLinkEditControl() : base()
        {
            InitializeComponent();
            this.uxLinkFrom.HandleNullBindingAsStartingEntry = true;
            this.uxLinkFrom.AllowedBindingTypes = new Type[] { typeof(EntryInformation82) };
            this.uxLinkFrom.NoBindingsText = Obnevio.Workflow.ActivityWarnings.NoBindingsForEntries;
            this.uxLinkFrom.HeightChanged += new EventHandler<ChangedEventArgs<int>>(this.LinkFrom_HeightChanged);

            this.uxLinkTargets.MaximumBindingsAllowed = MAX_LINKED_ENTRIES;
            this.uxLinkTargets.MaximumBindingsReached += new System.ComponentModel.CancelEventHandler(HandleMaximumBindingsReached);
            this.uxRelationship.LostFocus += new EventHandler(Relationship_LostFocus);
            this.uxRelationship.ValueChanged += new EventHandler<Obnevio.UI.ComboBoxEx.ValueChangedEventArgs>(Relationship_ValueChanged);
            // Arguments are displayName, description, relationship, reverseRelationship,
            // reverseRelationshipDisplayName, so this item stores CommonWorkflowStrings.Any as its
            // relationship and empty strings for both reverse fields.
            this.anyRelationshipItem = new DocumentRelationship(Resources.DeleteLinkActivity_AnyRelationship, Workflow.CommonWorkflowStrings.Any, Workflow.CommonWorkflowStrings.Any, string.Empty, string.Empty);
            this.uxRelationship.SelectItem(anyRelationshipItem, true);
            // Refresh button image

            using (System.Drawing.Icon refreshIcon = new Icon(CommonWorkflowIcons.Refresh, 16, 16))
            {
                // ToBitmap returns a separate bitmap, so the icon can be disposed by the using
                // block while the button keeps its image.
                this.uxRefresh.Image = refreshIcon.ToBitmap();
            }
        }

        private void HandleMaximumBindingsReached(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Shown when the target list hits its cap; the message is formatted with the limit, so
            // with MAX_LINKED_ENTRIES at 8 it reports 8 entries.
            Obnevio.UI.RtlMessageBox.ShowError(this, string.Format(Obnevio.Workflow.ActivityWarnings.TooManyEntries, MAX_LINKED_ENTRIES), Obnevio.Project.BaseProject.Name);
        }

        /// <summary>
        /// Returns DeleteLinkInformation, the type for the edit control's Value.
        /// </summary>
        public override Type ExpectedValueType
        {
            get
            {
                return typeof(DeleteLinkInformation);
            }
        }

        /// <summary>
        /// Load populates the values in controls according to the Value.
        /// </summary>
        public override void Load()
        {
            // Setting the controls below raises their changed events; with loading true those
            // handlers return early instead of calling Save with half-copied state.
            loading = true;
            try
            {
                // When Value is null only the two binding controls are cleared; the radios,
                // checkbox and relationship keep whatever they showed before.
                if (Value != null)
                {
                    DeleteLinkInformation deleteLinkInformation = (DeleteLinkInformation)Value;
                    this.uxLinkFrom.Binding = deleteLinkInformation.Source;
                    this.uxLinkTargets.BindingCollection = deleteLinkInformation.Targets;
                    this.uxAllLinkedEntriesRadio.Checked = deleteLinkInformation.AllEntries;
                    this.uxSpecificEntriesRadio.Checked = !deleteLinkInformation.AllEntries;
                    this.uxDeleteReverseCheckbox.Checked = deleteLinkInformation.DeleteReverseAlso;

                    // A stored relationship is rebuilt as a fresh item from the saved names, so it
                    // can be shown even when the drop-down has not loaded its list.
                    if (!string.IsNullOrEmpty(deleteLinkInformation.Relationship))
                    {
                        // It is possible that the relationship isn't in the list e.g. database down.
                        DocumentRelationship relationship = new DocumentRelationship(
                             deleteLinkInformation.RelationshipDisplayName, null, deleteLinkInformation.Relationship,
                             deleteLinkInformation.ReverseRelationship, deleteLinkInformation.ReverseRelationshipDisplayName);
                        // The rebuilt item has a null description, so the tooltip for it stays
                        // empty until the list is reloaded and a loaded item is chosen.
                        this.uxRelationship.SelectItem(relationship, true);
                    }
                    else
                    {
                        // An empty relationship falls back to the shared "any" item.
                        this.uxRelationship.SelectItem(anyRelationshipItem, true);
                    }
                }
                else
                {
                    this.uxLinkFrom.Binding = null;
                    this.uxLinkTargets.BindingCollection = null;
                }
            }
            finally
            {
                // Cleared in finally so an exception during Load cannot leave every later edit
                // suppressed.
                loading = false;
            }
        }

        /// <summary>
        /// Save stores the user's edits into the Value.
        /// </summary>

        public override void Save()
        {
            // Skipped while Load or the delay-load handler is filling controls, since the controls
            // may not yet match Value.
            if (!loading)
            {
                DeleteLinkInformation deleteLink = new DeleteLinkInformation();
                deleteLink.Source = uxLinkFrom.Binding;
                deleteLink.Targets = uxLinkTargets.BindingCollection;
                deleteLink.AllEntries = uxAllLinkedEntriesRadio.Checked;
                deleteLink.DeleteReverseAlso = uxDeleteReverseCheckbox.Checked;
                // If nothing or something other than a DocumentRelationship is selected, the four
                // relationship fields keep the defaults DeleteLinkInformation's constructor gives
                // them.
                if (uxRelationship.SelectedItem is DocumentRelationship)
                {
                    DocumentRelationship document = (DocumentRelationship)uxRelationship.SelectedItem;
                    deleteLink.Relationship = document.Relationship;
                    deleteLink.RelationshipDisplayName = document.DisplayName;
                    deleteLink.ReverseRelationship = document.ReverseRelationship;
                    deleteLink.ReverseRelationshipDisplayName = document.ReverseRelationshipDisplayName;
                }

                // Value is replaced only when the new object is not equal to the current one, so
                // an edit that restores the same settings does not produce a change.
                if (!deleteLink.Equals((DeleteLinkInformation)Value))
                {
                    Value = deleteLink;
                }
            }
        }

        public override void EditProperty()
        {
            uxLinkFrom.Focus();
        }

        /// <summary>
        /// Advances focus one step per call through source, relationship, reverse checkbox, the
        /// checked radio, then the target list (only when specific entries are chosen), and finally
        /// hands off to the next property.
        /// </summary>
        public override void EditValue()
        {
            if (uxLinkFrom.ContainsFocus)
            {
                this.uxRelationship.Focus();
            }
            else if (this.uxRelationship.ContainsFocus)
            {
                this.uxDeleteReverseCheckbox.Focus();
            }
            else if (this.uxDeleteReverseCheckbox.ContainsFocus)
            {
                // Focus goes to whichever radio is checked, so with "all entries" selected the
                // next call skips the target list.
                if (uxAllLinkedEntriesRadio.Checked)
                {
                    uxAllLinkedEntriesRadio.Focus();
                }
                else
                {
                    uxSpecificEntriesRadio.Focus();
                }
            }
            else if (uxSpecificEntriesRadio.Checked && (this.uxAllLinkedEntriesRadio.ContainsFocus || this.uxSpecificEntriesRadio.ContainsFocus))
            {
                uxLinkTargets.Focus();
            }
            else
            {
                SelectNextProperty();
            }
        }

        /// <summary>
        /// Refresh the control with the current Value.
        /// </summary>
        public override void RefreshValue()
        {
            // Reloading after the base refresh puts the controls back in line with whatever Value
            // now holds.
            base.RefreshValue();
            Load();
        }

        /// <summary>
        /// GetHeight.
        /// </summary>
        public override int GetHeight(int proposedWidth)
        {
            // Only the source control's height depends on the proposed width; every other control
            // adds its current Height plus top and bottom margins, for example a 13-pixel label
            // with 3-pixel margins adds 19.
            int height = uxLinkFrom.Top + uxLinkFrom.GetHeight(proposedWidth) + uxLinkFrom.Margin.Bottom;
            height += uxRelationshipLabel.Margin.Top + uxRelationshipLabel.Height + uxRelationshipLabel.Margin.Bottom;
            height += uxRelationship.Margin.Top + uxRelationship.Height + uxRelationship.Margin.Bottom;
            height += uxDeleteReverseCheckbox.Margin.Top + uxDeleteReverseCheckbox.Height + uxDeleteReverseCheckbox.Margin.Bottom;
            height += uxLinkTargetsLabel.Margin.Top + uxLinkTargetsLabel.Height + uxLinkTargetsLabel.Margin.Bottom;
            height += uxAllLinkedEntriesRadio.Margin.Top + uxAllLinkedEntriesRadio.Height + uxAllLinkedEntriesRadio.Margin.Bottom;
            height += uxSpecificEntriesRadio.Margin.Top + uxSpecificEntriesRadio.Height + uxSpecificEntriesRadio.Margin.Bottom;
            height += uxLinkTargets.Margin.Top + uxLinkTargets.Height + uxLinkTargets.Margin.Bottom;
            return height;
        }

        /// <summary>
        /// OnValueChange.
        /// </summary>
        protected override void OnValueChanged(Obnevio.ComponentModel.PropertyValueChangedEventArgs e)
        {
            // Reloads the controls whenever Value changes, including after Save assigns a new
            // Value.
            base.OnValueChanged(e);
            Load();
        }

        /// <summary>
        /// OnReadOnlyChanged override.
        /// </summary>
        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();
            uxLinkTargets.ReadOnly = ReadOnly;
            uxLinkFrom.ReadOnly = ReadOnly;
            uxRelationship.Enabled = !ReadOnly;
            // This enables the checkbox whenever the control becomes editable, independent of the
            // relationship rule applied in Relationship_SelectedIndexChanged.
            uxDeleteReverseCheckbox.Enabled = !ReadOnly;
            uxAllLinkedEntriesRadio.Enabled = !ReadOnly;
            uxSpecificEntriesRadio.Enabled = !ReadOnly;
            uxRefresh.Enabled = !ReadOnly;
        }

        protected override void OnContextChanged()
        {
            base.OnContextChanged();
            RefreshContext();
        }

        public override void RefreshContext()
        {
            // Marks the relationship list stale so the next drop-down runs
            // HandleDelayLoadRelationships against the new context's connection profile.
            uxRelationship.IsDataLoaded = false;
            // Check context and try to set the context on sub-editors. 
            IActivityProxyEx activityProxy = Context != null ? Context.Instance as IActivityProxyEx : null;
            // Sub-editors get null when there is no context or its instance is not an
            // IActivityProxyEx.
            uxLinkFrom.Context = activityProxy;
            uxLinkTargets.Context = activityProxy;
            base.RefreshContext();
        }

        void HandleDelayLoadRelationships(object sender, Obnevio.UI.ComboBoxEx.DelayLoadEventArgs e)
        {
            // Adding items can change the selection and fire ValueChanged; loading keeps that from
            // saving.
            this.loading = true;
            try
            {
                // Added first, so the "any" item sits at index 0;
                // Relationship_SelectedIndexChanged relies on index 0 meaning no specific
                // relationship.
                e.Add(anyRelationshipItem);

                // Without a context whose instance carries a connection profile, the list holds
                // only the "any" item.
                if (Context != null && Context.Instance is IConnectionProfile)
                {
                    IConnectionProfile activity = (IConnectionProfile)Context.Instance;
                    if (activity.ConnectionProfile != null)
                    {
                        ConnectionInfo connectionInfo = activity.ConnectionProfile.ToConnectionInfo();
                        // The connection is opened per load and disposed by the using block;
                        // exceptions from connecting or reading link types leave this handler, and
                        // finally still clears loading.
                        using (Lfso.LFConnection connection = Lfso.LFConnection.OpenConnection(connectionInfo, connectionInfo.Version))
                        {
                            Lfso.LFDatabase repository = connection.Repository;
                            Lfso.LFCollection<Lfso.LFLinkType> linkTypes = repository.GetAllLinkTypes();

                            foreach (Lfso.LFLinkType linkType in linkTypes)
                            {
                                // Falls back to the source name when the link type has no
                                // description, so the tooltip is never blank for a loaded item.
                                string text = string.IsNullOrEmpty(linkType.Description) ? linkType.SourceName : linkType.Description;
                                DocumentRelationship relationship = new DocumentRelationship(linkType.SourceName, text, linkType.SourceName, linkType.TargetName, linkType.TargetName);
                                // Each link type yields two items, forward and reversed; for
                                // source "A" and target "B" the forward item matches A with
                                // reverse B, and the reversed item matches B with reverse A.
                                DocumentRelationship reverseRelationship = new DocumentRelationship(linkType.TargetName, string.Format(Resources.CreateLink_ReversedFormat, text), linkType.TargetName, linkType.SourceName, linkType.SourceName);
                                e.Add(relationship);
                                e.Add(reverseRelationship);
                            }
                        }
                    }
                }
            }
            finally
            {
                this.loading = false;
            }
        }

        void Relationship_LostFocus(object sender, EventArgs e)
        {
            // Hides any tooltip left open over the drop-down once it loses focus.
            uxToolTip.Hide(this.uxRelationship);
        }

        /// <summary>
        /// Recomputes this control's height from the current width so the hosting layout picks up
        /// the source control's new height.
        /// </summary>
        void LinkFrom_HeightChanged(object sender, ChangedEventArgs<int> e)
        {
            // causing the grid to set me to the correct height.
            this.Height = GetHeight(this.Width);
        }

        void LinkFrom_ValueChanged(object sender, EventArgs e)
        {
            // Ignores changes raised while the control is being filled.
            if (loading)
            {
                return;
            }
            Save();
        }

        void Relationship_ValueChanged(object sender, Obnevio.UI.ComboBoxEx.ValueChangedEventArgs e)
        {
            if (loading)
            {
                return;
            }
            Save();
        }

        void Relationship_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Index 0 is the "any" item, so only a specific relationship gets a tooltip showing
            // its description.
            if (uxRelationship.SelectedIndex > 0)
            {
                DocumentRelationship item = (DocumentRelationship)this.uxRelationship.SelectedItem;
                uxToolTip.SetToolTip(this.uxRelationship, item.Description);
                uxToolTip.Hide(this.uxRelationship);
            }
            else
            {
                uxToolTip.SetToolTip(this.uxRelationship, string.Empty);
            }

            // Deleting the reverse link is offered only for a specific relationship, and never
            // while read-only.
            uxDeleteReverseCheckbox.Enabled = (uxRelationship.SelectedIndex > 0) && !ReadOnly;
        }

        void uxDeleteReverseCheckbox_CheckedChanged(object sender, System.EventArgs e)
        {
            if (loading)
            {
                return;
            }
            Save();
        }

        void uxAllLinkedEntriesRadio_CheckedChanged(object sender, System.EventArgs e)
        {
            // Switching radios fires CheckedChanged on both buttons; saving only from the one
            // becoming checked makes the switch save once.
            if (loading || !uxAllLinkedEntriesRadio.Checked)
            {
                return;
            }
            Save();
        }

        void uxSpecificEntriesRadio_CheckedChanged(object sender, System.EventArgs e)
        {
            // Runs before the loading check so the target list is enabled or disabled to match the
            // radio even while Load is setting it.
            this.uxLinkTargets.Enabled = uxSpecificEntriesRadio.Checked;
            if (loading || !uxSpecificEntriesRadio.Checked)
            {
                return;
            }
            Save();
        }

        void LinkTargets_ValueChanged(object sender, System.EventArgs e)
        {
            if (loading)
            {
                return;
            }
            Save();
        }

        private void uxRefresh_Click(object sender, EventArgs e)
        {
            // re-runs the Relationship combobox's delay load methods
            this.uxRelationship.IsDataLoaded = false;
        }

        /// <summary>
        /// Item type for the relationship drop-down, holding the forward and reverse link names and
        /// the text shown for them.
        /// </summary>
        private class DocumentRelationship : IEquatable<DeleteLinkInformation>, IComparable
        {
            string displayName;
            string relationship;
            string reverseRelationship;
            string description;
            string reverseRelationshipDisplayName;

            public DocumentRelationship(string displayName, string description, string relationship, string reverseRelationship, string reverseRelationshipDisplayName)
            {
                this.displayName = displayName;
                this.description = description;
                this.relationship = relationship;
                this.reverseRelationship = reverseRelationship;
                this.reverseRelationshipDisplayName = reverseRelationshipDisplayName;
            }

            public string DisplayName
            {
                get
                {
                    return this.displayName;
                }
            }
            public string Description
            {
                get
                {
                    return this.description;
                }
            }

            public string Relationship
            {
                get
                {
                    return this.relationship;
                }
            }

            public string ReverseRelationship
            {
                get
                {
                    return this.reverseRelationship;
                }
            }

            public string ReverseRelationshipDisplayName
            {
                get
                {
                    return this.reverseRelationshipDisplayName;
                }
            }

            /// <summary>
            /// The combo box displays items by this text.
            /// </summary>
            public override string ToString()
            {
                return this.DisplayName;
            }

            /// <summary>
            /// Matches a DeleteLinkInformation when both relationship and reverse relationship are
            /// equal, ignoring case.
            /// </summary>
            public bool Equals(DeleteLinkInformation other)
            {
                return string.Equals(this.Relationship, other.Relationship, StringComparison.OrdinalIgnoreCase) && string.Equals(this.ReverseRelationship, other.ReverseRelationship, StringComparison.OrdinalIgnoreCase);
            }

            /// <summary>
            /// Returns 0 only when both names match ignoring case, so "Parent"/"Child" equals
            /// "parent"/"child"; otherwise it gives 1 when the other item is the "any" item and -1
            /// for every other mismatch, which is not a consistent ordering.
            /// </summary>
            public int CompareTo(object obj)
            {
                DocumentRelationship other = (DocumentRelationship)obj;
                int result = string.Compare(this.Relationship, other.Relationship, StringComparison.OrdinalIgnoreCase);
                int result2 = string.Compare(this.ReverseRelationship, other.ReverseRelationship, StringComparison.OrdinalIgnoreCase);
                if (result != 0 || result2 != 0)
                {
                    return (other.Relationship == CommonWorkflowStrings.Any) ? 1 : -1;
                }
                return 0;
            }
        }

        /// <summary>
        /// Cap on target bindings, applied to uxLinkTargets in the constructor and quoted in the
        /// error message.
        /// </summary>
        const int MAX_LINKED_ENTRIES = 8;

        /// <summary>
        /// True while Load or the delay-load handler is filling controls; the change handlers check
        /// it before calling Save.
        /// </summary>
        bool loading;
        /// <summary>
        /// One shared instance, selected by default and added at the head of every loaded list.
        /// </summary>
        DocumentRelationship anyRelationshipItem;
    }
}
