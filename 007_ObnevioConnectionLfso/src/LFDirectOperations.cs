using System.Diagnostics.CodeAnalysis;

namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// This represents a direct connection to a repository. This is the base class 
    /// from which the implementations for the different LFSO versions are derived.
    /// </summary>
    [SuppressMessage("Microsoft.Interoperability", "CA1405:ComVisibleTypeBaseTypesShouldBeComVisible")]
    public abstract class LFDirectOperations : LFObject
    {
        #region Constructors
        /// <summary>
        /// Constructor.
        /// </summary>
        protected LFDirectOperations(LFConnection connection)
            : base(connection.BackingObject, connection)
        { }
        #endregion

        #region Public Methods
        /// <summary>
        /// Deletes the indicated annotation.
        /// </summary>
        /// <param name="entryId">The ID of the document.</param>
        /// <param name="pageNumber">The page number of the annotation to remove.</param>
        /// <param name="annotationId">The ID of the annotation on the page to remove.</param>
        [SuppressMessage("Microsoft.Interoperability", "CA1405:ComVisibleTypeBaseTypesShouldBeComVisible")]
        public abstract void DeleteAnnotation(int entryId, int pageNumber, int annotationId);
        #endregion
    }
}
