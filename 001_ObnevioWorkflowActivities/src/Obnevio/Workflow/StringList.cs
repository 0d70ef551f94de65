/*
 * Resource-string names kept as constants, so attributes can name a string at compile time and
 * look its text up by that name.
 */
namespace Obnevio.Workflow
{
    /// <summary>
    /// Names of resource strings, for attributes that look their text up by name (SRDisplayName,
    /// SRDescription, SRFormatSummary...). Each constant is the name it stands for.
    /// </summary>
    internal static class StringList
    {
        /// <summary>
        /// Each value is the lookup key, so changing one without renaming its resource makes that
        /// text lookup fail.
        /// </summary>
        public const string FindEntriesActivity_OutputEntries_Name = "FindEntriesActivity_OutputEntries_Name";
        public const string RetrieveShortcutsActivity_Desc = "RetrieveShortcutsActivity_Desc";
        public const string RetrieveShortcutsActivity_EntryInformation_Name = "RetrieveShortcutsActivity_EntryInformation_Name";
        public const string RetrieveShortcutsActivity_Name = "RetrieveShortcutsActivity_Name";
        public const string RetrieveTextActivity_CreateMVTokenInst = "RetrieveTextActivity_CreateMVTokenInst";
        public const string RetrieveTextActivity_CreateMVTokenName = "RetrieveTextActivity_CreateMVTokenName";
        public const string RetrieveTextActivity_Desc = "RetrieveTextActivity_Desc";
        public const string RetrieveTextActivity_EntryInformation_Name = "RetrieveTextActivity_EntryInformation_Name";
        public const string RetrieveTextActivity_Name = "RetrieveTextActivity_Name";
        public const string RetrieveTextActivity_PageRange_Name = "RetrieveTextActivity_PageRange_Name";
        /// <summary>
        /// The value repeats the constant's name exactly as spelled, and the resource must carry
        /// that same name.
        /// </summary>
        public const string RetriveShortcutsActivity_Summary = "RetriveShortcutsActivity_Summary";
    }
}
