/*
 * Exposes the tags assigned to an entry through the EntryInfo held as the backing object. Assigned
 * tags are read once into a cached EntryTagCollection. Every method that changes assignments, and
 * Update, clears that cache, so the next read fetches it again. Each tag handed out is a new
 * LFTagRA built from a session lookup of the tag ID.
 */
using System.Collections.Generic;
using Obnevio.RepositoryAccess;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
    /// <summary>Represents the tags and notes that are assigned to an entry.</summary>
    /// <seealso cref="Obnevio.Connection.Lfso.LFTagData" />
    internal class LFTagDataRA : LFTagData
    {
        /// <summary>
        /// Lazily filled cache of assigned tags; null means not yet loaded or invalidated.
        /// </summary>
        private EntryTagCollection collection;
        internal LFTagDataRA(EntryInfo entryInfo, LFConnection connection)
            : base(entryInfo, connection)
        {
        }

        public override int Count
        {
            get
            {
                return this.Collection.Count;
            }
        }

        private EntryInfo Info
        {
            get
            {
                return (EntryInfo)this.BackingObject;
            }
        }

        private EntryTagCollection Collection
        {
            get
            {
                if (this.collection == null)
                {
                    this.collection = Info.GetAssignedTags();
                }
                return collection;
            }
        }

        /// <summary>
        /// Adding a tag makes the same repository call as setting its notes: SetNotes assigns the
        /// tag with the given comment and clears the cache.
        /// </summary>
        public override void AddTag(LFTag tag, string notes)
        {
            this.collection = null;
            this.SetNotes(tag, notes);
        }

        public override LFTag GetTag(int index)
        {


            // The index is 1-based, so GetTag(1) reads Collection[0], and the tag details are
            // fetched by TagId on every call.
            return new LFTagRA(Obnevio.RepositoryAccess.Tag.GetInfo(this.Collection[index - 1].TagId, this.GetSession()), this.Connection);
        }



        public override string GetNotes(LFTag tag)
        {
            // Returns the comment of the first assignment with a matching tag ID, or an empty
            // string when the tag is not assigned to the entry.
            foreach (EntryTag item in this.Collection)
            {
                if (item.TagId == tag.ID)
                {
                    return item.Comment;
                }
            }
            return string.Empty;
        }

        public override IEnumerator<LFTag> GetEnumerator()
        {
            // The collection is read once when enumeration starts, so clearing the cache during
            // the loop does not change what the loop yields.
            foreach (var item in this.Collection)
            {
                var tag = new LFTagRA(Obnevio.RepositoryAccess.Tag.GetInfo(item.TagId, this.GetSession()), this.Connection);
                yield return tag;
            }
        }

        public override void RemoveTag(LFTag tag)
        {
            this.Info.UnassignTag(tag.ID);
            this.collection = null;
        }

        public override void SetNotes(LFTag tag, string value)
        {

            // The cast expects the tag's backing object to be a TagInfo, as it is for LFTagRA.
            this.Info.AssignTag((TagInfo)tag.BackingObject, value);
            this.collection = null;
        }

        public override void Update()
        {
            // Update writes nothing; it only drops the cache so that later reads fetch the
            // assignments again.
            this.collection = null;
        }
    }
}
