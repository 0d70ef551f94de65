namespace Obnevio.Workflow.Designer
{
    /// <summary>
    /// The designer's error ids, under the names its callers give them: the WFErr code of the same
    /// meaning, whose text WER gives.
    /// </summary>
    public static class WID
    {
        public const int CannotLoadToolBoxLayout = WFErr.ToolboxLayoutFailedToLoad;
        public const int ThemesCouldNotBeLoaded = WFErr.ThemesFailedToLoad;
        public const int LayoutFileCanNotBeLoaded = WFErr.LayoutManagerFailedToLoad;
        public const int SomethingWentWrongWhileReadingOptionsFile = WFErr.OptionsFailedToLoad;
        public const int DesignerSettingsFileIsNotValid = WFErr.DesignerSettingsFileIsNotValid;
        public const int TheFileCouldNotBeRecovered = WFErr.TheFileCouldNotBeRecovered;
        public const int FileFromOriginalLocationCouldNotBeOpened = WFErr.FileFromOriginalLocationCouldNotBeOpened;
    }
}
