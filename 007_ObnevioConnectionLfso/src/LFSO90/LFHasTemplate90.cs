/*
 * Wraps an LFSO90Lib object that has a template and hands out new field-data and template wrappers
 * on each read.
 */
using LFSO90Lib;
namespace Obnevio.Connection.Lfso.LFSO90
{
    internal sealed class LFHasTemplate90 : LFObject, ILFHasTemplate
    {
        public LFHasTemplate90(LFSO90Lib.ILFHasTemplate hasTemplate, LFConnection conn) :
            base(hasTemplate, conn)
        {
        }

        private LFSO90Lib.ILFHasTemplate LFSO
        {
            get { return (LFSO90Lib.ILFHasTemplate)BackingObject; }
        }

        public LFFieldData FieldData
        {
            get
            {
                return new LFFieldData90(LFSO.FieldData, this.Connection);
            }
        }

        public LFTemplate Template
        {
            get
            {
                // A null backing template gives null.
                return LFSO.Template != null ? new LFTemplate90(LFSO.Template, this.Connection) : null;
            }
        }

        public LFFieldData PreloadFields()
        {
           // Unlike FieldData, this gets its field data from the backing object through
           // get_FieldDataEx with true as the argument.
           return new LFFieldData90(LFSO.get_FieldDataEx(true), this.Connection);
        }
    }
}
