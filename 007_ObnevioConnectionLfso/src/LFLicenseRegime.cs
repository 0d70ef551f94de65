namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// Specifies the regime the licenses are based on.
    /// </summary>
    public enum LFLicenseRegime
    {
        /// <summary>
        /// License is classic.
        /// </summary>
        Classic,
        /// <summary>
        /// License is avante.
        /// </summary>
        Avante,
        /// <summary>
        /// License is Rio.
        /// </summary>
        Rio,
        /// <summary>
        /// License is unkown.
        /// </summary>
        Unknown,
        /// <summary>
        /// The names that the repository access wrappers (008) give.
        /// </summary>
        Commercial = 4,
        Evaluation = 5,
        Trial = 6
    }
}
