/*
 * Adapts an LFSO81 image to the LFImage base, exposing its height and width read-only from the
 * backing object on each access, without caching.
 */
namespace Obnevio.Connection.Lfso.LFSO81
{
    #region Using Statements


    #endregion Using Statements

    internal sealed class LFImage81 : LFImage
    {
        #region Constructors

        public LFImage81(LFSO81Lib.ILFImage backingObject, LFConnection conn)
            : base(backingObject, conn)
        {
        }

        #endregion Constructors

        #region Properties

        private LFSO81Lib.ILFImage LFSO
        {
            get { return (LFSO81Lib.ILFImage)this.BackingObject; }
        }

        /// <summary>
        /// Both dimensions are passed through as the backing object's int values with no
        /// conversion.
        /// </summary>
        public override int Height
        {
            get { return this.LFSO.Height; }
        }

        public override int Width
        {
            get { return this.LFSO.Width; }
        }

        #endregion Properties
    }
}
