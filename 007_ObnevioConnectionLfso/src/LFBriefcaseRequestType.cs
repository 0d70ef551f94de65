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
        SetPassword
    }
}
