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

        /// <summary>Shows the collection's items in the manager, owned by the options' window.</summary>
        public void Manage(AttachedProperties.PropertyDesignerOptions options)
        {
            using (AttachedProperties.PropertyManagerDialog dialog = new AttachedProperties.PropertyManagerDialog(this.Collection) { ReadOnly = true, Text = this.Collection.Name })
                dialog.ShowDialog(options.Owner);
        }
    }
}
