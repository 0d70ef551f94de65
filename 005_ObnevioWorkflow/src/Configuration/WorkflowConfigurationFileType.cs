/*
 * Kinds of workflow configuration files; ActivityAssembly is 0, the default.
 */
namespace Obnevio.Workflow.Configuration
{
    public enum WorkflowConfigurationFileType
    {
        ActivityAssembly,
        DataSource,
        Custom
    }
}
