namespace Obnevio.Workflow
{
    /// <summary>The file activities' error codes as they name them: each is the <see cref="WFErr"/> code of the same error.</summary>
    public static class ExceptionCode
    {
        public const int FileDoesNotExist = WFErr.FileNotFound;
        public const int DirDoesNotExist = WFErr.DirectoryNotFound;
        public const int DirectoryProcessingIsDisabled = WFErr.FileAccessNotAllowed;
    }
}
