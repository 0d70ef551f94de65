using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.CSharp;
using Microsoft.VisualBasic;
using Obnevio.ComponentModel;

namespace Obnevio.Project.Script.Runtime
{
    /// <summary>Compiles a script project's documents, with its references, into an assembly named after the project.</summary>
    public static class ScriptCompiler
    {
        /// <summary>The folder, under the temporary folder, that compiled projects go to.</summary>
        public static string BaseDirectory { get; set; }

        /// <summary>The compiler's results; null when the project holds no document.</summary>
        public static CompilerResults Compile(IScriptProject project)
        {
            string[] sources = GetDocuments(project).Select(document => document.Code ?? string.Empty).ToArray();
            if (sources.Length == 0)
                return null;
            string folder = Path.Combine(Path.GetTempPath(), BaseDirectory ?? string.Empty, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            CompilerParameters parameters = new CompilerParameters { OutputAssembly = Path.Combine(folder, project.Name + ".dll"), IncludeDebugInformation = true };
            parameters.ReferencedAssemblies.Add("System.dll");
            foreach (IScriptReference reference in project.ReferencesFolder.References)
                parameters.ReferencedAssemblies.Add(Locate(reference));
            using (CodeDomProvider provider = project.Language == ScriptLanguage.CSharp ? (CodeDomProvider)new CSharpCodeProvider() : new VBCodeProvider())
            {
                // One file per document, named by its place among the project's documents, so that a message's file names its document.
                string[] files = sources.Select((code, index) => Path.Combine(folder, index + "." + provider.FileExtension)).ToArray();
                for (int index = 0; index < files.Length; index++)
                    File.WriteAllText(files[index], sources[index]);
                return provider.CompileAssemblyFromFile(parameters, files);
            }
        }

        /// <summary>The documents under <paramref name="parent"/>, folders' documents in tree order.</summary>
        public static IEnumerable<IScriptDocument> GetDocuments(ICompositeScriptItem parent)
        {
            foreach (IScriptItem item in parent.Children)
            {
                if (item is IScriptDocument)
                    yield return (IScriptDocument)item;
                else if (item is IScriptFolder)
                    foreach (IScriptDocument document in GetDocuments((IScriptFolder)item))
                        yield return document;
            }
        }

        /// <summary>The file of a referenced assembly: where it loads from, else its file name for the compiler to look up.</summary>
        private static string Locate(IScriptReference reference)
        {
            AssemblyName name = new AssemblyName(reference.FullName);
            try
            {
                return Assembly.Load(name).Location;
            }
            catch (IOException)
            {
                return name.Name + ".dll";
            }
        }
    }
}
