/*
 * Numbering follows declaration order, not the suffixes: RepositoryAccess90 is 1 while
 * RepositoryAccess91 is 4.
 */
namespace WorkflowActivity.Scripting
{
    public enum ConnectionMethodRA
    {
        RepositoryAccess,
        RepositoryAccess90,
        RepositoryAccess83,
        RepositoryAccess82,
        RepositoryAccess91,
        RepositoryAccess92,
        RepositoryAccess100,
        RepositoryAccess102,
        RepositoryAccess104,
    }
}
