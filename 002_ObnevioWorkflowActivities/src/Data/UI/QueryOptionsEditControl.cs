/*
 * Edits a QueryOptionsData that holds a query timeout. A check box chooses between the database's
 * default timeout and one specified by the activity, and a token spin control holds the seconds.
 * Loading maps TimeoutOption onto the check box and enables the seconds panel only when it is
 * checked. Every change of the box or the spin value calls Save, whose OnSaveValue builds a new
 * QueryOptionsData and assigns Value only when it differs. Context changes re-bind the spin
 * control's tokens to the activity proxy.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Activities.Data.UI
{
    public partial class QueryOptionsEditControl : ActivityEditPanelControl
    {
        public QueryOptionsEditControl()
        {
            InitializeComponent();

            this.uxTimeout.ValueChanged+=new EventHandler<Obnevio.ChangedEventArgs<string>>(HandleTimeoutValueChanged);

            uxSecondsFlow.ResumeLayout(true);
            Refresh();
        }

        protected QueryOptionsData Data
        {
            get
            {
                // The cast throws if Value is not a QueryOptionsData.
                return (QueryOptionsData)Value;
            }
        }

        protected override void OnContextChanged()
        {
            base.OnContextChanged();
            RefreshContext();
        }

        public override void RefreshValue()
        {
            base.RefreshValue();
            Load();
        }

        public override void RefreshContext()
        {
            base.RefreshContext();
            // Tokens are bound only when the context instance is an IActivityProxyEx.
            if (Context != null && Context.Instance is Workflow.ComponentModel.IActivityProxyEx)
            {
                uxTimeout.SetProxyTokens((Workflow.ComponentModel.IActivityProxyEx)Context.Instance, AllowedTokenTypeFullFilterFlags);
            }
        }

        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();
            uxTimeout.ReadOnly = ReadOnly;
            uxCustomTimeout.Enabled = !ReadOnly;
        }

        protected override void OnLoadValue()
        {
            // Any option other than the two handled here leaves the check box as it was.
            switch (Data.TimeoutOption)
            {
                case QueryTimeoutOption.DBMSDefault:
                    uxCustomTimeout.Checked = false;
                    break;
                case QueryTimeoutOption.ActivitySpecified:
                    uxCustomTimeout.Checked = true;
                    break;
            }
            uxTimeout.Value = Data.ActivityTimeoutInSeconds;
            uxSecondsFlow.Enabled = uxCustomTimeout.Checked;
        }

        protected override void OnSaveValue()
        {
            base.OnSaveValue();
            // An unchecked box maps to DBMSDefault, but the seconds are kept either way.
            var data = new QueryOptionsData()
            {
                ActivityTimeoutInSeconds = uxTimeout.Value,
                TimeoutOption = uxCustomTimeout.Checked ? QueryTimeoutOption.ActivitySpecified : QueryTimeoutOption.DBMSDefault
            };
            // Skips the assignment when nothing changed, so no value-changed cycle starts.
            if (!data.Equals(Data))
            {
                Value = data;
            }
        }

        private void HandleTimeoutValueChanged(object sender, ChangedEventArgs<string> e)
        {
            Save();
        }

        private void uxCustomTimeout_CheckedChanged(object sender, EventArgs e)
        {
            Save();
        }
    }
}
