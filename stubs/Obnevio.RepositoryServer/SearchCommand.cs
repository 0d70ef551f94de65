// Stands in for the repository server's search engine: the search syntax of terms in braces joined by & (and),
// | (or) and - (not), with parentheses:
//   {LF:Name="inv*"}  {LF:ID=12}  {LF:Type=D|F|S}  {LF:LOOKIN="\Folder"} (optional ", SUBFOLDERS=0")
//   {LF:Template="Invoice"}  {LF:Tags="Secret"}  {LF:Volume="DEFAULT"}  {LF:Creator="admin"}
//   {[Template]:[Field]="value"}  {[]:[Field]>=10}   and a bare "quoted text" found in names, page text and field values.
// Strings may use * and ? as wildcards; comparisons are =, <>, <, <=, >, >=.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace Obnevio.RepositoryServer
{
    public static class SearchCommand
    {
        public static Func<Entry, bool> Parse(string command, Repository repository)
        {
            var p = new Parser(command ?? "", repository);
            Func<Entry, bool> result = p.Or();
            p.SkipSpace();
            if (!p.AtEnd) throw p.Error();
            return result;
        }

        sealed class Parser
        {
            readonly string s;
            readonly Repository repository;
            int i;
            public Parser(string s, Repository repository) { this.s = s; this.repository = repository; }
            public bool AtEnd => i >= s.Length;
            public void SkipSpace() { while (i < s.Length && char.IsWhiteSpace(s[i])) i++; }
            public RepositoryError Error() => new RepositoryError(ErrorCodes.InvalidOperation, "Invalid search syntax at position " + i + ": " + s);

            public Func<Entry, bool> Or()
            {
                Func<Entry, bool> left = And();
                while (true)
                {
                    SkipSpace();
                    if (i < s.Length && s[i] == '|') { i++; var a = left; var b = And(); left = e => a(e) || b(e); }
                    else return left;
                }
            }

            Func<Entry, bool> And()
            {
                Func<Entry, bool> left = Unary();
                while (true)
                {
                    SkipSpace();
                    if (i < s.Length && s[i] == '&') { i++; var a = left; var b = Unary(); left = e => a(e) && b(e); }
                    else if (i < s.Length && (s[i] == '{' || s[i] == '(' || s[i] == '"' || s[i] == '-')) { var a = left; var b = Unary(); left = e => a(e) && b(e); }
                    else return left;
                }
            }

            Func<Entry, bool> Unary()
            {
                SkipSpace();
                if (AtEnd) throw Error();
                if (s[i] == '-') { i++; var inner = Unary(); return e => !inner(e); }
                if (s[i] == '(') { i++; var inner = Or(); SkipSpace(); if (AtEnd || s[i] != ')') throw Error(); i++; return inner; }
                if (s[i] == '"') { string text = Quoted(); return e => FullText(e, text); }
                if (s[i] == '{') return Term();
                throw Error();
            }

            string Quoted()
            {
                i++;
                int start = i;
                var sb = new System.Text.StringBuilder();
                while (i < s.Length)
                {
                    if (s[i] == '"') { if (i + 1 < s.Length && s[i + 1] == '"') { sb.Append('"'); i += 2; continue; } i++; return sb.ToString(); }
                    sb.Append(s[i++]);
                }
                throw Error();
            }

            string Value()
            {
                SkipSpace();
                if (i < s.Length && s[i] == '"') return Quoted();
                int start = i;
                while (i < s.Length && s[i] != '}' && s[i] != ',') i++;
                return s.Substring(start, i - start).Trim();
            }

            string Bracketed()
            {
                if (i >= s.Length || s[i] != '[') throw Error();
                int end = s.IndexOf(']', i);
                if (end < 0) throw Error();
                string name = s.Substring(i + 1, end - i - 1);
                i = end + 1;
                return name;
            }

            string Operator()
            {
                SkipSpace();
                foreach (string op in new[] { "<>", "<=", ">=", "=", "<", ">" })
                    if (string.CompareOrdinal(s, i, op, 0, op.Length) == 0) { i += op.Length; return op; }
                throw Error();
            }

            Func<Entry, bool> Term()
            {
                i++; // {
                SkipSpace();
                Func<Entry, bool> result;
                if (s[i] == '[')
                {
                    string template = Bracketed();
                    SkipSpace();
                    if (i >= s.Length || s[i] != ':') throw Error();
                    i++; SkipSpace();
                    string field = Bracketed();
                    string op = Operator();
                    string value = Value();
                    Template t = template.Length == 0 ? null : repository.GetTemplate(template);
                    Field f = repository.GetField(field);
                    result = e => (t == null || e.TemplateId == t.Id) && e.Fields.TryGetValue(f.Name, out List<object> values) && values.Any(v => Compare(v, op, value));
                }
                else
                {
                    int colon = s.IndexOf(':', i);
                    if (colon < 0) throw Error();
                    string scope = s.Substring(i, colon - i).Trim();
                    if (!string.Equals(scope, "LF", StringComparison.OrdinalIgnoreCase)) throw Error();
                    i = colon + 1; SkipSpace();
                    int start = i;
                    while (i < s.Length && char.IsLetterOrDigit(s[i])) i++;
                    string key = s.Substring(start, i - start);
                    string op = Operator();
                    string value = Value();
                    result = Standard(key, op, value);
                }
                SkipSpace();
                if (i >= s.Length || s[i] != '}') throw Error();
                i++;
                return result;
            }

            Func<Entry, bool> Standard(string key, string op, string value)
            {
                switch (key.ToUpperInvariant())
                {
                    case "NAME": return e => Compare(e.Name, op, value);
                    case "ID": return e => Compare(e.Id, op, value);
                    case "GUID": return e => string.Equals(e.Guid.ToString(), value.Trim('{', '}'), StringComparison.OrdinalIgnoreCase);
                    case "TYPE":
                        return e => value.Split(',').Any(t => t.Trim().ToUpperInvariant() == (e.IsFolder ? "F" : e.IsDocument ? "D" : "S"));
                    case "TEMPLATE":
                    case "TEMPLATENAME":
                        return e => e.TemplateId != 0 && Compare(repository.GetTemplate(e.TemplateId).Name, op, value);
                    case "TAGS":
                        return e => e.Tags.Keys.Any(id => Compare(repository.GetTag(id).Name, op, value));
                    case "VOLUME": return e => Compare(repository.GetVolume(e.VolumeId).Name, op, value);
                    case "CREATOR": return e => Compare(e.CreatorName ?? "", op, value);
                    case "OWNER": return e => Compare(e.OwnerName ?? "", op, value);
                    case "CREATED": case "CREATEDATE": return e => Compare(e.Created, op, value);
                    case "LOOKIN":
                        bool subfolders = true;
                        SkipSpace();
                        if (i < s.Length && s[i] == ',')
                        {
                            i++;
                            int eq = s.IndexOf('=', i);
                            if (eq < 0) throw Error();
                            i = eq + 1;
                            subfolders = Value() != "0";
                        }
                        Entry folder = repository.FindPath(value) ?? throw RepositoryError.NotFound(value);
                        return e => subfolders ? IsUnder(e, folder) : e.ParentId == folder.Id;
                    default: throw new RepositoryError(ErrorCodes.InvalidOperation, "Unknown search term LF:" + key);
                }
            }

            bool IsUnder(Entry e, Entry folder)
            {
                for (Entry x = repository.FindEntry(e.ParentId); x != null; x = x.Id == repository.Root.Id ? null : repository.FindEntry(x.ParentId))
                    if (x.Id == folder.Id) return true;
                return false;
            }

            bool FullText(Entry e, string text) =>
                Contains(e.Name, text) || e.Pages.Any(p => Contains(p.Text, text)) || e.Fields.Values.SelectMany(v => v).Any(v => Contains(Convert.ToString(v, CultureInfo.InvariantCulture), text));

            static bool Contains(string hay, string needle) => hay != null && hay.IndexOf(needle, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        static bool Compare(object actual, string op, string value)
        {
            var ci = CultureInfo.InvariantCulture;
            int c;
            if (actual is string str)
            {
                if (op == "=" || op == "<>")
                {
                    bool like = Regex.IsMatch(str, "^" + Regex.Escape(value).Replace("\\*", ".*").Replace("\\?", ".") + "$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                    return op == "=" ? like : !like;
                }
                c = string.Compare(str, value, StringComparison.OrdinalIgnoreCase);
            }
            else if (actual is DateTime d)
            {
                if (!DateTime.TryParse(value, ci, DateTimeStyles.None, out DateTime v) && !DateTime.TryParse(value, out v)) return false;
                c = (op == "=" || op == "<>") && v.TimeOfDay == TimeSpan.Zero ? d.Date.CompareTo(v) : d.CompareTo(v);
            }
            else
            {
                if (!decimal.TryParse(value, NumberStyles.Any, ci, out decimal v)) return false;
                c = Convert.ToDecimal(actual, ci).CompareTo(v);
            }
            switch (op)
            {
                case "=": return c == 0;
                case "<>": return c != 0;
                case "<": return c < 0;
                case "<=": return c <= 0;
                case ">": return c > 0;
                default: return c >= 0;
            }
        }
    }
}
