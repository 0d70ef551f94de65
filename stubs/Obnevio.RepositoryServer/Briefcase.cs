// Stands in for the repository server's briefcases: a folder tree with its field values, page text and electronic
// files, written as one XML document and read back under another folder.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace Obnevio.RepositoryServer
{
    public sealed class BriefcaseOptions
    {
        public bool ExcludeText, ExcludeElectronicFiles, ExcludeDocuments, ExcludeShortcuts, RecurseSubfolders = true;
    }

    public static class Briefcase
    {
        /// <summary>The briefcase of <paramref name="roots"/> and, for folders, what lies under them.</summary>
        public static byte[] Write(Repository repository, IList<Entry> roots, BriefcaseOptions options)
        {
            XElement Node(Entry e) => new XElement(e.Kind.ToString(), new XAttribute("name", e.Name),
                e.TemplateId == 0 ? null : new XAttribute("template", repository.GetTemplate(e.TemplateId).Name),
                e.Fields.Select(f => new XElement("field", new XAttribute("name", f.Key), f.Value.Select(v => new XElement("value", Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture))))),
                options.ExcludeText ? null : e.Pages.Select(p => new XElement("page", p.Text ?? "")),
                options.ExcludeElectronicFiles || e.ElectronicFile == null ? null : new XElement("file", new XAttribute("extension", e.Extension ?? ""), Convert.ToBase64String(e.ElectronicFile)),
                e.IsFolder && (options.RecurseSubfolders || roots.Contains(e)) ? repository.Children(e).Where(c => !(options.ExcludeDocuments && c.IsDocument) && !(options.ExcludeShortcuts && c.IsShortcut)).Select(Node) : null);
            return Encoding.UTF8.GetBytes(new XElement("briefcase", roots.Select(Node)).ToString());
        }

        /// <summary>Creates the briefcase's entries under <paramref name="parent"/>.</summary>
        public static void Read(Session session, byte[] data, Entry parent)
        {
            Repository repository = session.Repository;
            void Import(XElement x, Entry under)
            {
                EntryKind kind = (EntryKind)Enum.Parse(typeof(EntryKind), x.Name.LocalName);
                Entry e = repository.Create(session, under, (string)x.Attribute("name"), kind, true);
                if (x.Attribute("template") != null) repository.SetTemplate(session, e, repository.GetTemplate((string)x.Attribute("template")).Id);
                foreach (XElement f in x.Elements("field")) repository.SetField(session, e, (string)f.Attribute("name"), f.Elements("value").Select(v => (object)v.Value).ToList());
                foreach (XElement p in x.Elements("page")) e.Pages.Add(new Page { Id = repository.NextId(), Text = p.Value });
                XElement file = x.Element("file");
                if (file != null) { e.ElectronicFile = Convert.FromBase64String(file.Value); e.Extension = (string)file.Attribute("extension"); }
                foreach (XElement c in x.Elements().Where(c => c.Name.LocalName != "field" && c.Name.LocalName != "page" && c.Name.LocalName != "file")) Import(c, e);
            }
            foreach (XElement e in XDocument.Parse(Encoding.UTF8.GetString(data)).Root.Elements()) Import(e, parent);
        }
    }
}
