/*
 * Exposes the field data and template of an 8.2 object that carries a template. Each member builds
 * a new wrapper over the backing object's current value on every call, so nothing is kept between
 * calls.
 */
using Obnevio.Connection.Lfso;

using L_COR = Obnevio.Connection.Lfso.LFSO82;

namespace Obnevio.Connection.Lfso.LFSO82
{
    internal sealed class LFHasTemplate82 : LFObject, ILFHasTemplate
    {
        public LFHasTemplate82(LFSO82Lib.ILFHasTemplate hasTemplate, LFConnection conn) : base(hasTemplate, conn)
        {
        }

        private LFSO82Lib.ILFHasTemplate LFSO
        {
            get
            {
                return (LFSO82Lib.ILFHasTemplate)this.BackingObject;
            }
        }
        
        public Obnevio.Connection.Lfso.LFFieldData FieldData
        {
            get
            {
                return new LFFieldData82(this.LFSO.FieldData, this.Connection);
            }
        }

        public Obnevio.Connection.Lfso.LFTemplate Template
        {
            get
            {
                return this.LFSO.Template == null ? null : new LFTemplate82(this.LFSO.Template, this.Connection);
            }
        }

        /// <summary>
        /// Passes true to get_FieldDataEx, which the plain FieldData getter does not do; the result
        /// is wrapped in the same way as FieldData.
        /// </summary>
        public LFFieldData PreloadFields()
        {
            return new LFFieldData82(this.LFSO.get_FieldDataEx(true), this.Connection);
        }
    }
}
