/*
 * Internal interface with a single read-only boolean property.
 */
namespace Obnevio.Workflow.ComponentModel
{
    interface IProxyEntryIterator
    {
        bool IncludeStandardEntryTokens { get; }
    }
}
