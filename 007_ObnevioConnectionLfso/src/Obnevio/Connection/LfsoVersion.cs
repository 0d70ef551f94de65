using System;

namespace Obnevio.Connection
{
    /// <summary>
    /// Enum for representing LFSO versions.
    /// </summary>
    public enum LfsoVersion
    {
        /// <summary>
        /// Lfso80
        /// </summary>
        Lfso80 = 800,
        /// <summary>
        /// Lfso81
        /// </summary>
        Lfso81 = 810,
        /// <summary>
        /// Lfso82
        /// </summary>
        Lfso82 = 820,
        /// <summary>
        /// Lfso83
        /// </summary>
        Lfso83 = 830,
        /// <summary>
        /// Lfso90
        /// </summary>
        Lfso90 = 900,
        /// <summary>
        /// RepositoryAccess82x
        /// </summary>
        RepositoryAccess = 821,

        /// <summary>
        /// RepositoryAccess 8.3x version
        /// </summary>
        RepositoryAccess83 = 831,

        /// <summary>
        /// RepositoryAccess 9
        /// </summary>
        RepositoryAccess90 = 901,
        /// <summary>
        /// RepositoryAccess91
        /// </summary>
        RepositoryAccess91 = 910,
        /// <summary>
        /// RepositoryAccess92
        /// </summary>
        RepositoryAccess92 = 920,
        /// <summary>
        /// RepositoryAccess100
        /// </summary>
        RepositoryAccess100 = 1000,
        /// <summary>
        /// RepositoryAccess102
        /// </summary>
        RepositoryAccess102 = 1020,

        /// <summary>
        /// RepositoryAccess104
        /// </summary>
        RepositoryAccess104 = 1040,

        /// <summary>
        /// SDK version that the app was compiled against. This is the latest RA version in Obnevio 10.2
        /// </summary>
        LatestSDK = 1020,

        /// <summary>
        /// The most modern version of the Obnevio (Repository Access) SDK available.
        /// </summary>
        ModernRASDK = 1020,
    }
}
