/*
 * Wraps an LFSO80Lib version-data object so callers using the base LFVersionData can read the
 * version number and whether it is the latest version. Either a new LFVersionDataClass is created
 * or a given object is wrapped, and both getters read through the library's ILFVersionData
 * interface.
 */
using System;

namespace Obnevio.Connection.Lfso.LFSO80
{
    using Lso = global::LFSO80Lib;

    internal sealed class LFVersionData80:LFVersionData
    {
        public LFVersionData80(LFConnection connection)
            : base(new Lso.LFVersionDataClass(), connection)
        {
        }
        public LFVersionData80(object versionData, LFConnection connection)
            : base(versionData, connection)
        {
        }

        Lso.LFVersionData LFSO
        {
            get
            {
                // The cast throws InvalidCastException if the wrapped object passed to the second
                // constructor is not an Lso.LFVersionData.
                return (Lso.LFVersionData)BackingObject;
            }
        }
        public override bool IsLatestVersion
        {
            get
            {
                return ((Lso.ILFVersionData)LFSO).IsLatestVersion;
            }
        }

        public override int Version
        {
            get
            {
                return ((Lso.ILFVersionData)LFSO).Version;
            }
        }
    }
}
