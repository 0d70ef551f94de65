// Stands in for Aspose.Words' mail merge (Aspose.Words.MailMerging) and its fields (Aspose.Words.Fields): merge
// fields (simple or complex, MERGEFIELD or, with UseNonMergeFields, a bare name) are filled from names and values
// or from the rows of a table, regions between TableStart:Name and TableEnd:Name repeat per row, Image:Name fields
// take pictures, and the cleanup options remove what is left unused.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Aspose.Words.Fields;
using DocumentFormat.OpenXml;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Aspose.Words.Fields
{
    /// <summary>A field in the document: a simple field element, or the runs from its begin mark to its end mark.</summary>
    public class Field
    {
        private static readonly Regex CodePattern = new Regex(@"^\s*(\S+)\s*(?:""([^""]*)""|([^\s\\]+))?");

        private Field(OpenXmlElement start, OpenXmlElement end, string code)
        {
            Start = start;
            End = end;
            Code = code ?? string.Empty;
            Match match = CodePattern.Match(Code);
            Type = match.Groups[1].Value.ToUpperInvariant();
            Argument = match.Groups[2].Success ? match.Groups[2].Value : match.Groups[3].Value;
        }

        internal OpenXmlElement Start { get; }

        internal OpenXmlElement End { get; }

        internal string Code { get; }

        internal string Type { get; }

        internal string Argument { get; }

        internal string Switch(char name)
        {
            Match match = Regex.Match(Code, @"\\" + Regex.Escape(name.ToString()) + @"\s*(?:""([^""]*)""|(\S+))");
            return match.Success ? (match.Groups[1].Success ? match.Groups[1].Value : match.Groups[2].Value) : null;
        }

        internal bool IsInDocument => Start.Parent != null;

        internal W.Paragraph Paragraph => Start.Ancestors<W.Paragraph>().FirstOrDefault();

        /// <summary>Puts <paramref name="content"/> where the field stands and removes the field; the text keeps the look of the field's result.</summary>
        internal void Replace(string text, W.Run picture = null)
        {
            W.RunProperties look = (Start as W.SimpleField)?.Descendants<W.RunProperties>().FirstOrDefault()
                ?? Elements().OfType<W.Run>().Skip(1).Select(r => r.RunProperties).FirstOrDefault(p => p != null)
                ?? (Start as W.Run)?.RunProperties;
            if (picture != null)
            {
                Start.InsertBeforeSelf(picture);
            }
            else if (!string.IsNullOrEmpty(text))
            {
                var run = new W.Run();
                if (look != null)
                {
                    run.Append(look.CloneNode(true));
                }
                string[] lines = text.Replace("\r\n", "\n").Split('\n', '\r');
                for (int i = 0; i < lines.Length; i++)
                {
                    if (i > 0) run.Append(new W.Break());
                    run.Append(new W.Text(lines[i]) { Space = SpaceProcessingModeValues.Preserve });
                }
                Start.InsertBeforeSelf(run);
            }
            foreach (OpenXmlElement element in Elements().ToList())
            {
                element.Remove();
            }
        }

        private IEnumerable<OpenXmlElement> Elements()
        {
            for (OpenXmlElement element = Start; element != null; element = element.NextSibling())
            {
                yield return element;
                if (element == End) yield break;
            }
        }

        /// <summary>The fields under the scopes in document order; a complex field must begin and end in one paragraph.</summary>
        internal static List<Field> Find(IEnumerable<OpenXmlElement> scopes)
        {
            var fields = new List<Field>();
            foreach (OpenXmlElement scope in scopes)
            {
                var open = new Stack<Tuple<W.Run, System.Text.StringBuilder, bool>>();
                foreach (OpenXmlElement element in AndSelf<OpenXmlElement>(scope))
                {
                    if (element is W.SimpleField simple)
                    {
                        fields.Add(new Field(simple, simple, simple.Instruction?.Value));
                    }
                    if (!(element is W.Run run))
                    {
                        continue;
                    }
                    W.FieldChar mark = run.GetFirstChild<W.FieldChar>();
                    if (mark?.FieldCharType?.Value == W.FieldCharValues.Begin)
                    {
                        open.Push(Tuple.Create(run, new System.Text.StringBuilder(), false));
                    }
                    else if (open.Count == 0)
                    {
                        continue;
                    }
                    else if (mark?.FieldCharType?.Value == W.FieldCharValues.Separate)
                    {
                        Tuple<W.Run, System.Text.StringBuilder, bool> top = open.Pop();
                        open.Push(Tuple.Create(top.Item1, top.Item2, true));
                    }
                    else if (mark?.FieldCharType?.Value == W.FieldCharValues.End)
                    {
                        Tuple<W.Run, System.Text.StringBuilder, bool> top = open.Pop();
                        // A complex field whose end mark is not a sibling of its begin mark, such
                        // as one spanning paragraphs, is dropped in this stub, while Aspose.Words
                        // finds fields across paragraphs.
                        if (top.Item1.Parent == run.Parent)
                        {
                            fields.Add(new Field(top.Item1, run, top.Item2.ToString()));
                        }
                    }
                    else if (!open.Peek().Item3)
                    {
                        foreach (W.FieldCode code in run.Elements<W.FieldCode>())
                        {
                            open.Peek().Item2.Append(code.Text);
                        }
                    }
                }
            }
            return fields;
        }

        private static IEnumerable<T> AndSelf<T>(OpenXmlElement scope) where T : OpenXmlElement
        {
            return scope is T self ? new[] { self }.Concat(scope.Descendants<T>()) : scope.Descendants<T>();
        }
    }
}

namespace Aspose.Words.MailMerging
{
    [Flags]
    public enum MailMergeCleanupOptions
    {
        None = 0,
        RemoveEmptyParagraphs = 1,
        RemoveUnusedRegions = 2,
        RemoveUnusedFields = 4,
        /// <summary>
        /// RemoveContainingFields and RemoveStaticFields are never checked in this stub, so they do
        /// nothing; in Aspose.Words they remove the fields that contain merge fields and the static
        /// fields.
        /// </summary>
        RemoveContainingFields = 8,
        RemoveStaticFields = 16
    }

    public interface IFieldMergingCallback
    {
        void FieldMerging(FieldMergingArgs args);

        void ImageFieldMerging(ImageFieldMergingArgs args);
    }

    public abstract class FieldMergingArgsBase
    {
        public Document Document { get; internal set; }

        /// <summary>The name in the data source (after MappedDataFields).</summary>
        public string FieldName { get; internal set; }

        public string DocumentFieldName { get; internal set; }

        public object FieldValue { get; internal set; }

        public int RecordIndex { get; internal set; }

        public string TableName { get; internal set; }

        public Field Field { get; internal set; }
    }

    public class FieldMergingArgs : FieldMergingArgsBase
    {
        /// <summary>Set to replace the text that goes into the document; an empty text inserts nothing.</summary>
        public string Text { get; set; }
    }

    public class ImageFieldMergingArgs : FieldMergingArgsBase
    {
        /// <summary>
        /// Only ImageStream is offered in this stub; Aspose.Words' arguments also take an image
        /// file name or a Shape.
        /// </summary>
        public Stream ImageStream { get; set; }
    }

    /// <summary>Document field name to data source field name.</summary>
    public class MappedDataFieldCollection : Dictionary<string, string>
    {
        internal MappedDataFieldCollection() : base(StringComparer.OrdinalIgnoreCase) { }
    }

    public class MailMerge
    {
        private const string RegionStart = "TableStart:", RegionEnd = "TableEnd:", ImagePrefix = "Image:";
        private static readonly HashSet<string> WordFields = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "ADDRESSBLOCK", "ASK", "AUTHOR", "COMPARE", "CREATEDATE", "DATE", "DOCPROPERTY", "DOCVARIABLE", "FILENAME", "FILLIN",
            "FORMCHECKBOX", "FORMDROPDOWN", "FORMTEXT", "GREETINGLINE", "HYPERLINK", "IF", "INCLUDEPICTURE", "INCLUDETEXT",
            "MERGEFIELD", "MERGEREC", "MERGESEQ", "NEXT", "NEXTIF", "NUMPAGES", "PAGE", "PAGEREF", "QUOTE", "REF", "SAVEDATE",
            "SECTION", "SEQ", "SET", "SKIPIF", "STYLEREF", "SYMBOL", "TIME", "TITLE", "TOC"
        };

        private readonly Document document;

        internal MailMerge(Document document)
        {
            this.document = document;
        }

        public IFieldMergingCallback FieldMergingCallback { get; set; }

        public MailMergeCleanupOptions CleanupOptions { get; set; }

        public bool UseNonMergeFields { get; set; }

        public bool MergeDuplicateRegions { get; set; }

        public MappedDataFieldCollection MappedDataFields { get; } = new MappedDataFieldCollection();

        public string[] GetFieldNames()
        {
            return Field.Find(document.Roots).Select(NameOf).Where(n => n != null).ToArray();
        }

        /// <summary>One record: each merge field takes the value of the same name.</summary>
        public void Execute(string[] fieldNames, object[] values)
        {
            Merge(document.Roots, name =>
            {
                int index = Array.FindIndex(fieldNames, n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
                return index < 0 ? null : Tuple.Create(values[index]);
            }, 0, null, true);
            Finish();
        }

        /// <summary>The whole document once per row, one copy after another.</summary>
        public void Execute(DataTable table)
        {
            W.Body body = document.Body;
            List<OpenXmlElement> template = body.ChildElements.Where(e => !(e is W.SectionProperties)).ToList();
            OpenXmlElement tail = body.GetFirstChild<W.SectionProperties>();
            for (int row = 0; row < table.Rows.Count; row++)
            {
                if (row > 0)
                {
                    Add(body, tail, new W.Paragraph(new W.Run(new W.Break { Type = W.BreakValues.Page })));
                }
                List<OpenXmlElement> copy = template.Select(e => Add(body, tail, e.CloneNode(true))).ToList();
                Merge(copy, RowLookup(table.Rows[row]), row, table.TableName);
            }
            if (table.Rows.Count > 0)
            {
                template.ForEach(e => e.Remove());
            }
            Finish();
        }

        /// <summary>Each region named after the table repeats once per row (only the first such region unless MergeDuplicateRegions).</summary>
        public void ExecuteWithRegions(DataTable table)
        {
            foreach (Field start in Field.Find(document.Roots).Where(f => IsRegionMark(f, RegionStart, table.TableName)).ToList())
            {
                if (!start.IsInDocument) continue;
                List<OpenXmlElement> block = RegionBlock(start, table.TableName);
                if (block == null) continue;
                for (int row = 0; row < table.Rows.Count; row++)
                {
                    List<OpenXmlElement> copy = block.Select(e => block[0].InsertBeforeSelf(e.CloneNode(true))).ToList();
                    Field.Find(copy).Where(f => IsRegionMark(f, RegionStart, table.TableName) || IsRegionMark(f, RegionEnd, table.TableName)).ToList().ForEach(f => f.Replace(null));
                    Merge(copy, RowLookup(table.Rows[row]), row, table.TableName);
                }
                if (table.Rows.Count > 0)
                {
                    block.ForEach(e => e.Remove());
                }
                if (!MergeDuplicateRegions) break;
            }
            Finish();
        }

        private static OpenXmlElement Add(W.Body body, OpenXmlElement tail, OpenXmlElement element)
        {
            return tail != null ? tail.InsertBeforeSelf(element) : body.AppendChild(element);
        }

        private static Func<string, Tuple<object>> RowLookup(DataRow row)
        {
            return name => row.Table.Columns.Contains(name) ? Tuple.Create(row[name] == DBNull.Value ? null : row[name]) : null;
        }

        private string NameOf(Field field)
        {
            if (field.Type == "MERGEFIELD") return field.Argument;
            return UseNonMergeFields && !WordFields.Contains(field.Type) && field.Type.Length > 0 ? field.Code.Trim().Split(' ')[0] : null;
        }

        private bool IsRegionMark(Field field, string mark, string table)
        {
            return string.Equals(NameOf(field), mark + table, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>From the region's start mark to its end mark: the table row holding both, or the siblings under their nearest common parent.</summary>
        private List<OpenXmlElement> RegionBlock(Field start, string table)
        {
            OpenXmlElement scope = start.Start.Ancestors<OpenXmlPartRootElement>().First();
            Field end = Field.Find(new[] { scope }).FirstOrDefault(f => IsRegionMark(f, RegionEnd, table)
                && (f.Start == start.Start || start.Start.IsBefore(f.Start)));
            if (end == null) return null;
            W.TableRow row = start.Start.Ancestors<W.TableRow>().FirstOrDefault();
            if (row != null && end.Start.Ancestors<W.TableRow>().Contains(row))
            {
                return new List<OpenXmlElement> { row };
            }
            List<OpenXmlElement> endPath = end.Start.Ancestors().Prepend(end.Start).ToList();
            OpenXmlElement first = start.Start;
            while (!endPath.Contains(first.Parent)) first = first.Parent;
            OpenXmlElement last = endPath[endPath.IndexOf(first.Parent) - 1];
            var block = new List<OpenXmlElement>();
            for (OpenXmlElement e = first; e != null; e = e.NextSibling())
            {
                block.Add(e);
                if (e == last) break;
            }
            return block;
        }

        /// <summary>Fills the merge fields under the scopes; a single-record merge leaves the regions' fields to their tables.</summary>
        private void Merge(IEnumerable<OpenXmlElement> scopes, Func<string, Tuple<object>> lookup, int recordIndex, string tableName, bool outsideRegions = false)
        {
            var touched = new List<W.Paragraph>();
            var regions = new HashSet<OpenXmlElement>();
            if (outsideRegions)
            {
                foreach (Field start in Field.Find(document.Roots).Where(f => NameOf(f)?.StartsWith(RegionStart, StringComparison.OrdinalIgnoreCase) == true))
                {
                    regions.UnionWith(RegionBlock(start, NameOf(start).Substring(RegionStart.Length)) ?? new List<OpenXmlElement>());
                }
            }
            foreach (Field field in Field.Find(scopes).Where(f => !f.Start.Ancestors().Prepend(f.Start).Any(regions.Contains)))
            {
                string name = NameOf(field);
                if (name == null || !field.IsInDocument
                    || name.StartsWith(RegionStart, StringComparison.OrdinalIgnoreCase) || name.StartsWith(RegionEnd, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                string dataName = MappedDataFields.TryGetValue(name, out string mapped) ? mapped : name;
                bool isImage = dataName.StartsWith(ImagePrefix, StringComparison.OrdinalIgnoreCase);
                string bareName = isImage ? dataName.Substring(ImagePrefix.Length) : dataName;
                Tuple<object> value = lookup(dataName) ?? (isImage ? lookup(bareName) : null);
                touched.Add(field.Paragraph);
                if (value == null)
                {
                    if ((CleanupOptions & MailMergeCleanupOptions.RemoveUnusedFields) != 0) field.Replace(null);
                    continue;
                }
                if (isImage)
                {
                    var args = new ImageFieldMergingArgs { Document = document, FieldName = bareName, DocumentFieldName = name, FieldValue = value.Item1, RecordIndex = recordIndex, TableName = tableName, Field = field };
                    FieldMergingCallback?.ImageFieldMerging(args);
                    // Without a stream from the callback, only a byte[] value becomes a picture in
                    // this stub, and any other value removes the field with nothing in its place,
                    // whereas Aspose.Words also reads an image file name given as the value.
                    Stream image = args.ImageStream ?? (value.Item1 is byte[] bytes ? new MemoryStream(bytes) : null);
                    field.Replace(null, image == null ? null : document.PictureRun(field.Start, image));
                }
                else
                {
                    var args = new FieldMergingArgs { Document = document, FieldName = dataName, DocumentFieldName = name, FieldValue = value.Item1, RecordIndex = recordIndex, TableName = tableName, Field = field };
                    FieldMergingCallback?.FieldMerging(args);
                    field.Replace(args.Text ?? Format(value.Item1, field));
                }
            }
            if ((CleanupOptions & MailMergeCleanupOptions.RemoveEmptyParagraphs) != 0)
            {
                foreach (W.Paragraph paragraph in touched.Distinct())
                {
                    if (paragraph?.Parent != null && Document.TextOf(paragraph).Length == 0 && !paragraph.Descendants<W.Drawing>().Any()
                        && !paragraph.Descendants<W.FieldChar>().Any() && !(paragraph.Parent is W.TableCell && paragraph.Parent.Elements<W.Paragraph>().Count() == 1))
                    {
                        paragraph.Remove();
                    }
                }
            }
        }

        /// <summary>The field's date (\@) or number (\#) picture, else the value's plain text.</summary>
        private static string Format(object value, Field field)
        {
            // Only \@ and \# are read in this stub, as .NET format strings with AM/PM mapped to
            // tt; the \*, \b and \f switches are not applied, though Aspose.Words applies them.
            string date = field.Switch('@'), number = field.Switch('#');
            if (value is DateTime time && date != null)
            {
                return time.ToString(date.Replace("AM/PM", "tt").Replace("am/pm", "tt"), CultureInfo.CurrentCulture);
            }
            if (number != null && value is IFormattable formattable && !(value is DateTime))
            {
                return formattable.ToString(number, CultureInfo.CurrentCulture);
            }
            return Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        /// <summary>Regions that took no data are removed when asked.</summary>
        private void Finish()
        {
            if ((CleanupOptions & MailMergeCleanupOptions.RemoveUnusedRegions) == 0) return;
            foreach (Field start in Field.Find(document.Roots).ToList())
            {
                string name = NameOf(start);
                if (start.IsInDocument && name != null && name.StartsWith(RegionStart, StringComparison.OrdinalIgnoreCase))
                {
                    RegionBlock(start, name.Substring(RegionStart.Length))?.ForEach(e => e.Remove());
                }
            }
        }
    }
}
