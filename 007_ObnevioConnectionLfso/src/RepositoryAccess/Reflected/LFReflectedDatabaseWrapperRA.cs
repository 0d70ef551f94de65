using System.Windows.Forms.Design;

namespace Obnevio.Connection.Lfso.Reflected
{
    /// <summary>Represents a repository database object that uses reflection.</summary>
    internal class LFReflectedDatabaseWrapperRA : ReflectedClass
    {
        /// <summary>
        /// Private and given no instance, so this wrapper cannot be created from outside the class.
        /// </summary>
        private LFReflectedDatabaseWrapperRA(LFReflectedSessionWrapperRA wrapper)
        {
        }
    }
}
