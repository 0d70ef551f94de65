/*
 * Collects runs of text, each tied to a color key and a font key, and turns them into an RTF
 * document only when Rtf is read. SetColor and SetFont fill the key lookups, Add and AddLineBreak
 * append runs, and Clear empties the runs. Reading Rtf first writes the body, resolving each run's
 * keys and numbering fonts and colors in order of first use. It then wraps that body in a header
 * whose font and color tables list exactly those entries.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Text;

namespace Obnevio
{
    /// <summary>
    /// Builds rich text (RTF) from runs of text, each drawn with a color and a font registered under a
    /// key. A key that is not registered gives the default color or font.
    /// </summary>
    public class RtfWriter
    {
        /// <summary>The key of the default color (and, as a font key, of the default font).</summary>
        public const string DefaultColorKey = "DefaultColorKey";

        /// <summary>
        /// Key lookups are consulted only when Rtf is read, so re-registering a key changes how
        /// earlier runs come out too.
        /// </summary>
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, Font> fonts = new Dictionary<string, Font>();
        private readonly List<Run> runs = new List<Run>();

        public RtfWriter()
        {
            // Both defaults are read at Rtf time, not at Add time, so changing them later affects
            // every run that falls back to them.
            this.DefaultColor = Color.Black;
            this.DefaultFont = SystemFonts.DefaultFont;
        }

        public Color DefaultColor { get; set; }

        public Font DefaultFont { get; set; }

        /// <summary>Writes the paragraphs right to left.</summary>
        public bool RightToLeft { get; set; }

        /// <summary>The document written so far.</summary>
        public string Rtf
        {
            get
            {
                // The tables start empty on every read and fill while the body is written, which
                // is why the body goes into its own builder and the header is assembled after it.
                List<Font> fontTable = new List<Font>();
                List<Color> colorTable = new List<Color>();
                StringBuilder text = new StringBuilder();
                foreach (Run run in this.runs)
                {
                    // A break run ends the paragraph with \par, unlike a newline inside a run's
                    // text, which AppendEscaped turns into \line within the paragraph.
                    if (run.LineBreak)
                    {
                        text.Append("\\par\r\n");
                        continue;
                    }
                    Font font = this.FontOf(run.FontKey);
                    int fontIndex = IndexOf(fontTable, font);
                    // The color table is written with an empty first entry (";" after \colortbl),
                    // so \cf0 means the reader's automatic color and the first color used here
                    // becomes \cf1.
                    int colorIndex = IndexOf(colorTable, this.ColorOf(run.ColorKey)) + 1;
                    // \fs takes half-points, so a 9 pt font gives 18 and an 8.25 pt font gives
                    // 16.5, which Math.Round's default round-half-to-even turns into 16.
                    text.AppendFormat(CultureInfo.InvariantCulture, "{{\\f{0}\\fs{1}\\cf{2}{3}{4}{5} ", fontIndex,
                        (int)System.Math.Round(font.SizeInPoints * 2), colorIndex, font.Bold ? "\\b" : string.Empty,
                        font.Italic ? "\\i" : string.Empty, font.Underline ? "\\ul" : string.Empty);
                    AppendEscaped(text, run.Text);
                    text.Append('}');
                }

                // \deff0 makes the first font used the document default.
                StringBuilder rtf = new StringBuilder("{\\rtf1\\ansi\\deff0{\\fonttbl");
                for (int i = 0; i < fontTable.Count; i++)
                {
                    // \fnil declares an unknown font family, so the reader matches the font by
                    // name alone.
                    rtf.AppendFormat(CultureInfo.InvariantCulture, "{{\\f{0}\\fnil ", i);
                    AppendEscaped(rtf, fontTable[i].Name);
                    rtf.Append(";}");
                }
                rtf.Append("}{\\colortbl ;");
                foreach (Color color in colorTable)
                    rtf.AppendFormat(CultureInfo.InvariantCulture, "\\red{0}\\green{1}\\blue{2};", color.R, color.G, color.B);
                rtf.Append('}');
                rtf.Append(this.RightToLeft ? "\\rtlpar " : "\\ltrpar ");
                rtf.Append(text);
                rtf.Append('}');
                return rtf.ToString();
            }
        }

        public void SetColor(string key, Color color)
        {
            this.colors[key] = color;
        }

        public void SetFont(string key, Font font)
        {
            this.fonts[key] = font;
        }

        /// <summary>Adds text in the default color and font.</summary>
        public void Add(string text)
        {
            this.Add(text, DefaultColorKey, DefaultColorKey);
        }

        public void Add(string text, string colorKey, string fontKey)
        {
            // Null text becomes empty so AppendEscaped's loop never sees null.
            this.runs.Add(new Run { Text = text ?? string.Empty, ColorKey = colorKey, FontKey = fontKey });
        }

        /// <summary>
        /// Unlike Add, this returns the writer so calls can be chained.
        /// </summary>
        public RtfWriter AddLineBreak()
        {
            this.runs.Add(new Run { LineBreak = true });
            return this;
        }

        /// <summary>Removes the text written; registered colors and fonts stay.</summary>
        public void Clear()
        {
            this.runs.Clear();
        }

        private Color ColorOf(string key)
        {
            Color color;
            // The null check is needed because Dictionary.TryGetValue throws on a null key; a null
            // or unregistered key falls back to DefaultColor.
            return key != null && this.colors.TryGetValue(key, out color) ? color : this.DefaultColor;
        }

        private Font FontOf(string key)
        {
            Font font;
            return key != null && this.fonts.TryGetValue(key, out font) ? font : this.DefaultFont;
        }

        private static int IndexOf<T>(List<T> table, T item)
        {
            // List.IndexOf compares with Equals, so two equal fonts or colors share one table
            // entry, and a new item takes the next index (0, 1, 2 …).
            int index = table.IndexOf(item);
            if (index < 0)
            {
                table.Add(item);
                index = table.Count - 1;
            }
            return index;
        }

        private static void AppendEscaped(StringBuilder rtf, string text)
        {
            foreach (char c in text)
            {
                // Backslash and braces are RTF syntax, so they are written with a leading
                // backslash as literal characters; a \r is dropped so "\r\n" gives a single \line.
                if (c == '\\' || c == '{' || c == '}')
                    rtf.Append('\\').Append(c);
                else if (c == '\n')
                    rtf.Append("\\line ");
                else if (c == '\r')
                    continue;
                else if (c > 127)
                    rtf.AppendFormat(CultureInfo.InvariantCulture, "\\u{0}?", (int)(short)c);
                else
                    rtf.Append(c);
            }
        }

        private sealed class Run
        {
            public string Text;
            public string ColorKey;
            public string FontKey;
            public bool LineBreak;
        }
    }
}
