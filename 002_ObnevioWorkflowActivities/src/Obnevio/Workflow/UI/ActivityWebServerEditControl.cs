/*
 * Puts one drop-down list in the edit panel and keeps the value as a web service's internal id.
 * The list fills lazily through DelayLoadData with the workflow's web services that pass the
 * subclass's options, plus a last manager entry. OnLoadValue turns the stored id into a selection
 * and OnSaveValue turns the selection back into an id. Choosing the manager entry opens the
 * manager, then stores the chosen service's id or reloads the old value.
 */
using System;
using System.Windows.Forms;
using Obnevio.Collections;
using Obnevio.UI;
using Obnevio.Workflow.ComponentModel.AttachedProperties;

namespace Obnevio.Workflow.UI
{
    /// <summary>
    /// Edits a step's web service: the internal id of one of the workflow's web services of the kind that
    /// GetWebServiceOptions gives, chosen from a list whose last entry opens the manager instead.
    /// </summary>
    public abstract class ActivityWebServerEditControl : ActivityEditPanelControl
    {
        private readonly ComboBoxEx uxServers = new ComboBoxEx { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };

        protected ActivityWebServerEditControl()
        {
            this.Controls.Add(this.uxServers);
            // The list is the only child, so the panel is exactly as tall as the list.
            this.Height = this.uxServers.Height;
            this.uxServers.DelayLoadData += this.HandleDelayLoadData;
            this.uxServers.ValueChanged += this.HandleValueChanged;
        }

        public override Type ExpectedValueType
        {
            get { return typeof(string); }
        }

        protected abstract WorkflowWebServiceOptions GetWebServiceOptions();

        protected override void OnLoadValue()
        {
            // With no container, or when GetProperty gives null for the id, the list is left with
            // no selection.
            WorkflowWebService service = this.PropertyContainer == null ? null : this.PropertyContainer.GetWebServices(true).GetProperty(this.Value as string);
            this.uxServers.SelectItem(service == null ? null : new Display<WorkflowWebService>(service));
        }

        protected override void OnSaveValue()
        {
            Display<WorkflowWebService> item = this.uxServers.SelectedItem as Display<WorkflowWebService>;
            // Only a real service changes Value; no selection or the manager entry (null Value)
            // leaves the stored id alone.
            if (item != null && item.Value != null)
                this.Value = item.Value.InternalId;
        }

        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();
            this.uxServers.Enabled = !this.ReadOnly;
        }

        private void HandleDelayLoadData(object sender, ComboBoxEx.DelayLoadEventArgs e)
        {
            WorkflowWebServiceOptions options = this.GetWebServiceOptions();
            // When synchronizing gives null, an empty collection is used, so the list holds only
            // the manager entry.
            foreach (WorkflowWebService service in AttachedPropertyUtils.SynchronizeWebServices(this.PropertyContainer, new PropertyDesignerOptions(this), true) ?? new WorkflowWebServiceCollection())
            {
                if (options.CheckServiceType(service.Type))
                    e.Add(new Display<WorkflowWebService>(service));
            }
            // The manager entry is always last and carries null as its value, which is how
            // HandleValueChanged tells it from a service.
            e.Add(new Display<WorkflowWebService>(null, Obnevio.Workflow.Resources.ManageServers));
        }

        private void HandleValueChanged(object sender, EventArgs e)
        {
            Display<WorkflowWebService> item = this.uxServers.SelectedItem as Display<WorkflowWebService>;
            // A real service, no selection or no container just saves; only the manager entry with
            // a container goes on to the manager.
            if (item == null || item.Value != null || this.PropertyContainer == null)
            {
                this.Save();
                return;
            }
            PropertyDesignerOptions options = new PropertyDesignerOptions(this) { ContextActivity = this.ContextActivity, ReadOnly = this.ReadOnly, DesignerOptions = this.GetWebServiceOptions() };
            WorkflowWebService chosen = AttachedPropertyUtils.ShowManager(this.PropertyContainer, this.ContextActivity, options, new GenericManagerOptions(false), this.PropertyContainer.GetWebServices(true)) as WorkflowWebService;
            // Marks the list unloaded so the next drop-down refills it with any services the
            // manager added or changed.
            this.uxServers.IsDataLoaded = false;
            if (chosen != null)
                this.Value = chosen.InternalId;
            else
                this.Load();
        }
    }
}
