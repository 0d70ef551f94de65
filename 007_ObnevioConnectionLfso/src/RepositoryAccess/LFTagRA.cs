using Obnevio.RepositoryAccess;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
    /// <summary>represents Tag which is part of TagData.</summary>
    internal class LFTagRA : LFTag
    {
        internal LFTagRA(TagInfo tagInfo, LFConnection connection)
            : base(tagInfo, connection)
        {
        }

        /// <summary>Gets or sets the tag description associated with the tag.</summary>
        /// <value>The description associated with the tag.</value>
        public override string Description
        {
            get
            {
                return Info.Description;
            }
            set
            {
                // Setting a value changes only the in-memory tag info; nothing here saves it.
                Info.Description = value;
            }
        }

        /// <summary>Gets the ID for the tag.</summary>
        /// <value>The ID of the tag.</value>
        public override int ID
        {
            get
            {
                return Info.Id;
            }
        }

        /// <summary>Gets or sets a value indicating if the tag is secure.</summary>
        /// <value>This value is <code>true</code> if the tag is secure, <code>false</code> if not.</value>
        public override bool IsSecure
        {
            get
            {
                return Info.IsSecure;
            }
            set
            {
                Info.IsSecure = value;
            }
        }

        /// <summary>Gets or sets the tag's name.</summary>
        /// <value>The tag's name.</value>
        public override string Name
        {
            get
            {
                return Info.Name;
            }
            set
            {
                Info.Name = value;
            }
        }

        /// <summary>
        /// All accessors cast this backing object, so it must stay a TagInfo.
        /// </summary>
        private TagInfo Info
        {
            get
            {
                return (TagInfo)this.BackingObject;
            }
        }
    }
}
