/*
 * Edits a Guid value that names one of the connection profiles attached to the workflow, using a
 * drop-down of those profiles. LoadInternal fills the list from the root activity and selects the
 * profile whose id equals the value. A user choice saves that profile's id at once, and every
 * value change reloads the list.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Obnevio.UI.EditPanel;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;

namespace Obnevio.Workflow.UI
{
    /// <summary>
    /// Edits the id of the workflow connection profile an activity works through: the profiles the
    /// workflow holds, by name; the id of the one chosen is the value.
    /// </summary>
    public class ActivityConnEditControl : EditPanelControlBase
    {
        private readonly ComboBox profiles = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Top };
        /// <summary>
        /// True while LoadInternal refills and reselects, so the selection events that work raises
        /// are not saved back.
        /// </summary>
        private bool loading;

        public ActivityConnEditControl()
        {
            this.profiles.SelectedIndexChanged += (s, e) =>
            {
                if (!this.loading)
                    this.Save();
            };
            this.Controls.Add(this.profiles);
            this.Height = this.profiles.Height;
        }

        protected override Type ExpectedValueTypeInternal
        {
            get { return typeof(Guid); }
        }

        protected override void LoadInternal()
        {
            this.loading = true;
            try
            {
                this.profiles.Items.Clear();
                // Any missing link (no context, no activity, a root without attached properties,
                // or no profiles) leaves the list empty.
                IActivityProxyEx activity = this.Context == null ? null : this.Context.Instance as IActivityProxyEx;
                IAttachedPropertyContainer root = activity == null ? null : activity.RootActivity as IAttachedPropertyContainer;
                WorkflowConnectionProfileCollection collection = root == null ? null : root.GetProfiles();
                if (collection != null)
                    this.profiles.Items.AddRange(collection.Cast<object>().ToArray());
                // Matching uses object.Equals on the boxed Guid, so a null value or one with no
                // matching profile leaves nothing selected.
                this.profiles.SelectedItem = this.profiles.Items.Cast<WorkflowConnectionProfile>().FirstOrDefault(p => Equals(p.ProfileId, this.Value));
            }
            finally
            {
                this.loading = false;
            }
        }

        protected override void SaveInternal()
        {
            WorkflowConnectionProfile profile = this.profiles.SelectedItem as WorkflowConnectionProfile;
            // With nothing selected, the value stays as it was.
            if (profile != null)
                this.Value = profile.ProfileId;
        }

        protected override void OnValueChanged(Obnevio.ComponentModel.PropertyValueChangedEventArgs e)
        {
            base.OnValueChanged(e);
            // Any value change, including one made by SaveInternal, reloads so the list shows the
            // stored profile.
            this.Load();
        }

        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();
            this.profiles.Enabled = !this.ReadOnly;
        }
    }
}
