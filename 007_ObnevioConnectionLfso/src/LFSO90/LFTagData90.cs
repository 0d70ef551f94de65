/*
 * Wraps the tag assignments of a 90-library object as LFTagData. Library tags are turned into
 * LFTag90 wrappers on the way out, and LFTag arguments are unwrapped on the way in. Each read
 * builds a new wrapper, so two reads of the same tag give distinct LFTag objects.
 */
using System.Collections.Generic;
using Obnevio.Connection.Properties;

using Obnevio.Connection.Lfso;

namespace Obnevio.Connection.Lfso.LFSO90
{
    sealed class LFTagData90 : LFTagData
    {
        public LFTagData90(LFSO90Lib.ILFTagData tagData, LFConnection conn)
            : base(tagData, conn)
        {
        }

        LFSO90Lib.ILFTagData LFSO
        {
            get { return (LFSO90Lib.ILFTagData)this.BackingObject; }
        }

        public override int Count
        {
            get
            {
                return this.LFSO.Count;
            }
        }

        public override void AddTag(LFTag tag, string notes)
        {
            // The tag's backing object must be an LFSO90Lib tag: a tag wrapped for another library
            // version fails this cast, and a null tag throws before the call.
            this.LFSO.AddTag((LFSO90Lib.LFTag)tag.BackingObject, notes);
        }

        public override LFTag GetTag(int index)
        {
            return new LFTag90(this.LFSO[index], this.Connection);
        }

        public override string GetNotes(LFTag tag)
        {
            return this.LFSO.get_Notes((LFSO90Lib.LFTag)tag.BackingObject);
        }

        /// <summary>
        /// Wraps lazily as the caller iterates; nothing is cached between enumerations.
        /// </summary>
        public override IEnumerator<LFTag> GetEnumerator()
        {
            foreach (LFSO90Lib.ILFTag tag in this.LFSO)
            {
                yield return new LFTag90(tag, this.Connection);
            }
            yield break;
        }

        public override void RemoveTag(LFTag tag)
        {
            this.LFSO.RemoveTag((LFSO90Lib.LFTag)tag.BackingObject);
        }

        public override void SetNotes(LFTag tag, string pVal)
        {
            this.LFSO.set_Notes((LFSO90Lib.LFTag)tag.BackingObject, pVal);
        }

        public override void Update()
        {
            this.LFSO.Update();
        }
    }
}
