namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>Text helpers of the data designer.</summary>
    public static class DesignUtils
    {
        /// <summary>The token text of a value of the data activities' own DB context, as their runtime reads it (DB.NULL).</summary>
        public static string FormatContextActivityToken(string name)
        {
            return "DB." + name;
        }
    }
}
