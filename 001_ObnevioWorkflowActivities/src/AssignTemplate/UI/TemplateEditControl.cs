/*
 * Edits a TemplateProxyOptions value with three radio buttons (no change, assign by name, remove),
 * a template drop-down, a refresh link and a remove-fields check box. Load copies the options into
 * the controls. Control events call Save, which builds new options and writes them back only when
 * something differs. Writing Value triggers OnValueChanged, which calls Load again, and the
 * isLoading flag stops the resulting CheckedChanged events from saving a half-loaded state.
 * Context changes are pushed to the drop-down so that it can reach the repository and reload
 * lazily.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Obnevio.UI.EditPanel;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Activities.AssignTemplate.UI
{
    public partial class TemplateEditControl : EditPanelControlBase
    {

        #region Constructor

        public TemplateEditControl()
        {
            InitializeComponent();
            this.uxTemplateContainer.ValueChanged += new EventHandler(uxTemplateContainer_ValueChanged);
        }

        #endregion Constructor

        #region Member variables

        /// <summary>
        /// Set for the duration of Load. Save returns immediately while it is true.
        /// </summary>
        private bool isLoading;

        private TemplateInformation tokenItem = new TemplateInformation();

        #endregion Member variables

        #region Properties

        public override Type ExpectedValueType
        {
            get { return typeof(TemplateProxyOptions); }
        }

        private ConnectionProfile Profile
        {
            get
            {
                IConnectionProfile contextInstance = this.Context != null ? this.Context.Instance as IConnectionProfile : null;

                return contextInstance != null ? contextInstance.ConnectionProfile : null;
            }
        }

        private Obnevio.Workflow.ComponentModel.IActivityProxyEx ContextActivity
        {
            get
            {
                return (this.Context != null) ? this.Context.Instance as Obnevio.Workflow.ComponentModel.IActivityProxyEx : null;
            }
        }

        #endregion Properties


        #region Public methods

        public override void Load()
        {
            // Without this flag, checking uxAssign below would fire Assign_CheckedChanged, and
            // Save would read a template name that has not been loaded yet and write it back.
            this.isLoading = true;

            // Value must be a TemplateProxyOptions here, and the cast fails for any other type.
            TemplateProxyOptions options = (TemplateProxyOptions)this.Value;

            if (options.Action == AssignTemplateAction.AssignByName)
            {
                this.uxAssign.Checked = true;
            }
            else if (options.Action == AssignTemplateAction.Remove)
            {
                this.uxRemove.Checked = true;
            }
            else
            {
                // Any action other than AssignByName or Remove, None included, shows as "no
                // change".
                this.uxNoChange.Checked = true;
            }

            this.uxTemplateContainer.Template = options.TemplateName;

            this.uxRemoveFields.Checked = options.RemoveTemplateFields;
            // The remove-fields option applies only to Assign or Remove, and only when the control
            // is editable.
            this.uxRemoveFields.Enabled = !this.uxNoChange.Checked && !this.ReadOnly;
            this.isLoading = false;
        }

        public override void Save()
        {
            if (this.isLoading)
            {
                return;
            }

            // Get the options
            TemplateProxyOptions options = new TemplateProxyOptions();
            // The template name is saved whatever action is chosen, so it is kept while the user
            // switches actions.
            options.TemplateName = this.uxTemplateContainer.Template;
            options.RemoveTemplateFields = this.uxRemoveFields.Checked;
            if (this.uxAssign.Checked)
            {
                options.Action = AssignTemplateAction.AssignByName;
            }
            else if (this.uxRemove.Checked)
            {
                options.Action = AssignTemplateAction.Remove;
            }
            else
            {
                options.Action = AssignTemplateAction.None;
            }

            // Only a missing value, or a change in action, name or remove flag, triggers a write.
            // This avoids a needless Value change, and with it the Load round trip.
            TemplateProxyOptions existingOptions = this.Value as TemplateProxyOptions;  
            if (existingOptions == null || existingOptions.Action != options.Action || 
                existingOptions.TemplateName != options.TemplateName ||
                existingOptions.RemoveTemplateFields != options.RemoveTemplateFields)
            {
                this.Value = options;
            }
        }

        public override void EditProperty()
        {
            if (uxNoChange.Checked)
            {
                uxNoChange.Focus();
            }
            else if (uxRemove.Checked)
            {
                uxRemove.Focus();
            }
            else
            {
                uxAssign.Focus();
            }
        }

        public override void EditValue()
        {
            // Advances focus step by step: from the assign radio to the drop-down, from the
            // drop-down to the refresh link, and from any other radio or the link to the next
            // property.
            if (uxNoChange.Focused || uxRemove.Focused || uxRefresh.Focused)
            {
                SelectNextProperty();
            }
            else if (uxAssign.Focused)
            {
                uxTemplateContainer.Focus();
            }
            else if (uxTemplateContainer.ContainsFocus)
            {
                uxRefresh.Focus();
            }
        }

        public override void RefreshContext()
        {
            base.RefreshContext();
            this.uxTemplateContainer.SetProxyTokens(this.ContextActivity);

            // Marking the list unloaded makes the drop-down fetch templates again for the new
            // context when it is next opened.
            this.uxTemplateContainer.IsDataLoaded = false;
        }

        protected override void OnContextChanged()
        {
            base.OnContextChanged();

            this.RefreshContext();
            // The drop-down needs Context to find the connection profile it loads templates from.
            this.uxTemplateContainer.Context = this.Context;
        }

        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();
            this.uxNoChange.Enabled = !this.ReadOnly;
            this.uxRemove.Enabled = !this.ReadOnly;
            this.uxAssign.Enabled = !this.ReadOnly;

            this.uxTemplateContainer.ReadOnly = this.ReadOnly;
            // Refresh is usable only while Assign is chosen and the control is editable.
            this.uxRefresh.Enabled = (this.uxAssign.Checked) && (!this.ReadOnly);
            this.uxRemoveFields.Enabled = !this.uxNoChange.Checked && !this.ReadOnly;
        }

        protected override void OnValueChanged(Obnevio.ComponentModel.PropertyValueChangedEventArgs e)
        {
            base.OnValueChanged(e);
            // Every external value change reloads the controls. The isLoading guard keeps this
            // from feeding back into Save.
            this.Load();
        }

        #endregion Public methods

        #region Private methods

        private void HandleDelayLoadData(object sender, Obnevio.UI.ComboBoxEx.DelayLoadEventArgs e)
        {
            // Load Templates
            ConnectionProfile profile = this.Profile;
            if (profile != null)
            {
                try
                {
                    Cursor.Current = Cursors.WaitCursor;
                    object value = this.Value is TemplateInformation ? ((TemplateInformation)this.Value).Name : string.Empty;
                    ConnectionInfo ci = profile.ToConnectionInfo();
                    using (LFConnection connection = LFConnection.OpenConnection(ci))
                    {
                        foreach (LFTemplate item in connection.Repository.GetAllTemplates())
                        {
                            TemplateInformation ti = new TemplateInformation(item.Name, -1);
                            e.Add(ti);
                        }
                    }
                }
                finally
                {
                    Cursor.Current = Cursors.Default;
                }
            }
            else
            {
                e.Cancel = true;
            }
        }

        #endregion Private methods

        #region Events

        private void Refresh_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Clears the loaded flag before UpdateList, so the template names are fetched again
            // rather than reused.
            this.uxTemplateContainer.IsDataLoaded = false;
            this.uxTemplateContainer.UpdateList();
            this.Save();
        }

        private void Assign_CheckedChanged(object sender, EventArgs e)
        {
            // The template picker is enabled only while Assign is chosen.
            this.uxTemplateContainer.Enabled = this.uxAssign.Checked;
            this.uxRefresh.Enabled = (this.uxAssign.Checked) && (!this.ReadOnly);
            this.uxRemoveFields.Enabled = !this.uxNoChange.Checked && !this.ReadOnly;
            // Each of the three radio handlers saves only for the button that became checked, so
            // switching actions saves once instead of once per affected button.
            if (this.uxAssign.Checked)
            {
                this.Save();
            }
        }

        private void NoChange_CheckedChanged(object sender, EventArgs e)
        {
            this.uxRemoveFields.Enabled = !this.uxNoChange.Checked && !this.ReadOnly;
            if (this.uxNoChange.Checked)
            {
                this.Save();
            }
        }

        private void Remove_CheckedChanged(object sender, EventArgs e)
        {
            this.uxRemoveFields.Enabled = !this.uxNoChange.Checked && !this.ReadOnly;
            if (this.uxRemove.Checked)
            {
                this.Save();
            }
        }

        private void uxTemplateContainer_ValueChanged(object sender, EventArgs e)
        {
            // Picking a template saves at once only under Assign. The name is still included in
            // the next save triggered by another control.
            if (this.uxAssign.Checked)
            {
                this.Save();
            }
        }

        private void uxRemoveFields_CheckedChanged(object sender, EventArgs e)
        {
            // Saves on every toggle, except during Load, when Save itself returns early.
            this.Save();
        }

        #endregion Events
    }
}
