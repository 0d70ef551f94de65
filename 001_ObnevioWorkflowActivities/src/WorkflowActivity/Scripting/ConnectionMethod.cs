/*
 * Connection choices numbered 0 to 5; the zero default, RepositoryAccess, is marked Obsolete.
 */
using System;

namespace WorkflowActivity.Scripting
{
    public enum ConnectionMethod
    {
        [Obsolete("Use ConnectToRA or ConnectDotNet to connect to Obnevio using Repository Access.")]
        RepositoryAccess = 0,
        Lfso80,
        Lfso81,
        Lfso82,
        Lfso83,
        Lfso90
    }
}
