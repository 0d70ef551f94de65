// Stands in for Windows Workflow Foundation 3 (System.Workflow.ComponentModel.Design). The parts import
// this namespace but call none of its designer types, so it holds only this marker.
namespace System.Workflow.ComponentModel.Design
{
    internal static class NamespaceMarker
    {
    }
}
