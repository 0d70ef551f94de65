/*
 * Models a workflow's script projects as a tree of items. Projects hold a references folder, a
 * common folder and activity folders; folders hold folders and C# or VB documents; references name
 * assemblies. Every item gets a new GUID key when made. The editor state stores these keys, and
 * the serializer writes each folder tree with its keys and restores them on read, so the state
 * still matches after a save and load. New documents get starting code from CodeDOM, shaped by
 * WFScriptGeneratorOptions, and compiler messages are saved and restored as XML attributes.
 */
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using Microsoft.CSharp;
using Microsoft.VisualBasic;
using Obnevio.Collections;
using Obnevio.ComponentModel;
using Obnevio.Project.Script;

namespace Obnevio.Workflow.Designer.Scripting
{
    /// <summary>An item of a workflow's script projects; each item has a key of its own (a new one for a copy).</summary>
    public abstract class WFScriptItem : IScriptItem
    {
        protected WFScriptItem(string name, ScriptItemType itemType)
        {
            Name = name;
            ItemType = itemType;
            // The key is a fresh GUID per instance; only code in this assembly can overwrite it,
            // which ReadItem does to restore saved keys.
            Key = Guid.NewGuid().ToString();
        }

        public string Name { get; set; }

        public ScriptItemType ItemType { get; private set; }

        public string Key { get; internal set; }

        public ICompositeScriptItem Parent { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }

    public class WFScriptFolder : WFScriptItem, IScriptFolder
    {
        private readonly List<IScriptItem> children = new List<IScriptItem>();

        public WFScriptFolder(string name)
            : base(name, ScriptItemType.Folder)
        {
        }

        public IList<IScriptItem> Children
        {
            get { return children; }
        }

        public IEnumerable<IScriptFolder> Folders
        {
            // A live filtered view of the children, evaluated again on each enumeration.
            get { return children.OfType<IScriptFolder>(); }
        }

        public IList<IScriptDocument> Documents
        {
            // Builds a new list on each call, so adding to it or removing from it leaves the
            // folder unchanged.
            get { return children.OfType<IScriptDocument>().ToList(); }
        }

        public virtual IScriptFolder Clone()
        {
            // Copies only the name, so the copy has a new key, no parent and no children.
            return new WFScriptFolder(Name);
        }
    }

    /// <summary>The folder of a script project whose scripts every script activity of the workflow shares.</summary>
    public class WFScriptCommonFolder : WFScriptFolder
    {
        public WFScriptCommonFolder()
            : base(Resources.ScriptCommonFolder)
        {
        }

        public override IScriptFolder Clone()
        {
            // Overridden so that a cloned common folder keeps its type and the common folder's
            // name.
            return new WFScriptCommonFolder();
        }
    }

    /// <summary>A script document of a script activity.</summary>
    public abstract class WFScript : WFScriptItem, IScriptDocument
    {
        protected WFScript(string name)
            : base(name, ScriptItemType.Document)
        {
        }

        public string Code { get; set; }

        public abstract ScriptLanguage Language { get; }

        /// <summary>The names of the folders above the document, below its project, and its own name, joined by '\'.</summary>
        public string Path
        {
            get
            {
                string path = Name;
                // Walks up until it reaches a project or a missing parent, so the project's own
                // name is left out. A document Main.cs in folder Helpers inside folder Step gives
                // Step\Helpers\Main.cs.
                for (ICompositeScriptItem parent = Parent; parent != null && !(parent is IScriptProject); parent = parent.Parent)
                    path = parent.Name + "\\" + path;
                return path;
            }
        }

        public IScriptDocument Clone()
        {
            // MemberwiseClone copies Name, Code and ItemType. A new Key keeps the copy distinct
            // from the original, and a null Parent leaves it outside any tree until it is added.
            WFScript copy = (WFScript)MemberwiseClone();
            copy.Key = Guid.NewGuid().ToString();
            copy.Parent = null;
            return copy;
        }

        /// <summary>The code of a new script: a class named after the script in the namespace of its root folder.</summary>
        public static string GenerateDefaultCode(string name, string folderName, string baseClass, ScriptLanguage language)
        {
            return GenerateDefaultCode(WFScriptGeneratorOptions.Create(name, folderName, baseClass, language));
        }

        public static string GenerateDefaultCode(WFScriptGeneratorOptions options)
        {
            // Builds one CodeDOM namespace with the imports and a single public class, then
            // renders it in the script's language.
            CodeNamespace space = new CodeNamespace(options.Namespace);
            foreach (string import in options.NamespaceImports)
                space.Imports.Add(new CodeNamespaceImport(import));
            CodeTypeDeclaration type = new CodeTypeDeclaration(options.ClassName) { IsClass = true, TypeAttributes = TypeAttributes.Public };
            // No base type is added for a null or empty BaseClass.
            if (!string.IsNullOrEmpty(options.BaseClass))
                type.BaseTypes.Add(new CodeTypeReference(options.BaseClass));
            type.Members.AddRange(options.Members);
            space.Types.Add(type);
            // Any language other than C# is rendered by the VB provider.
            CodeDomProvider provider = options.Language == ScriptLanguage.CSharp ? (CodeDomProvider)new CSharpCodeProvider() : new VBCodeProvider();
            using (StringWriter writer = new StringWriter())
            {
                // BracingStyle C puts each brace on its own line, and BlankLinesBetweenMembers
                // false keeps the members together.
                provider.GenerateCodeFromNamespace(space, writer, new CodeGeneratorOptions { BracingStyle = "C", BlankLinesBetweenMembers = false });
                return writer.ToString();
            }
        }
    }

    public class WFCSharpScript : WFScript
    {
        public WFCSharpScript(string name)
            : base(name)
        {
        }

        public override ScriptLanguage Language
        {
            get { return ScriptLanguage.CSharp; }
        }
    }

    public class WFVBScript : WFScript
    {
        public WFVBScript(string name)
            : base(name)
        {
        }

        public override ScriptLanguage Language
        {
            get { return ScriptLanguage.VisualBasic; }
        }
    }

    /// <summary>What the code of a new script holds: namespace, class, base class, imports and members.</summary>
    public class WFScriptGeneratorOptions
    {
        private WFScriptGeneratorOptions()
        {
            // The constructor is private, so options come only from Create. Every new options
            // object starts with the System, System.Collections.Generic and System.Text imports
            // and no members, and callers may add to both before generating.
            Members = new CodeTypeMemberCollection();
            NamespaceImports = new List<string> { "System", "System.Collections.Generic", "System.Text" };
        }

        public string Namespace { get; private set; }

        public string ClassName { get; private set; }

        public string BaseClass { get; private set; }

        public ScriptLanguage Language { get; private set; }

        public CodeTypeMemberCollection Members { get; private set; }

        public IList<string> NamespaceImports { get; private set; }

        /// <summary>The script "Script1.cs" in folder "Step" gives class Script1 in namespace WorkflowActivity.Scripting.Step; the common folder's scripts stand in WorkflowActivity.Scripting.</summary>
        public static WFScriptGeneratorOptions Create(string scriptName, string folderName, string baseClass, ScriptLanguage language)
        {
            WFScriptGeneratorOptions options = new WFScriptGeneratorOptions();
            // A null or empty folder name also gives the shared namespace;
            // SR.NamespaceFormat_Invariant shapes every other folder's namespace.
            options.Namespace = string.IsNullOrEmpty(folderName) || folderName == Resources.ScriptCommonFolder ? "WorkflowActivity.Scripting" : string.Format(Obnevio.Workflow.SR.NamespaceFormat_Invariant, folderName);
            // The extension is dropped, so Script1.vb gives Script1.
            options.ClassName = System.IO.Path.GetFileNameWithoutExtension(scriptName);
            options.BaseClass = baseClass;
            options.Language = language;
            return options;
        }

        /// <summary>Adds code written by hand as a member of the class.</summary>
        public void AddMemberSnippet(string code)
        {
            // The snippet is inserted verbatim, so it must be written in the options' language.
            Members.Add(new CodeSnippetTypeMember(code));
        }
    }

    /// <summary>A script project of the workflow: the script folders of its activities (while one is edited), the common folder and the references.</summary>
    public abstract class WFScriptProject : WFScriptItem, IScriptProject
    {
        private readonly List<IScriptItem> children = new List<IScriptItem>();

        protected WFScriptProject(string name, ScriptLanguage language)
            : base(name, ScriptItemType.Project)
        {
            Language = language;
            ReferencesFolder = new WFScriptReferencesFolder();
            CommonFolder = new WFScriptCommonFolder();
            // The two folders go through ScriptProjectBuilder.AddItem in this order: references
            // first, then the common folder.
            ScriptProjectBuilder.AddItem(this, ReferencesFolder);
            ScriptProjectBuilder.AddItem(this, CommonFolder);
        }

        public ScriptLanguage Language { get; private set; }

        public IList<IScriptItem> Children
        {
            get { return children; }
        }

        public IScriptReferencesFolder ReferencesFolder { get; private set; }

        public WFScriptCommonFolder CommonFolder { get; private set; }
    }

    public class WFCSharpScriptProject : WFScriptProject
    {
        public WFCSharpScriptProject(string name)
            : base(name, ScriptLanguage.CSharp)
        {
        }
    }

    public class WFVBScriptProject : WFScriptProject
    {
        public WFVBScriptProject(string name)
            : base(name, ScriptLanguage.VisualBasic)
        {
        }
    }

    public class WFScriptReferencesFolder : WFScriptItem, IScriptReferencesFolder
    {
        private readonly List<IScriptItem> children = new List<IScriptItem>();

        public WFScriptReferencesFolder()
            : base("References", ScriptItemType.ReferencesFolder)
        {
        }

        public IList<IScriptItem> Children
        {
            get { return children; }
        }

        public IEnumerable<IScriptReference> References
        {
            get { return children.OfType<IScriptReference>(); }
        }

        public IScriptReference CreateReference(AssemblyName assembly)
        {
            // Only creates the reference; it is not added to Children, so the caller has to add
            // it.
            return new WFScriptReference(assembly);
        }
    }

    /// <summary>An assembly a script project compiles against.</summary>
    public class WFScriptReference : WFScriptItem, IScriptReference
    {
        public WFScriptReference(AssemblyName assembly)
            : base(assembly.Name, ScriptItemType.Reference)
        {
            Assembly = assembly;
        }

        public AssemblyName Assembly { get; private set; }

        public string FullName
        {
            get { return Assembly.FullName; }
        }

        public Version Version
        {
            get { return Assembly.Version; }
        }
    }

    /// <summary>What the script editor showed of a script activity's folder: expanded items, open documents and the current one, by key.</summary>
    public class WFScriptEditorUIState
    {
        public WFScriptEditorUIState()
        {
            // Both collections start empty and are never replaced, and Reset clears them in place.
            ExpandedStates = new Dictionary<string, bool>();
            OpenedDocuments = new List<string>();
        }

        /// <summary>
        /// These are WFScriptItem keys, so they stay valid only as long as the items keep their
        /// keys, which the serializer preserves.
        /// </summary>
        public string CurrentDocumentKey { get; set; }

        public Dictionary<string, bool> ExpandedStates { get; private set; }

        public List<string> OpenedDocuments { get; private set; }

        public void Reset()
        {
            CurrentDocumentKey = null;
            ExpandedStates.Clear();
            OpenedDocuments.Clear();
        }
    }

    /// <summary>Writes and reads a script activity's folders, editor state and compiler messages in the workflow file.</summary>
    public static class WFScriptSerializer
    {
        /// <summary>The folder element (empty for a null folder), its folders and documents with their keys, then the editor state.</summary>
        public static void WriteActivityScripts(XmlWriter writer, WFScriptFolder folder, WFScriptEditorUIState state, string elementName)
        {
            // A null folder gives an empty element with no Key attribute, which
            // ReadActivityScripts takes to mean no folder.
            XElement element = folder != null ? WriteItems(folder) : new XElement(elementName);
            // The root folder's element is renamed to elementName but keeps its Name and Key
            // attributes and its children.
            element.Name = elementName;
            if (folder != null)
            {
                if (state != null)
                {
                    // A null current document is written as an empty string and read back as null,
                    // and the editor state is written only together with a folder.
                    element.Add(new XElement("UIState", new XAttribute("CurrentDocument", state.CurrentDocumentKey ?? string.Empty),
                        state.ExpandedStates.Select(pair => new XElement("Expanded", new XAttribute("Key", pair.Key), new XAttribute("Value", pair.Value))),
                        state.OpenedDocuments.Select(key => new XElement("Opened", new XAttribute("Key", key)))));
                }
            }
            element.WriteTo(writer);
        }

        private static XElement WriteItems(IScriptItem item)
        {
            WFScript script = item as WFScript;
            if (script != null)
            {
                // A document's code is the element's text, so null code is written, and read back,
                // as an empty string.
                return new XElement("Document", new XAttribute("Name", script.Name), new XAttribute("Key", script.Key),
                    new XAttribute("Language", script.Language), script.Code ?? string.Empty);
            }
            // Any item that is neither a WFScript nor an IScriptFolder makes this cast throw.
            IScriptFolder folder = (IScriptFolder)item;
            return new XElement("Folder", new XAttribute("Name", folder.Name), new XAttribute("Key", folder.Key),
                ((ICompositeScriptItem)folder).Children.Select(WriteItems));
        }

        /// <summary>Reads the element WriteActivityScripts wrote; a null folder (and a null state) for an empty one.</summary>
        public static IScriptFolder ReadActivityScripts(XmlReader reader, string elementName, out WFScriptEditorUIState state)
        {
            state = null;
            // MoveToContent skips whitespace and comments, and ReadFrom then consumes the whole
            // element, leaving the reader just past it.
            reader.MoveToContent();
            XElement element = (XElement)XNode.ReadFrom(reader);
            // A wrong element name throws an XmlException whose message is the expected name.
            if (element.Name.LocalName != elementName)
                throw new XmlException(elementName);
            if (element.Attribute("Key") == null)
                return null;
            XElement ui = element.Element("UIState");
            if (ui != null)
            {
                state = new WFScriptEditorUIState();
                state.CurrentDocumentKey = (string)ui.Attribute("CurrentDocument") == string.Empty ? null : (string)ui.Attribute("CurrentDocument");
                foreach (XElement expanded in ui.Elements("Expanded"))
                    state.ExpandedStates[(string)expanded.Attribute("Key")] = (bool)expanded.Attribute("Value");
                foreach (XElement opened in ui.Elements("Opened"))
                    state.OpenedDocuments.Add((string)opened.Attribute("Key"));
            }
            // The root never has the name Document, so it is always read as a plain
            // WFScriptFolder, even when a common folder was written.
            return (IScriptFolder)ReadItem(element);
        }

        private static IScriptItem ReadItem(XElement element)
        {
            WFScriptItem item;
            if (element.Name.LocalName == "Document")
            {
                // Only the CSharp language name gives a C# script; any other or missing value
                // gives a VB one.
                WFScript script = (string)element.Attribute("Language") == ScriptLanguage.CSharp.ToString() ? (WFScript)new WFCSharpScript((string)element.Attribute("Name")) : new WFVBScript((string)element.Attribute("Name"));
                script.Code = element.Value;
                item = script;
            }
            else
            {
                WFScriptFolder folder = new WFScriptFolder((string)element.Attribute("Name"));
                // Only Folder and Document children are read, so the UIState element is skipped.
                foreach (XElement child in element.Elements().Where(e => e.Name.LocalName == "Folder" || e.Name.LocalName == "Document"))
                    ScriptProjectBuilder.AddItem(folder, ReadItem(child));
                item = folder;
            }
            // Restores the saved key over the new GUID from the constructor, which keeps the
            // editor state's keys valid.
            item.Key = (string)element.Attribute("Key");
            return item;
        }

        public static void WriteScriptCompilerErrors(XmlWriter writer, ScriptCompilerMessage[] errors, string elementName)
        {
            // A null array writes an empty element. Null strings become empty strings, and File
            // and FileName appear only when the message has a file.
            new XElement(elementName, (errors ?? new ScriptCompilerMessage[0]).Select(error => new XElement("Message",
                new XAttribute("Source", error.Source ?? string.Empty), new XAttribute("Number", error.Number ?? string.Empty),
                new XAttribute("Severity", error.Severity), new XAttribute("Description", error.Description ?? string.Empty),
                error.File == null ? null : new XAttribute("File", error.File.Value), error.File == null ? null : new XAttribute("FileName", error.File.DisplayValue),
                new XAttribute("Line", error.Line), new XAttribute("Column", error.Column), new XAttribute("Project", error.Project ?? string.Empty)))).WriteTo(writer);
        }

        /// <summary>The messages WriteScriptCompilerErrors wrote; null when there are none.</summary>
        public static ScriptCompilerMessage[] ReadScriptCompilerErrors(XmlReader reader, string elementName)
        {
            reader.MoveToContent();
            XElement element = (XElement)XNode.ReadFrom(reader);
            if (element.Name.LocalName != elementName)
                throw new XmlException(elementName);
            // Severity is parsed from the enum name that was written out. Null text attributes
            // come back as empty strings, and a message has a file only when its File attribute
            // exists.
            ScriptCompilerMessage[] errors = element.Elements("Message").Select(message => new ScriptCompilerMessage((string)message.Attribute("Source"),
                (string)message.Attribute("Number"), (ScriptErrorSeverity)Enum.Parse(typeof(ScriptErrorSeverity), (string)message.Attribute("Severity")),
                (string)message.Attribute("Description"), message.Attribute("File") == null ? null : new Display<string>((string)message.Attribute("File"), (string)message.Attribute("FileName")),
                (int)message.Attribute("Line"), (int)message.Attribute("Column"), (string)message.Attribute("Project"))).ToArray();
            // An empty element gives null, so both a null array and an empty array that were
            // written out read back as null.
            return errors.Length == 0 ? null : errors;
        }
    }
}
