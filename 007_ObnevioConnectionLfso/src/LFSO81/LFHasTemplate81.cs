/*
 * Adapts an LFSO81 object that carries a template, returning its field data and its template as
 * new 81-level wrappers.
 */
namespace Obnevio.Connection.Lfso.LFSO81
{
    #region Using Statements


    #endregion Using Statements

    internal sealed class LFHasTemplate81 : LFObject, ILFHasTemplate
    {
        #region Constructors

        public LFHasTemplate81(LFSO81Lib.ILFHasTemplate hasTemplate, LFConnection conn)
            : base(hasTemplate, conn)
        {
        }

        #endregion Constructors

        #region Properties

        private LFSO81Lib.ILFHasTemplate LFSO
        {
            get { return (LFSO81Lib.ILFHasTemplate)this.BackingObject; }
        }

        public LFFieldData FieldData
        {
            get { return new LFFieldData81(this.LFSO.FieldData, this.Connection); }
        }

        /// <summary>
        /// Returns null when the backing object has no template. The backing property is read
        /// twice, once to test it and once to wrap it.
        /// </summary>
        public LFTemplate Template
        {
            get
            {
                if (this.LFSO.Template != null)
                    return new LFTemplate81(this.LFSO.Template, this.Connection);
                else
                    return null;
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// The FieldData property reads the plain backing FieldData property, whereas this calls
        /// get_FieldDataEx with true; both results are wrapped the same way.
        /// </summary>
        public LFFieldData PreloadFields()
        {
            return new LFFieldData81(this.LFSO.get_FieldDataEx(true), this.Connection);
        }

        #endregion Methods
    }
}
