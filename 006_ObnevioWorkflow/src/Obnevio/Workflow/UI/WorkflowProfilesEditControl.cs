using System;
using System.Windows.Forms;
using Obnevio.Connection;
using Obnevio.UI.EditPanel;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.Connection;

namespace Obnevio.Workflow.UI
{
    /// <summary>
    /// Edits the workflow's connection profiles (the root's ProfileCollection): lists them by name; Add... takes one of
    /// the user's connection profiles (ChooseConnectionProfileDialog, the default profile chosen first), which the
    /// workflow server is given under its name for the workflow's steps; Remove takes the selected one out.
    /// </summary>
    public class WorkflowProfilesEditControl : EditPanelControlBase
    {
        private readonly ListBox profiles = new ListBox { Dock = DockStyle.Top, Height = 60 };
        private readonly Button add = new Button { Text = CommonWorkflowStrings.Add + "...", AutoSize = true };
        private readonly Button remove = new Button { Text = CommonWorkflowStrings.Remove, AutoSize = true };

        public WorkflowProfilesEditControl()
        {
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            buttons.Controls.AddRange(new Control[] { this.add, this.remove });
            this.Controls.Add(buttons);
            this.Controls.Add(this.profiles);
            this.Height = this.profiles.Height + this.add.PreferredSize.Height + 8;
            this.add.Click += (s, e) => this.Add();
            this.remove.Click += (s, e) => this.Remove(this.profiles.SelectedItem as WorkflowConnectionProfile);
        }

        protected override void LoadInternal()
        {
            this.profiles.Items.Clear();
            WorkflowConnectionProfileCollection collection = this.Value as WorkflowConnectionProfileCollection;
            if (collection != null)
                foreach (WorkflowConnectionProfile profile in collection)
                    this.profiles.Items.Add(profile);
        }

        protected override void OnValueChanged(Obnevio.ComponentModel.PropertyValueChangedEventArgs e)
        {
            base.OnValueChanged(e);
            this.Load();
        }

        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();
            this.add.Enabled = this.remove.Enabled = !this.ReadOnly;
        }

        /// <summary>The profile the user picks, given to the workflow server (as the profile of its name) and added to the workflow.</summary>
        private void Add()
        {
            ConnectionProfile chosen;
            using (ChooseConnectionProfileDialog dialog = new ChooseConnectionProfileDialog())
            {
                if (dialog.ShowDialog(this.FindForm()) != DialogResult.OK || (chosen = dialog.SelectedConnectionProfile) == null)
                    return;
            }
            WorkflowConnectionProfileCollection collection = this.Copy(null);
            WorkflowConnectionProfile profile = collection.GetPropertyByName(chosen.ProfileName);
            if (profile == null)
                collection.Add(profile = new WorkflowConnectionProfile { Name = chosen.ProfileName });
            OperationCommand register = new OperationCommand(KnownOperation.RegisterProfile);
            register.SetParameter("Server", chosen.Server);
            register.SetParameter("Repository", chosen.Repository);
            register.SetParameter("Profile", chosen.ToXML());
            using (WorkflowConnection connection = WorkflowConnection.CreateDefaultConnection())
                profile.Id = Convert.ToInt32(connection.ExecuteCommand(register).Value);
            this.Value = collection;
        }

        private void Remove(WorkflowConnectionProfile profile)
        {
            if (profile != null)
                this.Value = this.Copy(profile);
        }

        /// <summary>A new collection holding the workflow's profiles but the one left out (the pane records the change as a new value).</summary>
        private WorkflowConnectionProfileCollection Copy(WorkflowConnectionProfile leftOut)
        {
            WorkflowConnectionProfileCollection copy = new WorkflowConnectionProfileCollection();
            foreach (WorkflowConnectionProfile profile in (this.Value as WorkflowConnectionProfileCollection) ?? copy)
                if (profile != leftOut)
                    copy.Add(profile);
            return copy;
        }
    }
}
