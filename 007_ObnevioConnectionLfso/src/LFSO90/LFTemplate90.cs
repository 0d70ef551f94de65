/*
 * Presents a 90-library template as an LFTemplate: a list of template fields plus a name,
 * description and ID that read and write the backing object. Fields come out as new
 * LFTemplateField90 wrappers, both by index and by enumeration, so the template keeps no field
 * cache of its own.
 */
using System.Collections.Generic;
using Obnevio.Connection.Properties;
using Obnevio.Connection.Lfso;


namespace Obnevio.Connection.Lfso.LFSO90
{
    sealed class LFTemplate90 : LFTemplate
    {
        public LFTemplate90(LFSO90Lib.ILFTemplate template, LFConnection conn)
            : base(template, conn)
        {
        }

        LFSO90Lib.ILFTemplate LFSO
        {
            get { return (LFSO90Lib.ILFTemplate)this.BackingObject; }
        }

        public override int Count
        {
            get
            {
                return this.LFSO.Count;
            }
        }

        public override string Description
        {
            get
            {
                return this.LFSO.Description;
            }
            set
            {
                this.LFSO.Description = value;
            }
        }

        public override int ID
        {
            get { return this.LFSO.ID; }
        }

        public override string Name
        {
            get
            {
                return this.LFSO.Name;
            }
            set
            {
                this.LFSO.Name = value;
            }
        }

        public override LFTemplateField this[int index]
        {
            get
            {
                // The library element is cast to ILFTemplateField before wrapping. An index
                // outside the range is left to the library object to deal with.
                return new LFTemplateField90((LFSO90Lib.ILFTemplateField)this.LFSO[index], this.Connection);
            }
        }

        public override IEnumerator<LFTemplateField> GetEnumerator()
        {
            // Enumeration is deferred: each field is wrapped only when the caller asks for the
            // next one.
            foreach(LFSO90Lib.ILFTemplateField templateField in (LFSO90Lib.ILFTemplate)LFSO)
            {
                yield return new LFTemplateField90(templateField, this.Connection);
            }
            yield break;
        }
    }
}
