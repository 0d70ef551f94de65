using System;
using Obnevio.DocumentServices;

namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// An interface representing the properties and behaviors of an annotation.
    /// </summary>
    public interface ILFAnnotation
    {
        /// <summary>
        /// Gets or sets the annotation's comment.
        /// </summary>
        string Comment { get; set; }

        /// <summary>
        /// Gets the date and time that this annotation was created.
        /// </summary>
        DateTime Created { get; }

        /// <summary>
        /// Gets the user's name who created this annotation.
        /// </summary>
        string CreatorName { get; }

        /// <summary>
        /// Gets the user's SID who created this annotation.
        /// </summary>
        string CreatorSID { get; }

        /// <summary>
        /// Gets the 32-bit identifier for this annotation.
        /// </summary>
        int ID { get; }

        /// <summary>
        /// Gets or sets a value indicating whether or not this annotation is private.
        /// </summary>
        bool IsPrivate { get; set; }

        /// <summary>
        /// Saves changes to this annotation.
        /// </summary>
        void Save();

        /// <summary>
        /// Gets the last date and time this annotation was modified.
        /// </summary>
        DateTime LastModified { get; }

        /// <summary>
        /// Gets the page number that this annotation is on.
        /// </summary>
        int PageNum { get; }

        /// <summary>
        /// Gets or sets a value indicating whether or not this annotation can be modified.
        /// </summary>
        bool Protected { get; set; }

        /// <summary>
        /// Gets the type of this annotation.
        /// </summary>
        LFAnnotationType Type { get; }
    }
}
