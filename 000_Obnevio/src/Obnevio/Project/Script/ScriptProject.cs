using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Obnevio.Collections;
using Obnevio.ComponentModel;

namespace Obnevio.Project.Script
{
    /// <summary>An item of a script project tree: a folder, a document or a reference.</summary>
    public enum ScriptItemType
    {
        Project,
        Folder,
        Document,
        ReferencesFolder,
        Reference
    }

    public interface IScriptItem
    {
        string Name { get; set; }

        ScriptItemType ItemType { get; }

        /// <summary>The item's unique key (compiler messages and editor state refer to items by it).</summary>
        string Key { get; }

        ICompositeScriptItem Parent { get; set; }
    }

    /// <summary>A script item that holds other items.</summary>
    public interface ICompositeScriptItem : IScriptItem
    {
        IList<IScriptItem> Children { get; }
    }

    public interface IScriptDocument : IScriptItem
    {
        string Code { get; set; }

        string Path { get; }

        /// <summary>A copy of the document under a new key.</summary>
        IScriptDocument Clone();
    }

    public interface IScriptFolder : IScriptItem, ICompositeScriptItem
    {
        IEnumerable<IScriptFolder> Folders { get; }

        IList<IScriptDocument> Documents { get; }

        /// <summary>An empty copy of the folder (no children) under a new key.</summary>
        IScriptFolder Clone();
    }

    public interface IScriptReference : IScriptItem
    {
        string FullName { get; }

        System.Version Version { get; }
    }

    public interface IScriptReferencesFolder : IScriptItem, ICompositeScriptItem
    {
        IEnumerable<IScriptReference> References { get; }

        IScriptReference CreateReference(AssemblyName assembly);
    }

    public interface IScriptProject : ICompositeScriptItem
    {
        ScriptLanguage Language { get; }

        IScriptReferencesFolder ReferencesFolder { get; }
    }

    public static class ScriptProjectBuilder
    {
        /// <summary>Adds <paramref name="item"/> as the last child of <paramref name="parent"/>.</summary>
        public static void AddItem(ICompositeScriptItem parent, IScriptItem item)
        {
            parent.Children.Add(item);
            item.Parent = parent;
        }

        /// <summary>The item under <paramref name="parent"/> (or the parent itself) whose key is <paramref name="key"/>; null when none is.</summary>
        public static IScriptItem FindItem(this ICompositeScriptItem parent, string key)
        {
            if (parent.Key == key)
                return parent;
            foreach (IScriptItem item in parent.Children)
            {
                IScriptItem found = item is ICompositeScriptItem ? ((ICompositeScriptItem)item).FindItem(key) : item.Key == key ? item : null;
                if (found != null)
                    return found;
            }
            return null;
        }
    }

    /// <summary>One value per script language.</summary>
    public class LanguageSet<T> : IEnumerable<T>
    {
        public LanguageSet(T csharp, T vb)
        {
            CSharp = csharp;
            VB = vb;
        }

        public T CSharp { get; set; }

        public T VB { get; set; }

        public T this[ScriptLanguage language]
        {
            get { return language == ScriptLanguage.CSharp ? CSharp : VB; }
            set
            {
                if (language == ScriptLanguage.CSharp)
                    CSharp = value;
                else
                    VB = value;
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            yield return CSharp;
            yield return VB;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public enum ScriptErrorSeverity
    {
        Information,
        Warning,
        Error
    }

    /// <summary>A message of the script compiler (or of a script run) about one place of a document.</summary>
    public class ScriptCompilerMessage
    {
        public ScriptCompilerMessage(string source, string number, ScriptErrorSeverity severity, string description, Display<string> file, int line, int column, string project)
        {
            Source = source;
            Number = number;
            Severity = severity;
            Description = description;
            File = file;
            Line = line;
            Column = column;
            Project = project;
        }

        public string Source { get; private set; }

        public string Number { get; private set; }

        public ScriptErrorSeverity Severity { get; private set; }

        public string Description { get; private set; }

        /// <summary>The document: Value is its key, DisplayValue its name; null when the message names no document.</summary>
        public Display<string> File { get; private set; }

        public int Line { get; private set; }

        public int Column { get; private set; }

        public string Project { get; private set; }
    }
}
