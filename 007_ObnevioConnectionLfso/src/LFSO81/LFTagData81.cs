using System.Collections.Generic;
using System.Collections;
using LFSO81Lib;

namespace Obnevio.Connection.Lfso.LFSO81
{
    /// <summary>
    /// Tag collection of one entry. Tags passed in must be backed by 8.1 tags, or the casts throw.
    /// </summary>
    internal sealed class LFTagData81 : LFTagData
    {
        public LFTagData81(LFSO81Lib.ILFTagData tagData, LFConnection conn)
            : base(tagData, conn)
        { }

        private LFSO81Lib.ILFTagData LFSO
        {
            get { return (LFSO81Lib.ILFTagData)BackingObject; }
        }
        /// <summary>
        /// Represents the number of tags in the collection.
        /// </summary>
        public override int Count
        {
            get { return LFSO.Count; }
        }
        /// <summary>
        /// Adds a new tag to the collection.
        /// </summary>
        public override void AddTag(LFTag tag, string notes)
        {
            // The notes are attached together with the tag.
            LFSO.AddTag((LFSO81Lib.LFTag)tag.BackingObject,notes);
        }
        /// <summary>
        /// Return the tag at index.
        /// </summary>
        public override LFTag GetTag(int index)
        {
            return new LFTag81(LFSO.get_Item(index), this.Connection);
        }
        /// <summary>
        /// Return notes for a tag.
        /// </summary>
        public override string GetNotes(LFTag tag)
        {
            return LFSO.get_Notes((LFSO81Lib.LFTag)tag.BackingObject);
        }
        /// <summary>
        /// Returns an enumerator that iterates through the tag collection.
        /// </summary>
        public override System.Collections.Generic.IEnumerator<LFTag> GetEnumerator()
        {
            // Each native tag is wrapped lazily while the caller enumerates.
            foreach (LFSO81Lib.ILFTag tag in LFSO)
            {
                yield return new LFTag81(tag, Connection);
            }
        }
        /// <summary>
        /// Removes the specified tag from the collection.
        /// </summary>
        public override void RemoveTag(LFTag tag)
        {
            LFSO.RemoveTag((LFSO81Lib.LFTag)tag.BackingObject);
        }
        /// <summary>
        /// Set notes for a tag.
        /// </summary>
        public override void SetNotes(LFTag tag, string pVal)
        {
            LFSO.set_Notes((LFSO81Lib.LFTag)tag.BackingObject,pVal);
        }
        /// <summary>
        /// Saves changes to the tag data in the repository.
        /// </summary>
        public override void Update()
        {
            // Writes the tag and note changes to the repository.
            LFSO.Update();
        }
    }
}
