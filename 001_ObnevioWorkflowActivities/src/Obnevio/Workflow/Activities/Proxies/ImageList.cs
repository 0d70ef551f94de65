namespace Obnevio.Workflow.Activities.Proxies
{
    /// <summary>
    /// The activity images of the workflow resources.
    /// </summary>
    public static class ImageList
    {
        /// <summary>Names of the images, as SRBitmapAttribute looks them up.</summary>
        public static class ImageValues
        {
            public const string retrieveText = "retrieveText";
            public const string RetrieveShortcutsIcon = "RetrieveShortcutsIcon";
        }
    }
}
