namespace WinForms.Util
{
    /// <summary>Justifications of code-analysis suppressions.</summary>
    public static class SuppressReasons
    {
        public const string DesignerGeneratedCode = "Designer generated code";
    }
}

namespace Obnevio.Workflow.Activities.BaseActivities
{
    /// <summary>Message ids of code-analysis suppressions.</summary>
    public static class CommonSuppressMessages
    {
        public const string LiteralStrParam = "Literal string parameter";
    }
}
