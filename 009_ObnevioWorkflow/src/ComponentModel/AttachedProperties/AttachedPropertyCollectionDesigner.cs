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
    }
}
