using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Obnevio.UI;
using Obnevio.Workflow.Objects;

namespace Obnevio.Workflow.Designer.UI
{
    /// <summary>
    /// A chart of the workflows chosen in a running activities report (<see cref="DUIRunningActivitiesResults"/>),
    /// shown in a tool window of its own: one bar per line the chart makes of the results, its values
    /// stacked or side by side, with the value scale at the side and a legend of the series.
    /// </summary>
    public abstract class BaseChartControl : BackendUserControl
    {
        private static readonly Color[] SeriesColors = { Color.SteelBlue, Color.SeaGreen, Color.IndianRed, Color.Goldenrod, Color.MediumPurple };
        private List<ChartBar> bars = new List<ChartBar>();

        protected BaseChartControl(string title)
        {
            this.Title = title;
            this.Key = "Chart " + title;
            this.Results = new List<WorkflowReportCollection>();
            this.BackColor = Color.White;
            this.DoubleBuffered = true;
            this.ResizeRedraw = true;
        }

        /// <summary>The workflows (each with its versions' lines) the chart shows.</summary>
        public List<WorkflowReportCollection> Results { get; private set; }

        /// <summary>Whether the bars run from right to left (and the scale and legend change sides).</summary>
        public bool IsGraphMirrored { get; set; }

        /// <summary>The names of the values of each bar, in order.</summary>
        protected abstract string[] SeriesNames { get; }

        /// <summary>Whether a bar's values are stacked (else drawn side by side).</summary>
        protected virtual bool Stacked
        {
            get { return true; }
        }

        /// <summary>The bars the chart makes of <see cref="Results"/>.</summary>
        protected abstract IEnumerable<ChartBar> CreateBars();

        /// <summary>A value as the scale shows it.</summary>
        protected virtual string FormatValue(double value)
        {
            return value.ToString("0.##");
        }

        /// <summary>Makes the bars of the current results and draws them.</summary>
        public void ShowChart()
        {
            this.bars = this.CreateBars().ToList();
            this.Invalidate();
        }

        /// <summary>A bar's caption under the bar: the workflow's name, or its name and version.</summary>
        protected static string GetLabel(IWorkflowReportResult result)
        {
            return result.Version == -1 ? result.Name : result.Name + " " + string.Format(Resources.Workflow_Version, result.Version);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            Rectangle client = this.ClientRectangle;
            string[] series = this.SeriesNames;
            const int scaleWidth = 70, legendWidth = 130, captionHeight = 40, titleHeight = 24;
            using (StringFormat centered = new StringFormat { Alignment = StringAlignment.Center, Trimming = StringTrimming.EllipsisCharacter })
            {
                g.DrawString(this.Title ?? string.Empty, this.Font, Brushes.Black, new RectangleF(client.Left, client.Top + 4, client.Width, titleHeight), centered);
                Rectangle plot = Rectangle.FromLTRB(client.Left + (this.IsGraphMirrored ? legendWidth : scaleWidth), client.Top + titleHeight + 8,
                    client.Right - (this.IsGraphMirrored ? scaleWidth : legendWidth), client.Bottom - captionHeight);
                if (plot.Width <= 0 || plot.Height <= 0)
                {
                    return;
                }

                // Legend: one swatch and name per series.
                int legendLeft = this.IsGraphMirrored ? client.Left + 8 : plot.Right + 8;
                for (int i = 0; i < series.Length; i++)
                {
                    int top = plot.Top + i * 18;
                    using (Brush brush = new SolidBrush(SeriesColors[i % SeriesColors.Length]))
                    {
                        g.FillRectangle(brush, legendLeft, top + 2, 12, 12);
                    }
                    g.DrawString(series[i], this.Font, Brushes.Black, legendLeft + 16, top);
                }

                // Scale: the axis with its top value and zero.
                double max = this.bars.Count == 0 ? 0 : this.bars.Max(bar => this.Stacked ? bar.Values.Sum() : bar.Values.DefaultIfEmpty(0).Max());
                if (max <= 0)
                {
                    max = 1;
                }
                int axisX = this.IsGraphMirrored ? plot.Right : plot.Left;
                g.DrawLine(Pens.Gray, axisX, plot.Top, axisX, plot.Bottom);
                g.DrawLine(Pens.Gray, plot.Left, plot.Bottom, plot.Right, plot.Bottom);
                using (StringFormat scale = new StringFormat { Alignment = this.IsGraphMirrored ? StringAlignment.Near : StringAlignment.Far, LineAlignment = StringAlignment.Center })
                {
                    RectangleF scaleArea = this.IsGraphMirrored ? new RectangleF(plot.Right + 4, 0, scaleWidth - 8, 0) : new RectangleF(client.Left, 0, scaleWidth - 4, 0);
                    g.DrawString(this.FormatValue(max), this.Font, Brushes.Black, new RectangleF(scaleArea.X, plot.Top - 8, scaleArea.Width, 16), scale);
                    g.DrawString(this.FormatValue(0), this.Font, Brushes.Black, new RectangleF(scaleArea.X, plot.Bottom - 8, scaleArea.Width, 16), scale);
                }

                // Bars: each in a slot of its own, first at the axis.
                if (this.bars.Count == 0)
                {
                    return;
                }
                float slot = (float)plot.Width / this.bars.Count;
                for (int b = 0; b < this.bars.Count; b++)
                {
                    ChartBar bar = this.bars[b];
                    float slotLeft = this.IsGraphMirrored ? plot.Right - (b + 1) * slot : plot.Left + b * slot;
                    float barLeft = slotLeft + slot * 0.15f, barWidth = slot * 0.7f;
                    float bottom = plot.Bottom;
                    for (int v = 0; v < bar.Values.Length; v++)
                    {
                        float height = (float)(bar.Values[v] / max * plot.Height);
                        using (Brush brush = new SolidBrush(SeriesColors[v % SeriesColors.Length]))
                        {
                            if (this.Stacked)
                            {
                                bottom -= height;
                                g.FillRectangle(brush, barLeft, bottom, barWidth, height);
                            }
                            else
                            {
                                float width = barWidth / bar.Values.Length;
                                int index = this.IsGraphMirrored ? bar.Values.Length - 1 - v : v;
                                g.FillRectangle(brush, barLeft + index * width, plot.Bottom - height, width, height);
                            }
                        }
                    }
                    g.DrawString(bar.Label ?? string.Empty, this.Font, Brushes.Black, new RectangleF(slotLeft, plot.Bottom + 4, slot, captionHeight - 4), centered);
                }
            }
        }

        /// <summary>One bar of a chart: its caption and its values (one per series).</summary>
        protected class ChartBar
        {
            public ChartBar(string label, params double[] values)
            {
                this.Label = label;
                this.Values = values;
            }

            public string Label { get; private set; }

            public double[] Values { get; private set; }
        }
    }
}
