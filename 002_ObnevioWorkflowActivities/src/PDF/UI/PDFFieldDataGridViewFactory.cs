/*
 * Builds the grid control for a PDF form field edit mode: adding, writer or reader, with reader
 * also the fallback for any other mode value. Each new grid is docked to fill its parent, placed
 * at the origin and given a fixed name and initial size. If construction throws, the error is
 * shown and the method returns null, so callers must check for null.
 */
using Obnevio.Workflow.ComponentModel;
using System;

namespace Obnevio.Workflow.Activities.PDF.UI
{
    public static class PDFFieldDataGridViewFactory
    {
        #region Methods
        public static PDFFieldDataGridViewBase CreateDataGridViewForFields(PDFFormFieldEditMode editMode, IActivityProxyEx proxy)
        {
            PDFFieldDataGridViewBase pdfFieldGridView = null;

            try
            {
                switch (editMode)
                {
                    case PDFFormFieldEditMode.ForFieldAdding:
                        pdfFieldGridView = new PDFAddFieldDataGridView(proxy);
                        break;
                    case PDFFormFieldEditMode.ForFieldWriter:
                        pdfFieldGridView = new PDFFieldWriterDataGridView(proxy);
                        break;
                    case PDFFormFieldEditMode.ForFieldReader:
                    default:
                        pdfFieldGridView = new PDFFieldReaderDataGridView(proxy);
                        break;
                }

                pdfFieldGridView.Dock = System.Windows.Forms.DockStyle.Fill;
                pdfFieldGridView.Location = new System.Drawing.Point(0, 0);
                pdfFieldGridView.Name = "PDFFieldDataGridView";
                // This is only a starting size; DockStyle.Fill resizes the grid once it is placed
                // in a parent.
                pdfFieldGridView.Size = new System.Drawing.Size(180, 180);
            }
            catch (Exception ex)
            {
                Obnevio.Project.BaseProject.ShowErrorMessage(ex, false);
                pdfFieldGridView = null;
            }

            return pdfFieldGridView;
        }
        #endregion Methods
    }
}
