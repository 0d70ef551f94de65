using System;

namespace Obnevio.HttpClient
{
    /// <summary>
    /// An HTTP call of the repository client that failed; LFSOException reads it as a repository
    /// transport error.
    /// </summary>
    public class HttpException : Exception
    {
    }
}
