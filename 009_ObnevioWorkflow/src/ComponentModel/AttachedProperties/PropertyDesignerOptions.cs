namespace Obnevio.Workflow.ComponentModel.AttachedProperties
{
    /// <summary>How a workflow's attached properties are brought up to date with the workflow server (AttachedPropertyUtils.Synchronize*).</summary>
    public class PropertyDesignerOptions
    {
    }
}
