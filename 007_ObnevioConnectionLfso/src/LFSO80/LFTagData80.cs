/*
 * Wraps an LFSO80Lib tag-data collection: tags are added, removed and given notes by passing each
 * LFTag's BackingObject to the COM object, and reads wrap COM tags in new LFTag80 objects.
 */
using System.Collections;
using System.Collections.Generic;
using LFSO80Lib;
namespace Obnevio.Connection.Lfso.LFSO80
{
    internal sealed class LFTagData80 : LFTagData
    {
        public LFTagData80(ILFTagData tagData, LFConnection conn)
            :base(tagData, conn)
        {
        }

        private ILFTagData LFSO
        {
            get { return (ILFTagData)BackingObject; }
        }
        public override int Count
        {
            get { return LFSO.Count; }
        }
        public override void AddTag(LFTag tag, string notes)
        {
            // Passes the tag's BackingObject, not the wrapper, to the COM call.
            LFSO.AddTag(tag.BackingObject, notes);
        }
        public override LFTag GetTag(int index)
        {
            return new LFTag80((ILFTag)LFSO[index], Connection);
        }
        public override string GetNotes(LFTag tag)
        {
            // Notes are looked up by the tag's COM object through the get_Notes accessor.
            return LFSO.get_Notes(tag.BackingObject);
        }
        public override IEnumerator<LFTag> GetEnumerator()
        {
            // Enumeration is lazy: each COM item is wrapped only when the caller advances, and a
            // new LFTag80 is made each time.
            foreach (ILFTag tag in LFSO)
            {
                yield return new LFTag80(tag, this.Connection);
            }
        }
        public override void RemoveTag(LFTag tag)
        {
            LFSO.RemoveTag(tag.BackingObject);
        }
        public override void SetNotes(LFTag tag, string pVal)
        {
            LFSO.set_Notes(tag.BackingObject, pVal);
        }
        public override void Update()
        {
            LFSO.Update();
        }
    }
}
