/*
 * Edits a CreateLinkInformation value through a source-entry binding, up to eight target bindings,
 * a relationship list and a warn-if-exists box. Load copies Value into the controls with the
 * loading flag set, so the change handlers that call Save stay idle while the controls fill. Save
 * builds a new CreateLinkInformation from the controls and assigns it only when it differs from
 * the current one, and OnValueChanged reloads the controls. The relationship list fills on demand
 * from the repository's link types. Each link type yields a forward item and a reversed item, and
 * a context change or the refresh button marks the list for reloading.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.Project;
using Obnevio.Workflow;
using Obnevio.Workflow.UI;
using Obnevio.UI.EditPanel;
using Obnevio.UI;
using Obnevio.Workflow.Activities.CreateLink.Runtime;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.CreateLink.UI
{
    public partial class CreateLinkEditControl : EditPanelControlBase, Obnevio.ComponentModel.IHeightDependsOnWidth
    {
        /// <summary>
        /// The limit passed to the target collection control, and also the number shown in the
        /// too-many-entries error.
        /// </summary>
        private const int MaximumTargetEntriesAllowed = 8;

        /// <summary>
        /// Set during Load and during relationship loading, so that SelectedIndexChanged and
        /// ValueChanged events raised by programmatic changes do not call Save.
        /// </summary>
        private bool loading;

        /// <summary>
        /// One selectable relationship. It holds the link type's source and target names and a flag
        /// that marks the reversed direction, and the label and tooltip text differ by direction.
        /// </summary>
        private class DocumentLinkType : IEquatable<CreateLinkInformation>, IComparable
        {
            private bool isReversed;
            private string display;
            private string sourceName;
            private string targetName;
            private string description;

            public DocumentLinkType(bool isReversed, string display, string description, string source, string target)
            {
                this.isReversed = isReversed;
                this.display = display;
                this.description = description;
                this.sourceName = source;
                this.targetName = target;
            }

            public bool IsReversed
            {
                get { return isReversed; }
            }

            public string Display
            {
                get { return display; }
            }

            public string Description
            {
                get { return description; }
            }

            public string SourceName
            {
                get { return sourceName; }
            }

            public string TargetName
            {
                get { return targetName; }
            }

            public override string ToString()
            {
                return this.Display;
            }

            /// <summary>
            /// Matches a stored CreateLinkInformation by names, compared case-insensitively, and by
            /// direction, ignoring display and description text.
            /// </summary>
            public bool Equals(CreateLinkInformation other)
            {
                return string.Equals(SourceName, other.SourceName, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(TargetName, other.TargetName, StringComparison.OrdinalIgnoreCase)
                    && IsReversed == other.LinkIsReversed;
            }

            /// <summary>
            /// Uses the same rule as the overload above, so an item built from stored names alone
            /// equals the loaded item with the same names and direction.
            /// </summary>
            public override bool Equals(object obj)
            {
                DocumentLinkType other = obj as DocumentLinkType;
                return other != null
                    && string.Equals(SourceName, other.SourceName, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(TargetName, other.TargetName, StringComparison.OrdinalIgnoreCase)
                    && IsReversed == other.IsReversed;
            }

            /// <summary>
            /// Hashes the names case-insensitively, to agree with Equals, and inverts the bits when
            /// reversed. For example, forward hash h becomes ~h, so both directions of one link
            /// type usually hash apart.
            /// </summary>
            public override int GetHashCode()
            {
                int hash = (SourceName == null) ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(SourceName);
                hash ^= (TargetName == null) ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(TargetName);
                return IsReversed ? ~hash : hash;
            }

            /// <summary>
            /// Orders by source name, then target name, both compared case-insensitively, then by
            /// display text with a case-sensitive comparison, and last by the direction flag. The
            /// argument must be a DocumentLinkType, or the cast throws.
            /// </summary>
            public int CompareTo(object obj)
            {
                DocumentLinkType otherLink = (DocumentLinkType)obj;
                int result = string.Compare(this.sourceName, otherLink.sourceName, StringComparison.OrdinalIgnoreCase);
                if (result == 0)
                {
                    result = string.Compare(this.targetName, otherLink.targetName, StringComparison.OrdinalIgnoreCase);
                }

                if (result == 0)
                {
                    result = string.Compare(this.display, otherLink.display);
                }

                if (result == 0)
                {
                    result = (this.isReversed == otherLink.isReversed) ? 0 : -1;
                }

                return result;
            }
        }

        public CreateLinkEditControl()
        {
            InitializeComponent();
            uxLinkFrom.HandleNullBindingAsStartingEntry = true;
            // The source binding accepts only EntryInformation82 values, and a null binding stands
            // for the starting entry.
            uxLinkFrom.AllowedBindingTypes = new Type[] { typeof(Workflow.ComponentModel.EntryInformation82) };
            uxLinkFrom.NoBindingsText = Obnevio.Workflow.ActivityWarnings.NoBindingsForEntries;
            uxLinkFrom.HeightChanged += new EventHandler<Obnevio.ChangedEventArgs<int>>(this.LinkFrom_HeightChanged);

            uxLinkTo.MaximumBindingsAllowed = MaximumTargetEntriesAllowed;
            uxLinkTo.MaximumBindingsReached += new System.ComponentModel.CancelEventHandler(this.HandleMaximumBindingsReached);

            uxRelationship.LostFocus += new EventHandler(Relationship_LostFocus);

            // The icon is disposed after ToBitmap, because the bitmap is a separate image and the
            // icon is no longer needed.
            using (Icon refreshIcon = new Icon(CommonWorkflowIcons.Refresh, 16, 16))
            {
                uxRefresh.Image = refreshIcon.ToBitmap();
            }
        }

        private void HandleMaximumBindingsReached(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Reports the limit by formatting MaximumTargetEntriesAllowed into the warning text.
            RtlMessageBox.ShowError(this, string.Format(ActivityWarnings.TooManyEntries, MaximumTargetEntriesAllowed), BaseProject.Name);
        }

        public override Type ExpectedValueType
        {
            get { return typeof(CreateLinkInformation); }
        }

        public override void Load()
        {
            loading = true;
            try
            {
                if (Value != null)
                {
                    CreateLinkInformation info = (CreateLinkInformation)Value;
                    uxLinkFrom.Binding = info.Source;
                    uxLinkTo.BindingCollection = info.Targets;
                    uxWarnIfExists.Checked = info.WarnIfExists;

                    DocumentLinkType selectedRelationship = null;
                    // A relationship is restored only when both names are stored. Otherwise null
                    // is passed, which leaves no valid relationship to select. The item built here
                    // has no description.
                    if (!string.IsNullOrEmpty(info.SourceName) && !string.IsNullOrEmpty(info.TargetName))
                    {
                        selectedRelationship = new DocumentLinkType(info.LinkIsReversed, info.LinkDisplayValue, null, info.SourceName, info.TargetName);
                    }
                    uxRelationship.SelectItem(selectedRelationship, true);
                }
                else
                {
                    // With no value, only the two bindings are cleared, and the warn box and the
                    // relationship selection keep their current state.
                    uxLinkFrom.Binding = null;
                    uxLinkTo.BindingCollection = null;
                }
            }
            finally
            {
                loading = false;
            }
        }

        public override void Save()
        {
            if (!loading)
            {
                // Rebuilds the whole value from the controls instead of changing the current
                // object, so the equality check below can compare the old and new states.
                CreateLinkInformation newValue = new CreateLinkInformation();
                newValue.Source = uxLinkFrom.Binding;
                newValue.Targets = uxLinkTo.BindingCollection;
                newValue.WarnIfExists = uxWarnIfExists.Checked;
                // When nothing is selected, the relationship fields keep whatever the
                // CreateLinkInformation constructor sets.
                if (uxRelationship.SelectedItem is DocumentLinkType)
                {
                    DocumentLinkType selectedLinkType = (DocumentLinkType)uxRelationship.SelectedItem;
                    newValue.LinkIsReversed = selectedLinkType.IsReversed;
                    newValue.TargetName = selectedLinkType.TargetName;
                    newValue.SourceName = selectedLinkType.SourceName;
                }

                // Assigning only on a real difference, as judged by CreateLinkInformation.Equals,
                // avoids replacing Value with an equal copy.
                if (!newValue.Equals((CreateLinkInformation)Value))
                {
                    Value = newValue;
                }
            }
        }

        public override void EditProperty()
        {
            uxLinkFrom.Focus();
        }

        /// <summary>
        /// Moves focus one step along source, relationship, targets, then the next property. When
        /// none of them has focus, it starts at the source.
        /// </summary>
        public override void EditValue()
        {
            if (uxLinkFrom.ContainsFocus)
            {
                uxRelationship.Focus();
            }
            else if (uxRelationship.ContainsFocus)
            {
                uxLinkTo.Focus();
            }
            else if (uxLinkTo.ContainsFocus)
            {
                base.SelectNextProperty();
            }
            else
            {
                uxLinkFrom.Focus();
            }
        }

        public override void RefreshValue()
        {
            base.RefreshValue();
            Load();
        }

        /// <summary>
        /// Sums the stacked rows with their vertical margins. Only the source binding is measured
        /// at the proposed width, with unbounded height, and the other rows use their current
        /// heights. The warn box adds its top margin and height but no bottom margin. For example,
        /// a source at Top 3 with a preferred height of 40 and a bottom margin of 3 contributes 46
        /// before the other rows are added.
        /// </summary>
        public override int GetHeight(int proposedWidth)
        {
            int height = uxLinkFrom.GetPreferredSize(new Size(proposedWidth, Int32.MaxValue)).Height;
            int y = uxLinkFrom.Top + height + uxLinkFrom.Margin.Bottom;
            y += (this.uxRelationshipLabel.Margin.Top + this.uxRelationshipLabel.Height + this.uxRelationshipLabel.Margin.Bottom);
            y += (this.uxRelationship.Margin.Top + this.uxRelationship.Height + this.uxRelationship.Margin.Bottom);
            y += (this.uxLinkToLabel.Margin.Top + this.uxLinkToLabel.Height + this.uxLinkToLabel.Margin.Bottom);
            y += (uxLinkTo.Margin.Top + uxLinkTo.Height + uxLinkTo.Margin.Bottom);
            y += (uxWarnIfExists.Margin.Top + uxWarnIfExists.Height);
            return y;
        }

        protected override void OnValueChanged(Obnevio.ComponentModel.PropertyValueChangedEventArgs e)
        {
            base.OnValueChanged(e);
            Load();
        }

        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();

            this.uxLinkTo.ReadOnly = ReadOnly;
            this.uxRelationship.Enabled = !ReadOnly;
            uxLinkFrom.ReadOnly = ReadOnly;
            this.uxWarnIfExists.Enabled = !ReadOnly;
        }

        protected override void OnContextChanged()
        {
            base.OnContextChanged();
            RefreshContext();
        }

        public override void RefreshContext()
        {
            // Clears the loaded flag so that the relationship list is fetched again for the new
            // context. Both binding controls get null when the context instance is not an
            // IActivityProxyEx.
            uxRelationship.IsDataLoaded = false; // reload relationships for new context
            IActivityProxyEx proxy = Context == null ? null : Context.Instance as IActivityProxyEx;
            uxLinkFrom.Context = proxy;
            uxLinkTo.Context = proxy;
            base.RefreshContext();
        }

        private void HandleDelayLoadRelationships(object sender, Obnevio.UI.ComboBoxEx.DelayLoadEventArgs e)
        {
            // Suppresses Save while items are added, since adding can raise SelectedIndexChanged.
            this.loading = true;
            try
            {
                // Nothing is added unless the context instance is an IConnectionProfile with a
                // current profile. Errors from opening the connection or reading the link types
                // are not caught here.
                if ((this.Context != null) && (this.Context.Instance is IConnectionProfile))
                {
                    IConnectionProfile proxy = (IConnectionProfile)this.Context.Instance;

                    // If there is no current profile we can not load the types
                    if (proxy.ConnectionProfile != null)
                    {
                        ConnectionInfo info = proxy.ConnectionProfile.ToConnectionInfo();
                        using (LFConnection connection = LFConnection.OpenConnection(info, info.Version))

                        {
                            LFDatabase repository = connection.Repository;
                            LFCollection<LFLinkType> linkTypes = repository.GetAllLinkTypes();
                            foreach (LFLinkType linkType in linkTypes)
                            {
                                // When the link type has no description, the source name serves as
                                // the forward tooltip.
                                string description = string.IsNullOrEmpty(linkType.Description) ? linkType.SourceName : linkType.Description;
                                DocumentLinkType sourceRelationship = new DocumentLinkType(false, linkType.SourceName, description, linkType.SourceName, linkType.TargetName);
                                // Both items carry the same source and target names and differ
                                // only in IsReversed, label and description. For example, a link
                                // type from "Parent" to "Child" gives "Parent" as the forward item
                                // and "Child" as the reversed item, and the reversed description
                                // is formatted through CreateLink_ReversedFormat.
                                DocumentLinkType reversedRelationship = new DocumentLinkType(true, linkType.TargetName, string.Format(Obnevio.Workflow.Resources.CreateLink_ReversedFormat, description), linkType.SourceName, linkType.TargetName);
                                e.Add(sourceRelationship);
                                e.Add(reversedRelationship);
                            }

                            return;
                        }
                    }
                }
            }
            finally
            {
                this.loading = false;
            }
        }

        private void Relationship_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Set the item's tooltip
            if (this.uxRelationship.SelectedIndex >= 0)
            {
                // The cast assumes that every list item is a DocumentLinkType, which holds for
                // items added by HandleDelayLoadRelationships. The tooltip text is set and then
                // hidden, so it appears on the next hover instead of right away.
                DocumentLinkType type = (DocumentLinkType)this.uxRelationship.SelectedItem;
                this.uxToolTip.SetToolTip(this.uxRelationship, type.Description);
                this.uxToolTip.Hide(this.uxRelationship);
            }
            else
            {
                this.uxToolTip.SetToolTip(this.uxRelationship, string.Empty);
            }

            if (!loading)
            {
                Save();
            }
        }

        private void LinkFrom_ValueChanged(object sender, EventArgs e)
        {
            if (!loading)
            {
                Save();
            }
        }

        private void LinkTo_ValueChanged(object sender, EventArgs e)
        {
            if (!loading)
            {
                Save();
            }
        }

        private void Relationship_LostFocus(object sender, EventArgs e)
        {
            this.uxToolTip.Hide(this.uxRelationship);
        }

        private void LinkFrom_HeightChanged(object sender, Obnevio.ChangedEventArgs<int> e)
        {
            // The source binding can grow with its content, so the panel height is recomputed at
            // the current width.
            Height = GetHeight(Width);
        }

        private void uxWarnIfExists_CheckedChanged(object sender, EventArgs e)
        {
            if (!loading)
            {
                Save();
            }
        }

        private void uxRefresh_Click(object sender, EventArgs e)
        {
            // Marks the list as not loaded, so the next time the combo asks for its data it
            // fetches the link types again.
            uxRelationship.IsDataLoaded = false;
        }
    }
}
