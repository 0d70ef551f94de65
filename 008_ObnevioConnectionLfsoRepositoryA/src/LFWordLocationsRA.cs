/*
 * Turns the word location records of a WordLocationsReader into System.Drawing rectangles.
 * Locations reads the whole reader on first access, keeps the resulting list and hands out
 * read-only views of it. Count uses the reader's reported count until that load has happened, and
 * the list's count afterwards.
 */
using System.Collections.Generic;
using Obnevio.RepositoryAccess;
using Obnevio.RepositoryAccess.Common;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
    internal class LFWordLocationsRA : LFWordLocations
    {
        #region Fields

        #region Properties

        private WordLocationsReader Reader
        {
            get { return (WordLocationsReader)this.BackingObject; }
        }

        internal LFWordLocationsRA(WordLocationsReader reader, LFConnection connection)
            : base(reader, connection)
        {
        }

        #endregion Properties

        /// <summary>
        /// Null until Locations first loads it.
        /// </summary>
        private List<System.Drawing.Rectangle> myRectangles;

        #endregion Fields

        #region LFTrusteeInfoWordLocations
        //Note: This object is not thread safe.

        public override IEnumerable<System.Drawing.Rectangle> Locations
        {
            get
            {
                //Make sure the Rectangles are loaded
                if (this.myRectangles == null)
                {
                    this.myRectangles = this.LoadRectangles();
                }
                // AsReadOnly lets callers enumerate the cached list but not change it.
                return this.myRectangles.AsReadOnly();
            }
        }
        
        public override int Count
        {
            get
            {
                // Before loading, the reader's count is used, so reading Count does not consume
                // the stream.
                return this.myRectangles != null ? this.myRectangles.Count : this.Reader.WordLocationCount; 
            }
        }

        private List<System.Drawing.Rectangle> LoadRectangles()
        {
            lock (this)
            {
                WordLocationsReader reader = this.Reader;

                // The list's capacity is preset from the reader's reported count.
                List<System.Drawing.Rectangle> rectangles = new List<System.Drawing.Rectangle>(reader.WordLocationCount);

                // Reads until the end of the stream, so the result holds every remaining record
                // regardless of the count the reader reported.
                while (!reader.EndOfStream)
                {
                    LfRectangle location = reader.Read();
                    // Left, Top, Width and Height map to x, y, width and height; for example, left
                    // 10, top 20, width 30 and height 5 give a rectangle spanning (10,20) to
                    // (40,25).
                    rectangles.Add(new System.Drawing.Rectangle(location.Left, location.Top, location.Width, location.Height));
                }

                return rectangles;
            }
        }

        #endregion LFTrusteeInfoWordLocations
    }
}
