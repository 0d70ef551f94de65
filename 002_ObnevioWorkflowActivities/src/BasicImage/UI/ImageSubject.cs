using System;
using System.Drawing;
using System.Diagnostics.CodeAnalysis;
#if BASICIMAGEACTIVITIES
namespace Obnevio.Workflow.Activities.BasicImage.UI
#else
namespace Obnevio.Workflow.Activities.UI
#endif
{
    internal abstract class ImageSubject : IDisposable, IImageSubjectIndentifier
    {

        #region Methods

        internal abstract void UpdateBound(double zoomFactor);

        protected abstract void AdjustTopLeftLocation(int displacementX, int displacementY);

        protected abstract void DrawSubject(Graphics g, bool focused);

        protected abstract bool IsHit(int x, int y);

        protected abstract void Dispose(bool disposing);
        #endregion Methods

        #region Properties
        internal bool Selected { get; set; }
        #endregion Properties

        #region Overrides

        internal void DrawSubject(Graphics g, int displacementX, int displacementY, bool focused)
        {
            this.AdjustTopLeftLocation(displacementX, displacementY);
            DrawSubject(g, focused);
        }

        internal bool IsHit(int x, int y, int displacementX, int displacementY)
        {
            return IsHit(x + displacementX, y + displacementY);
        }
        #endregion Overrides

        #region Virtual Methods

        protected virtual string GetUniqueName()
        {
            return this.ToString();
        }
        #endregion Virtual Methods

        #region Virtual Properties
        protected internal virtual int Position
        {
            get { return -1; }
        }
        #endregion Virtual Properties

        #region IImageSubjectIndentifier
        public string GetSubjectName()
        {
            return GetUniqueName();
        }

        public void Dispose()
        {
            Dispose(true);
        }
        #endregion IImageSubjectIndentifier
    }
}
