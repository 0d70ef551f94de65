// Stands in for Windows Workflow Foundation 3 (System.Workflow.Activities.Rules). The parts import this
// namespace but call none of its rule types, so it holds only this marker.
namespace System.Workflow.Activities.Rules
{
    internal static class NamespaceMarker
    {
    }
}
