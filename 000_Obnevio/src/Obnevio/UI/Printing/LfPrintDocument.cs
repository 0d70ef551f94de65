using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Obnevio.ComponentModel;

namespace Obnevio.UI.Printing
{
    /// <summary>
    /// A printed document of a view: the title and the description stand at the top of the first
    /// page, the content (which the subclass draws page by page) under them.
    /// </summary>
    public abstract class LfPrintDocument : PrintDocument
    {
        private int page;

        protected LfPrintDocument(ISupportPrinting subject, bool rightToLeft)
        {
            this.Subject = subject;
            this.RightToLeft = rightToLeft;
            this.TitleFont = new Font(SystemFonts.CaptionFont.FontFamily, 14, FontStyle.Bold);
            this.Font = new Font(SystemFonts.DefaultFont.FontFamily, 9);
        }

        public ISupportPrinting Subject { get; private set; }

        public bool RightToLeft { get; private set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public Font TitleFont { get; set; }

        public Font Font { get; set; }

        /// <summary>How text is laid out on the page (right to left where the document is).</summary>
        protected StringFormat CreateStringFormat(bool wrap)
        {
            StringFormat format = new StringFormat { Trimming = StringTrimming.EllipsisCharacter };
            if (!wrap)
                format.FormatFlags |= StringFormatFlags.NoWrap;
            if (this.RightToLeft)
                format.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
            return format;
        }

        protected override void OnBeginPrint(PrintEventArgs e)
        {
            base.OnBeginPrint(e);
            this.page = 0;
        }

        protected override void OnPrintPage(PrintPageEventArgs e)
        {
            base.OnPrintPage(e);
            Rectangle bounds = e.MarginBounds;
            if (++this.page == 1)
            {
                using (StringFormat format = this.CreateStringFormat(true))
                {
                    foreach (var text in new[] { Tuple.Create(this.Title, this.TitleFont), Tuple.Create(this.Description, this.Font) }.Where(t => !string.IsNullOrEmpty(t.Item1)))
                    {
                        SizeF size = e.Graphics.MeasureString(text.Item1, text.Item2, bounds.Width, format);
                        e.Graphics.DrawString(text.Item1, text.Item2, Brushes.Black, new RectangleF(bounds.Left, bounds.Top, bounds.Width, size.Height), format);
                        bounds = Rectangle.FromLTRB(bounds.Left, bounds.Top + (int)Math.Ceiling(size.Height) + 8, bounds.Right, bounds.Bottom);
                    }
                }
            }
            e.HasMorePages = this.PrintContent(e.Graphics, bounds);
        }

        /// <summary>Draws the next part of the content within the bounds; whether more is left for the next page.</summary>
        protected abstract bool PrintContent(Graphics graphics, Rectangle bounds);
    }

    /// <summary>
    /// Prints a grid as a table: the visible columns in their display order (mirrored right to left),
    /// narrowed to the page width where they are wider, the header row on every page and as many
    /// visible rows under it as fit, their texts as the grid formats them.
    /// </summary>
    public class DataGridViewPrintDocument : LfPrintDocument
    {
        private readonly DataGridView dataGridView;
        private int nextRow;

        public DataGridViewPrintDocument(ISupportPrinting subject, DataGridView dataGridView, int printRangeCurrentPage, bool rightToLeft)
            : base(subject, rightToLeft)
        {
            this.dataGridView = dataGridView;
        }

        protected override void OnBeginPrint(PrintEventArgs e)
        {
            base.OnBeginPrint(e);
            this.nextRow = 0;
        }

        protected override bool PrintContent(Graphics graphics, Rectangle bounds)
        {
            List<DataGridViewColumn> columns = this.dataGridView.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).OrderBy(c => c.DisplayIndex).ToList();
            List<DataGridViewRow> rows = this.dataGridView.Rows.Cast<DataGridViewRow>().Where(r => r.Visible && !r.IsNewRow).ToList();
            if (columns.Count == 0)
                return false;
            float scale = Math.Min(1f, bounds.Width / (float)columns.Sum(c => c.Width));
            int rowHeight = (int)Math.Ceiling(this.Font.GetHeight(graphics)) + 4, y = bounds.Top, first = this.nextRow;
            using (Font header = new Font(this.Font, FontStyle.Bold))
                this.PrintRow(graphics, bounds, y, rowHeight, scale, columns.Select(c => Tuple.Create(c, c.HeaderText)), header);
            y += rowHeight;
            graphics.DrawLine(Pens.Black, bounds.Left, y - 2, bounds.Right, y - 2);
            for (; this.nextRow < rows.Count && y + rowHeight <= bounds.Bottom; this.nextRow++, y += rowHeight)
            {
                DataGridViewRow row = rows[this.nextRow];
                this.PrintRow(graphics, bounds, y, rowHeight, scale, columns.Select(c => Tuple.Create(c, Convert.ToString(row.Cells[c.Index].FormattedValue))), this.Font);
            }
            // A page too short for a single row ends the printing instead of adding pages for ever.
            return this.nextRow < rows.Count && this.nextRow > first;
        }

        private void PrintRow(Graphics graphics, Rectangle bounds, int y, int height, float scale, IEnumerable<Tuple<DataGridViewColumn, string>> cells, Font font)
        {
            float x = 0;
            using (StringFormat format = this.CreateStringFormat(false))
            {
                foreach (Tuple<DataGridViewColumn, string> cell in cells)
                {
                    float width = cell.Item1.Width * scale;
                    RectangleF area = new RectangleF(this.RightToLeft ? bounds.Right - x - width : bounds.Left + x, y, width, height);
                    graphics.DrawString(cell.Item2, font, Brushes.Black, area, format);
                    x += width;
                }
            }
        }
    }

    /// <summary>
    /// The page settings of a view as its layout keeps them (orientation and margins); until they
    /// are set or read, RequestDefaultPageSettings is asked for them.
    /// </summary>
    public class LfPageSettings
    {
        private const string ElementName = "PageSettings";
        private PageSettings pageSettings;

        public event EventHandler<RequestEventArgs<PageSettings>> RequestDefaultPageSettings;

        public PageSettings PageSettings
        {
            get
            {
                if (this.pageSettings == null)
                {
                    RequestEventArgs<PageSettings> e = new RequestEventArgs<PageSettings>();
                    this.RequestDefaultPageSettings?.Invoke(this, e);
                    this.pageSettings = e.Value ?? new PageSettings();
                }
                return this.pageSettings;
            }
            set { this.pageSettings = value; }
        }

        public void WriteXml(XmlWriter writer)
        {
            PageSettings settings = this.PageSettings;
            writer.WriteStartElement(ElementName);
            writer.WriteAttributeString("Landscape", XmlConvert.ToString(settings.Landscape));
            writer.WriteAttributeString("Margins", string.Join(",", settings.Margins.Left, settings.Margins.Right, settings.Margins.Top, settings.Margins.Bottom));
            writer.WriteEndElement();
        }

        /// <summary>Reads the element WriteXml wrote, when the reader stands on it.</summary>
        public void ReadXml(XmlReader reader)
        {
            if (!reader.IsStartElement(ElementName))
                return;
            PageSettings settings = this.PageSettings;
            settings.Landscape = XmlConvert.ToBoolean(reader.GetAttribute("Landscape") ?? "false");
            int[] margins = (reader.GetAttribute("Margins") ?? string.Empty).Split(',').Select(m => int.TryParse(m, out int value) ? value : -1).ToArray();
            if (margins.Length == 4 && margins.All(m => m >= 0))
                settings.Margins = new Margins(margins[0], margins[1], margins[2], margins[3]);
            reader.Skip();
        }
    }
}
