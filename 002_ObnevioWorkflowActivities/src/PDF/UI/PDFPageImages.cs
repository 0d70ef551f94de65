/*
 * Renders the pages of a PDF file to bitmaps on a background thread and keeps a bounded cache of
 * them, together with a collection of field image subjects for each page. Load reads the page
 * count with PDFRender4NET and each page size with iTextSharp, creates one empty slot per page,
 * and starts a worker thread that runs LoadQueuedPages. A caller asks for a page through
 * QueueLoadingPages, which replaces the queue with that page and its neighbours and wakes the
 * worker. The worker renders pages that are missing, stores them under the instance lock, releases
 * the farthest cached image once more than 50 are held, and raises ImageLoaded with the 1-based
 * page number. PDFFormImages adds locked page lookup and maps each field's PDF bounds onto image
 * pixel coordinates, and Dispose stops the worker before releasing every page's bitmap and
 * subjects.
 */
using System;
using System.Collections.Generic;
using O2S.Components.PDFRender4NET;
using Obnevio.Workflow.ComponentModel.PDF.Field;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.Drawing;
using System.Diagnostics;
using Obnevio.Workflow.Activities.UI;
using Obnevio.Workflow.ComponentModel.PDF;

using DiagnosticMethod = System.Diagnostics.ConditionalAttribute;
using System.Threading;
using System.IO;
using System.Runtime.ExceptionServices;
using O2S.Components.PDFRender4NET.Exceptions;

namespace Obnevio.Workflow.Activities.PDF.UI
{
    /// <summary>
    /// Generator and cache of PDF page images
    /// </summary>
    public abstract class PDFPageImages<T> : IDisposable where T : IEnumerable<PDFField>
    {
        /// <summary>
        /// Inner Page Image Class
        /// </summary>
        protected sealed class PDFPageImage : IDisposable
        {
            int pageIndex;
            Bitmap image;

            /// <summary>
            /// Original Image
            /// </summary>
            internal Bitmap Image
            {
                get { return image; }
                set
                {
                    image = value;
                }
            }

            /// <summary>
            /// PDF Field Image Subjects
            /// </summary>
            internal ImageSubjectCollection ImageSubjects
            {
                get { return imagesubjects; }
            }

            /// <summary>
            /// Created with the page, so ImageSubjects is never null and subjects can be added
            /// before the page's bitmap has been rendered.
            /// </summary>
            ImageSubjectCollection imagesubjects = new ImageSubjectCollection();

            /// <summary>
            /// Default Constructor
            /// </summary>
            internal PDFPageImage()
            {
            }

            /// <summary>
            /// Create Inner Page Image
            /// </summary>
            /// <param name="pageIndex">The Index at the Page</param>
            /// <param name="image">The Original Image</param>
            internal PDFPageImage(int pageIndex, Bitmap image)
            {
                this.pageIndex = pageIndex;
                this.image = image;
            }


            /// <summary>
            /// Releases the rendered bitmap, if there is one, and nulls the field; the page's
            /// subject collection is disposed as well.
            /// </summary>
            public void Dispose()
            {
                if (image != null)
                {
                    image.Dispose();
                    image = null;
                }
                imagesubjects.Dispose();
            }
        }

        /// <summary>
        /// Subscribe the event which is fired when the control page Loaded
        /// </summary>
        public event EventHandler<Obnevio.EventArgs<int>> ImageLoaded;

        /// <summary>
        /// Render resolution in dots per inch; the constructor raises it to at least 72.
        /// </summary>
        int imageDpi;

        String pdfFile = String.Empty;

        protected int ImageDpi
        {
            get
            {
                return imageDpi;
            }
        }

        /// <summary>
        /// Kept so that LoadPageImage can reopen the file for each page it renders.
        /// </summary>
        byte[] password;

        /// <summary>
        /// One slot per page, indexed from 0. It stays an empty array until Load finds the file, so
        /// Count and the loops over it see zero pages.
        /// </summary>
        PDFPageImage[] images = new PDFPageImage[0];

        protected PDFPageImage[] Images
        {
            get
            {
                return images;
            }
        }
        /// <summary>
        /// Page rectangles from iTextSharp in PDF points, indexed from 0; GeneratePDFImageSubjects
        /// uses them to flip field bounds onto the image.
        /// </summary>
        iTextSharp.text.Rectangle[] pageHeights = new iTextSharp.text.Rectangle[0];

        protected iTextSharp.text.Rectangle[] PDFPageHeights
        {
            get
            {
                return pageHeights;
            }
        }

        /// <summary>
        /// Set by Stop. The worker checks it before waiting, after waking and after each render, so
        /// it leaves its loop and stops writing into slots that are being disposed.
        /// </summary>
        bool closed;
        /// <summary>
        /// Counts every rendered page that is stored and is never decreased. Once it passes
        /// MAX_CACHED_IMAGES, each further store releases one image, so the cache stays at 50.
        /// </summary>
        int loadedCount;
        int pageCount;

        /// <summary>
        /// 1-based page numbers the worker still has to render; guarded by the lock on this.
        /// </summary>
        List<int> pageLoadQueue = new List<int>();

        internal int Count
        {
            get
            {
                return pageCount;
            }
        }

        /// <summary>
        /// Creates an empty image collection
        /// </summary>
        public PDFPageImages()
            : this(string.Empty, 96, null)
        {
        }

        /// <summary>
        /// Raises the resolution to at least 72, then loads. With an empty or missing path nothing
        /// is loaded and no worker thread starts.
        /// </summary>
        public PDFPageImages(string pdfFile, int imgDpi, byte[] password)
        {
            if (imgDpi < 72)
                imgDpi = 72;

            imageDpi = imgDpi;

            Load(pdfFile, password);
        }

        internal void Load(String pdfFile, byte[] password)
        {
            // A missing file leaves the earlier arrays and page count as they were.
            if (!String.IsNullOrEmpty(pdfFile) && File.Exists(pdfFile))
            {
                this.pdfFile = pdfFile;
                this.password = password;
                using (PDFFile pdf = PDFFile.Open(this.pdfFile, password))
                {
                    pdf.SerialNumber = "YOUR-PDFRENDER4NET-SERIAL-NUMBER";
                    pageCount = pdf.PageCount;
                }

                // iTextSharp numbers pages from 1, so slot i takes GetPageSize(i + 1).
                PdfReader reader = new PdfReader(this.pdfFile, password);
                this.images = new PDFPageImage[pageCount];
                this.pageHeights = new iTextSharp.text.Rectangle[pageCount];

                for (int i = 0; i < pageCount; i++)
                {
                    images[i] = new PDFPageImage(i, null);
                    pageHeights[i] = reader.GetPageSize(i + 1);
                }

                // The worker blocks on the monitor until QueueLoadingPages or Stop pulses it.
                Thread thread = new Thread(new ThreadStart(LoadQueuedPages));
                thread.Start();
            }
        }

        private void Stop()
        {
            // Set before the lock is taken, so a worker that is in the middle of a render also
            // sees it. The pulse wakes a waiting worker so it can leave its loop.
            closed = true;

            lock (this)
            {
                Monitor.Pulse(this);
            }
        }

        internal void QueueLoadingPages(int pageNum)
        {
            lock (this)
            {
                // Clearing first drops requests for pages viewed earlier. The order is the page,
                // then the pages after and before it, then the pages two away; for page 5 the
                // queue becomes 5, 6, 4, 7, 3.
                pageLoadQueue.Clear();
                AddPageToQueue(pageNum);
                AddPageToQueue(pageNum + 1);
                AddPageToQueue(pageNum - 1);
                AddPageToQueue(pageNum + 2);
                AddPageToQueue(pageNum - 2);
                Monitor.Pulse(this);
            }
        }

        const int MAX_CACHED_IMAGES = 50;

        /// <summary>
        /// Skips numbers outside 1..pageCount, so neighbours past either end of the document are
        /// never queued.
        /// </summary>
        private void AddPageToQueue(int pageNum)
        {
            if (pageNum > 0 && pageNum <= pageCount)
            {
                pageLoadQueue.Add(pageNum);
            }
        }

        private void LoadQueuedPages()
        {
            while (!closed)
            {
                int pageIndex = -1;

                lock (this)
                {
                    // Waits only when the queue is empty. A request queued while the worker was
                    // rendering is not lost, because the queue is checked before waiting.
                    if (pageLoadQueue.Count == 0 && !closed)
                    {
                        Monitor.Wait(this);
                    }
                    if (closed)
                    {
                        break;
                    }
                    // Takes entries off the front until it finds one whose slot has no bitmap;
                    // pages already cached are dropped without rendering. If every entry is
                    // cached, pageIndex stays -1 and the loop goes back to waiting.
                    while (pageLoadQueue.Count > 0)
                    {
                        int i = pageLoadQueue[0] - 1;
                        pageLoadQueue.RemoveAt(0);
                        if (images[i].Image == null)
                        {
                            pageIndex = i;
                            break;
                        }
                    }
                }

                if (pageIndex != -1)
                {
                    // Rendering runs outside the lock, so callers can queue pages and read cached
                    // images in the meantime.
                    var bitmap = LoadPageImage(pageIndex);
                    // After Stop, the new bitmap is neither stored nor reported.
                    if (!closed)
                    {
                        lock (this)
                        {
                            images[pageIndex].Image = bitmap;
                            loadedCount++;

                            // Releases the cached image at whichever end of the cached range is
                            // farther from the page just stored; a tie releases the high end. With
                            // cached slots 0..60, pageIndex 40 gives 40 > 20 and releases slot 0;
                            // pageIndex 30 gives 30 vs 30 and releases slot 60.
                            if (loadedCount > MAX_CACHED_IMAGES)
                            {
                                // Release Farest PDF
                                int minIndex = Array.FindIndex(images, delegate (PDFPageImage x) { return x.Image != null; });
                                int maxIndex = Array.FindLastIndex(images, delegate (PDFPageImage x) { return x.Image != null; });

                                int releaseIndex = pageIndex - minIndex > maxIndex - pageIndex ? minIndex : maxIndex;
                                var releaseImage = images[releaseIndex];
                                releaseImage.Image.Dispose();
                                releaseImage.Image = null;
                            }

                        }

                        // Raised on the worker thread, outside the lock, with the 1-based page
                        // number.
                        if (ImageLoaded != null)
                        {
                            ImageLoaded(this, new EventArgs<int>(pageIndex + 1));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Takes a 0-based page index despite the parameter name. It reopens the file for every
        /// render and returns null if the file is no longer there.
        /// </summary>
        private Bitmap LoadPageImage(int pageNum)
        {
            Bitmap bitmap;
            int dpi = ImageDpi;

            if (!String.IsNullOrEmpty(pdfFile) && File.Exists(pdfFile))
            {
                using (O2S.Components.PDFRender4NET.PDFFile pdf = O2S.Components.PDFRender4NET.PDFFile.Open(pdfFile, password))
                {
                    pdf.SerialNumber = "YOUR-PDFRENDER4NET-SERIAL-NUMBER";
                    bitmap = pdf.GetPageImage(pageNum, dpi);
                }
            }
            else
            {
                return null;
            }
            return bitmap;
        }

        /// <summary>
        /// Opens the file without needing an instance, can require full permissions, rejects XFA
        /// documents that have no AcroForm fields, and renders page index 0 at the given
        /// resolution, raised to at least 72. It returns null with pageCount left null when the
        /// path is empty or missing, and returns null with pageCount 0 when the document has no
        /// pages.
        /// </summary>
        public static Bitmap GetFirstPageImage(out int? pageCount, string pdfFile, byte[] password = null, bool checkWriteRights = false, float dpi = 96f)
        {
            pageCount = null;
            if (dpi < 72f)
                dpi = 72f;

            if (!String.IsNullOrEmpty(pdfFile) && File.Exists(pdfFile))
            {
                try
                {
                    PdfReader reader = new PdfReader(pdfFile, password);
                    if (checkWriteRights)
                    {
                        if (!reader.IsOpenedWithFullPermissions)
                        {
                            Exception ex = new InvalidPasswordException(Obnevio.Workflow.Resources.PDF_OwnerPasswordRequired);
                            // The Data flag marks this failure as one that needs the owner
                            // password.
                            ex.Data["IsOwnerPassword"] = true;
                            throw ex;
                        }
                    }

                    if (reader.AcroFields.Xfa.XfaPresent && reader.AcroFields.Fields.Count == 0)
                    {
                        throw WER.NewInvalidOperationException(WER.PdfIsStaticXfaForm_WithoutCleanError);
                    }

                    using (O2S.Components.PDFRender4NET.PDFFile pdf = O2S.Components.PDFRender4NET.PDFFile.Open(pdfFile, password))
                    {
                        pdf.SerialNumber = "YOUR-PDFRENDER4NET-SERIAL-NUMBER";
                        pageCount = pdf.PageCount;
                        if (pdf.PageCount > 0)
                        {
                            return pdf.GetPageImage(0, dpi);
                        }
                    }
                }
                catch (IOException ioException)
                {
                    // Only the header-signature message is turned into a not-recognizable-as-PDF
                    // error; other IOExceptions are rethrown with their stack intact.
                    bool isPdfHeaderSignatureNotFoundException = ioException.Message == "PDF header signature not found.";
                    if (isPdfHeaderSignatureNotFoundException)
                    {
                        throw WER.NewInvalidOperationException(WER.NotRecognizableAsPdf);
                    }
                    throw;
                }
            }
            return null;
        }

        internal void DetachImageSubjectsEvents()
        {
            for (int i = 0; i < images.Length; i++)
            {
                images[i].ImageSubjects.DetachEvents();
            }
        }

        /// <summary>
        /// Connects every page's subjects to the host's zoom changes; DetachImageSubjectsEvents
        /// undoes this.
        /// </summary>
        internal void AttachImageSubjectsZoomFactorChangedEvent(ImageControl host)
        {
            for (int i = 0; i < images.Length; i++)
            {
                images[i].ImageSubjects.AttachZoomFactorChangedEvent(host);
            }
        }

        /// <summary>
        /// Implementations file subjects into Images by page and depend on Load having filled
        /// Images and PDFPageHeights.
        /// </summary>
        internal abstract void GeneratePDFImageSubjects(T pdfSubjects);

        /// <summary>
        /// Stops the worker before releasing the bitmaps. A render already under way finishes, but
        /// its result is not stored.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            Stop();

            for (int i = 0; i < images.Length; i++)
            {
                this.images[i].Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
    }

    /// <summary>
    /// Form Image collection
    /// </summary>
    public sealed class PDFFormImages : PDFPageImages<PDFFieldCollection>
    {
        double zoomFactor;

        /// <summary>
        /// Image collection for PDF file
        /// </summary>
        public PDFFormImages()
            : this(string.Empty, null)
        {
        }
        /// <summary>
        /// Image collection for PDF file
        /// </summary>
        /// <param name="pdfFile"></param>
        /// <param name="password"></param>
        public PDFFormImages(string pdfFile, byte[] password)
            : this(pdfFile, 96, password)
        {

        }


        private PDFFormImages(string pdfFile, int imgDpi, byte[] password)
            : base(pdfFile, imgDpi, password)
        {
            // Pixels per PDF point; at the default 96 dpi this is 96 / 72 ≈ 1.333.
            zoomFactor = (double)ImageDpi / 72;
        }

        /// <summary>
        /// Returns null for pages out of range and for pages not yet rendered or already released.
        /// The lock pairs with the worker's writes to the slot.
        /// </summary>
        internal Bitmap TryGetPageImage(int pageNum)
        {
            Bitmap bitmap;
            if (pageNum >= 1 && pageNum <= Count)
            {
                lock (this)
                {
                    bitmap = Images[pageNum - 1].Image;
                }
            }
            else
                return null;
            return bitmap;
        }

        /// <summary>
        /// Returns true for any page in 1..Count, because every slot's subject collection exists.
        /// </summary>
        internal bool TryGetPageImageSubjects(int page, out ImageSubjectCollection imageSubjects)
        {
            imageSubjects = null;
            if (page > 0 && page <= Count)
            {
                imageSubjects = Images[page - 1].ImageSubjects;
            }
            return imageSubjects != null;
        }

        internal override void GeneratePDFImageSubjects(PDFFieldCollection pdfSubjects)
        {
            if (pdfSubjects != null)
            {
                foreach (PDFField pdfSubject in pdfSubjects)
                {
                    // Field page numbers are 1-based.
                    int pageIndex = pdfSubject.Page- 1;
                    iTextSharp.text.Rectangle pdfHeight = PDFPageHeights[pageIndex];
                    List<RectangleF> imageTextBounds = new List<RectangleF>(); 
                    foreach(RectangleF bound in pdfSubject.Bound)
                    {
                        // PDF y grows upward from the page bottom while image y grows downward, so
                        // the distance below the page's top edge (Bottom + Height) is what gets
                        // scaled. At 96 dpi, on a page from 0 to 792 with a bound of Top 700 and
                        // Left 100, top = 92 × 1.333 ≈ 122.7 px and left ≈ 133.3 px.
                        float top = (float) ((pdfHeight.Height + pdfHeight.Bottom - bound.Top) * zoomFactor);
                        float left = (float) ((bound.Left - pdfHeight.Left) * zoomFactor);
                        float width = (float) (bound.Width * zoomFactor);
                        float height = (float) (bound.Height * zoomFactor);
                        
                        imageTextBounds.Add(new RectangleF(left, top, width, height));
                    }

                    // Every subject starts with status Disable, and each field becomes one subject
                    // that carries all of its bounds.
                    PDFFieldImageSubject imageSubject = new PDFFieldImageSubject(pdfSubject.Name, imageTextBounds, PDFFieldStatus.Disable, pdfSubject.TabOrder);
                    Images[pageIndex].ImageSubjects.Add(imageSubject);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }

}
