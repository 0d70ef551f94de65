using System.Linq;
using System.Windows.Forms;
using Obnevio.Connection.Lfso;
using Obnevio.UI;
using Obnevio.Workflow.BusinessProcess.Security;

namespace Obnevio.Workflow.UI.Lfso
{
    /// <summary>
    /// The security policy of a business process: the trustees it names (listed with their kind), any of which can be
    /// removed. A policy that names none is the default (the repository's own rights decide).
    /// </summary>
    public class BusinessProcessSecurity : RtlUserControl
    {
        private readonly ListView uxItems = new ListView { View = View.Details, FullRowSelect = true, Dock = DockStyle.Fill };
        private readonly Button uxRemove = new Button { Text = "Remove", Dock = DockStyle.Bottom };
        private SecurityPolicyDocument policyDocument = new SecurityPolicyDocument();

        public BusinessProcessSecurity()
        {
            this.uxItems.Columns.Add("Trustee", 240);
            this.uxItems.Columns.Add("Type", 100);
            this.uxRemove.Click += (sender, e) =>
            {
                foreach (ListViewItem item in this.uxItems.SelectedItems)
                    this.policyDocument.RemoveItem((SecurityPolicyItem)item.Tag);
                this.ShowItems();
            };
            this.Controls.Add(this.uxItems);
            this.Controls.Add(this.uxRemove);
        }

        public SecurityPolicyDocument PolicyDocument
        {
            get { return this.policyDocument; }
            set
            {
                this.policyDocument = value ?? new SecurityPolicyDocument();
                this.ShowItems();
            }
        }

        /// <summary>The repository of the process, whose trustees the policy names.</summary>
        public LFConnection Connection { get; set; }

        public bool SecurityIsDefault
        {
            get { return !this.policyDocument.Items.Any(); }
        }

        private void ShowItems()
        {
            this.uxItems.Items.Clear();
            foreach (SecurityPolicyItem item in this.policyDocument.Items)
                this.uxItems.Items.Add(new ListViewItem(new[] { item.DisplayValue ?? item.Identifier, item.ItemType.ToString() }) { Tag = item });
        }
    }
}
