/*
 * Supplies a print manager with a canvas' workflow name, owner form, text direction and a print
 * document, and prints that workflow over as many pages as it needs. The document is stateful
 * across one print job. OnBeginPrint resets the printed offset to zero. The first PrintContent
 * call builds and lays out a printable copy of the workflow at the printer's resolution. Each
 * later call draws the next horizontal slice of that copy and moves the offset down. OnEndPrint
 * disposes the copy, so the next job builds a fresh one.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Windows.Forms;
using Obnevio.ComponentModel;
using Obnevio.UI.Printing;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.UI
{
    /// <summary>Prints a canvas: its workflow's name and description, then the workflow drawn by the canvas' printable UI.</summary>
    public class CanvasPrintManager : LfPrintManager
    {
        public static readonly CanvasPrintManager Instance = new CanvasPrintManager();

        protected override string GetDisplayName(ISupportPrinting objectToPrint)
        {
            return ((CanvasUIBase)objectToPrint).Workflow.WorkflowName;
        }

        protected override IWin32Window GetOwnerWindow(ISupportPrinting objectToPrint)
        {
            // The owner is the form holding the canvas' container; when the container is not a
            // Control, no owner window is returned.
            Control container = ((CanvasUIBase)objectToPrint).Container as Control;
            return container == null ? null : container.FindForm();
        }

        protected override bool IsRightToLeft(ISupportPrinting objectToPrint)
        {
            return ((CanvasUIBase)objectToPrint).RightToLeft;
        }

        protected override LfPrintDocument CreatePrintDocument(ISupportPrinting objectToPrint, int currentPage, bool rightToLeft)
        {
            CanvasUIBase canvas = (CanvasUIBase)objectToPrint;
            // The header text comes from the workflow: its name becomes the title, and the root
            // activity's description becomes the description.
            return new CanvasPrintDocument(canvas, rightToLeft) { Title = canvas.Workflow.WorkflowName, Description = canvas.Workflow.RootActivity.Description.Description };
        }
    }

    /// <summary>
    /// The workflow of a canvas on paper: the printable UI its class names (PrintableActivityUI; else a
    /// plain canvas) laid out at the printer's resolution, shrunk to the page width and cut into pages
    /// from top to bottom.
    /// </summary>
    public class CanvasPrintDocument : LfPrintDocument
    {
        private readonly CanvasUIBase canvas;
        private ActivityUI printable;
        /// <summary>
        /// How far down the printable copy, in its own units, the pages so far have reached; the
        /// next page starts drawing from here.
        /// </summary>
        private int printedHeight;

        public CanvasPrintDocument(CanvasUIBase canvas, bool rightToLeft)
            : base(canvas, rightToLeft)
        {
            this.canvas = canvas;
        }

        protected override void OnBeginPrint(PrintEventArgs e)
        {
            base.OnBeginPrint(e);
            this.printedHeight = 0;
        }

        protected override void OnEndPrint(PrintEventArgs e)
        {
            base.OnEndPrint(e);
            if (this.printable != null)
                this.printable.Dispose();
            this.printable = null;
        }

        protected override bool PrintContent(Graphics graphics, Rectangle bounds)
        {
            if (this.printable == null)
            {
                // The attribute is read from the canvas' own runtime type only, because inherit is
                // false.
                PrintableActivityUIAttribute attribute = (PrintableActivityUIAttribute)Attribute.GetCustomAttribute(this.canvas.GetType(), typeof(PrintableActivityUIAttribute), false);
                // The printer's DPI goes to the attribute's type so its layout is measured at
                // print resolution; without the attribute a plain canvas over the same workflow is
                // used.
                this.printable = attribute == null ? new CanvasUIBase(this.canvas.Workflow)
                    : (ActivityUI)Activator.CreateInstance(attribute.Type, this.canvas.Workflow, graphics.DpiX, graphics.DpiY);
                this.printable.UpdateLayout();
            }
            // The scale only ever shrinks the drawing to fit the page width. For example, a page
            // 800 wide and a copy 1600 wide give 0.5, while a narrower copy keeps 1. Max(1, …)
            // keeps a zero width from dividing by zero.
            float scale = Math.Min(1f, bounds.Width / (float)Math.Max(1, this.printable.Width));
            GraphicsState state = graphics.Save();
            graphics.SetClip(bounds);
            graphics.TranslateTransform(bounds.Left, bounds.Top);
            graphics.ScaleTransform(scale, scale);
            // This shift puts the copy's point at (Left, Top + printedHeight) at the page's top
            // left, so the clip shows just this page's slice.
            graphics.TranslateTransform(-this.printable.Left, -(this.printable.Top + this.printedHeight));
            this.printable.Draw(graphics);
            graphics.Restore(state);
            // The page height is converted back to the copy's units. For example, a page 1000 high
            // at scale 0.5 covers 2000 units of the copy.
            this.printedHeight += (int)(bounds.Height / scale);
            // Returning true asks for another page; once the offset passes the copy's height,
            // printing stops.
            return this.printedHeight < this.printable.Height;
        }
    }
}
