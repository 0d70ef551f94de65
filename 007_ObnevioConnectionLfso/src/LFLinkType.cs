using System.Linq;

namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// An entry link type definition that is used to classify entry links between
    /// entries in a Obnevio repository.
    /// </summary>
    public abstract class LFLinkType : LFObject
    {
        /// <summary>
        /// Id is read-only and names the type that Update and Delete act on. Update is the member
        /// that writes this link type to the repository.
        /// </summary>
        protected LFLinkType(object backingObject, LFConnection connection)
            : base(backingObject, connection) { }

        /// <summary>
        /// Gets/sets the name of an entry linked to the source value of this link type.
        /// </summary>
        public abstract string SourceName { get; set; }

        /// <summary>
        /// Gets/sets the name of an entry linked to the target value of this link type.
        /// </summary>
        public abstract string TargetName { get; set; }

        /// <summary>
        /// Gets the ID of this link type.
        /// </summary>
        public abstract int Id { get; }

        /// <summary>
        /// Gets/sets the description of this link type.
        /// </summary>
        public abstract string Description { get; set; }

        /// <summary>
        /// Deletes this link type from the repository.
        /// </summary>
        public abstract void Delete();

        /// <summary>
        /// Updates this link type on the repository.
        /// </summary>
        public abstract void Update();
    }
}
