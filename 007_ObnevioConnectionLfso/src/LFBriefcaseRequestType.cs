namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// Used internally LFBriefcase to specify which action a briefcase is required to perform.
    /// </summary>
    public enum LFBriefcaseRequestType
    {
        /// <summary>
        /// Used to request a certain amount of data from the briefcase.
        /// </summary>
        Data = 1,
        /// <summary>
        /// Used to update the current seek position on the briefcase.
        /// </summary>
        Seek,
        /// <summary>
        /// Used to get the current position of the briefcase.
        /// </summary>
        TellPosition,
        /// <summary>
        /// Used to request the status of all matched web field templates.
        /// </summary>
        MatchTemplates,
        /// <summary>
        /// Used to wait until the briefcase is finished.
        /// </summary>
        Wait,
        /// <summary>
        /// Used to notify the server that no more requests are required.
        /// </summary>
        Finished,
        /// <summary>
        /// Used to supply the encryption password to the server.
        /// </summary>
        SetPassword,
        /// <summary>
        /// The names that the workflow's briefcase import gives these requests.
        /// </summary>
        LF_BRIEFCASE_REQUEST_TYPE_READ = Data,
        LF_BRIEFCASE_REQUEST_TYPE_SEEK = Seek,
        LF_BRIEFCASE_REQUEST_TYPE_TELL = TellPosition,
        LF_BRIEFCASE_REQUEST_TYPE_MATCH_TEMPLATE = MatchTemplates,
        LF_BRIEFCASE_REQUEST_TYPE_WAIT = Wait,
        LF_BRIEFCASE_REQUEST_TYPE_DONE = Finished,
        LF_BRIEFCASE_REQUEST_TYPE_SET_PASSWORD = SetPassword,
        /// <summary>
        /// The names that the repository access library gives its requests (EnumRA): its importer asks for the briefcase's
        /// data as Import.
        /// </summary>
        Unknown = 0,
        Import = Data,
        New = 20,
        Publish,
        PublishAll,
        Synchronize,
        Upload
    }
}
