namespace Obnevio.Workflow.ComponentModel.AttachedProperties
{
    /// <summary>How a workflow's attached properties are brought up to date with the workflow server (AttachedPropertyUtils.Synchronize*).</summary>
    public class PropertyDesignerOptions
    {
        public PropertyDesignerOptions()
        {
        }

        /// <summary>Options whose dialogs open over the owner.</summary>
        public PropertyDesignerOptions(System.Windows.Forms.IWin32Window owner)
        {
            this.Owner = owner;
        }

        public System.Windows.Forms.IWin32Window Owner { get; private set; }
    }
}
