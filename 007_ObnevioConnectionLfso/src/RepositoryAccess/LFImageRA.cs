using Obnevio.RepositoryAccess;
using Obnevio.Workflow;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
    /// <summary>
    /// This class wraps the PageInfo object so that it matches up with the LFImage definition.
    /// </summary>
    internal class LFImageRA : LFImage
    {
        /// <summary>
        /// This method initializes an LFImageRA.
        /// </summary>
        /// <param name="page">
        /// PageInfo object that has already been instantiated.
        /// </param>
        internal LFImageRA(PageInfo page, LFConnection connection)
            : base(page, connection) { }

        /// <summary>
        /// This property returns the height of the image page in pixels.
        /// </summary>
        public override int Height
        {
            get
            {
                // Comes straight from the page info, in pixels.
                return this.Info.ImageHeight;
            }
        }

        /// <summary>
        /// This property returns the Width of the image page in pixels.
        /// </summary>
        public override int Width
        {
            get
            {
                // Comes straight from the page info, in pixels.
                return this.Info.ImageWidth;
            }
        }

        private PageInfo Info
        {
            get { return (PageInfo)this.BackingObject; }
        }
    }
}
