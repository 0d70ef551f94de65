namespace Obnevio.Workflow.ComponentModel
{
    using Obnevio.Workflow.ComponentModel.AttachedProperties;

    /// <summary>One attached property collection of a workflow's root as the designer works on it.</summary>
    public class AttachedPropertyCollectionDesigner
    {
        public AttachedPropertyCollectionDesigner(IAttachedPropertyCollection collection)
        {
            this.Collection = collection;
        }

        public IAttachedPropertyCollection Collection { get; private set; }

        /// <summary>Shows the item's settings in a property grid (read-only as the options say), owned by the options' window.</summary>
        public void EditItem(IAttachedProperty item, AttachedProperties.PropertyDesignerOptions options)
        {
            using (System.Windows.Forms.Form dialog = new System.Windows.Forms.Form { Text = item.ToString(), StartPosition = System.Windows.Forms.FormStartPosition.CenterParent })
            {
                dialog.Controls.Add(new System.Windows.Forms.PropertyGrid { Dock = System.Windows.Forms.DockStyle.Fill, SelectedObject = item, Enabled = !options.ReadOnly });
                dialog.ShowDialog(options.Owner);
            }
        }

        /// <summary>Shows the collection's items in the manager, owned by the options' window.</summary>
        public void Manage(AttachedProperties.PropertyDesignerOptions options)
        {
            using (AttachedProperties.PropertyManagerDialog dialog = new AttachedProperties.PropertyManagerDialog(this.Collection) { ReadOnly = true, Text = this.Collection.Name })
                dialog.ShowDialog(options.Owner);
        }
    }
}
