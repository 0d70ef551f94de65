/*
 * Manages workflow script documents and ties each script's namespace declaration to the root-level
 * folder it sits under. A script in the Common folder gets "WorkflowActivity.Scripting", and any
 * other folder gives "WorkflowActivity.Scripting.<folder>", with the C# or VB keyword. New
 * documents receive default code with that namespace. Imported code has its declaration rewritten,
 * or the import is refused when it has none. Moves and copies across root folders rewrite the
 * declaration in each affected document and reopen any open editor. GetReadOnlyRegions locks the
 * declaration in the editor. Import sets the importing and fileBeingImported fields, which
 * OnBeforeCreateDocument reads.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Obnevio.Project.Script.UI;
using Obnevio.Project.Script.ComponentModel.Dom;
using Obnevio.Project.Script;
using Obnevio.Workflow.Designer.UI;
using Obnevio.ComponentModel;

namespace Obnevio.Workflow.Designer.Scripting
{
    public class WFScriptDocumentManager : ScriptStudioDocumentManager
    {
        public override void Open(IScriptDocument document)
        {
            base.Open(document);

            // Make sure the editor gets recolored.
            System.Windows.Forms.Control control = GetDocumentEditor(document) as System.Windows.Forms.Control;
            control.Visible = false;
            control.Visible = true;
        }

        public override void Save(IScriptDocument document)
        {
            // After the base save, the active editor is flagged as saved, but only when it is a
            // WFScriptEditor.
            base.Save(document);
            if (ScriptManager.Instance.ScriptEditor is WFScriptEditor)
                ((WFScriptEditor)ScriptManager.Instance.ScriptEditor).ScriptHasSaved = true;
        }

        /// <summary>
        /// True only for the length of a base.Import call, so that OnBeforeCreateDocument rewrites
        /// the namespace of code it creates during that call.
        /// </summary>
        bool importing;
        string fileBeingImported;
        public override IScriptDocument Import(ICompositeScriptItem parent, ScriptTemplate template, string sourceFile)
        {
            importing = true;
            fileBeingImported = sourceFile;
            var doc = base.Import(parent, template, sourceFile);
            fileBeingImported = null;
            importing = false;
            return doc;
        }

        public override void OnDocumentMoved(IScriptDocument document, ICompositeScriptItem previousParent)
        {
            base.OnDocumentMoved(document, previousParent);
            UpdateNamespace(document, previousParent);
        }

        public override void OnDocumentCopied(IScriptDocument source, IScriptDocument copy)
        {
            base.OnDocumentCopied(source, copy);
            // The source's parent counts as the copy's previous location, so a copy placed under a
            // different root folder gets the new namespace.
            UpdateNamespace(copy, source.Parent);
        }

        public override void OnFolderMoved(IScriptFolder folder, ICompositeScriptItem previousParent)
        {
            base.OnFolderMoved(folder, previousParent);
            UpdateNamespace(folder, previousParent);
        }

        public override void OnFolderCopied(IScriptFolder source, IScriptFolder copy)
        {
            base.OnFolderCopied(source, copy);
            // As with documents, a folder copy is compared against the source folder's parent.
            UpdateNamespace(copy, source.Parent);
        }

        protected override bool OnBeforeCreateDocument(DocumentCreationOptions options)
        {
            // The base result is ignored. Only a missing namespace during an import makes this
            // method return false, which stops the document from being created.
            base.OnBeforeCreateDocument(options);

            if (string.IsNullOrEmpty(options.Code))
            {
                // Any template type other than WFCSharpScript is treated as Visual Basic.
                ScriptLanguage scriptLanguage = options.ScriptTemplate.Type == typeof(WFCSharpScript)
                    ? ScriptLanguage.CSharp
                    : ScriptLanguage.VisualBasic;
                //Get root level folder name
                string folderName = GetRootLevelFolderName(options.Parent);

                options.Code = WFScript.GenerateDefaultCode(options.Name, folderName, string.Empty, scriptLanguage);
            }


            //Modify code sample if we are importing
            if (importing)
            {
                ScriptLanguage scriptLanguage = options.ScriptTemplate.Type == typeof(WFCSharpScript)
                    ? ScriptLanguage.CSharp
                    : ScriptLanguage.VisualBasic;
                string namespaceString = scriptLanguage == ScriptLanguage.CSharp ? "namespace " : "Namespace ";
                // The ordinal, case-sensitive search finds only the first "namespace " (C#) or
                // "Namespace " (VB) in the imported code.
                int namespaceIndex = options.Code.IndexOf(namespaceString, StringComparison.Ordinal);
                if (namespaceIndex >= 0)
                {
                    namespaceIndex += namespaceString.Length;
                    // Takes the rest of the code after the keyword, so the namespace line may end
                    // with any line break, or be the last line.
                    string suffix = options.Code.Substring(namespaceIndex);

                    // For example, with code "namespace Foo.Bar\r\n{", the keyword gives index 10
                    // and the suffix is "Foo.Bar\r\n{". GetEndIndexOfWord returns 7, so
                    // endOfWordIndex is 17. The index goes back to 0, and the declaration is
                    // "namespace Foo.Bar".
                    int endOfWordIndex = namespaceIndex + GetEndIndexOfWord(suffix);
                    //Subtract the word we're looking for to get the old namespace declaration.
                    namespaceIndex = namespaceIndex - namespaceString.Length;
                    string namespaceDeclaration = options.Code.Substring(namespaceIndex, endOfWordIndex - namespaceIndex);

                    //Get root level folder name
                    string folderName = GetRootLevelFolderName(options.Parent);

                    string newNamespaceDeclaration = GetNamespace(folderName, scriptLanguage);
                    if (namespaceDeclaration != newNamespaceDeclaration)
                    {
                        // Replace swaps every occurrence of the old declaration text in the code,
                        // not just the first one.
                        options.Code = options.Code.Replace(namespaceDeclaration, newNamespaceDeclaration);
                    }
                }
                else
                {
                    // The error names the imported file, and returning false stops the document
                    // from being created.
                    Project.Script.UI.ScriptManager.Instance.ErrorList.ReportError(Resources.ScriptEditor_ErrorSource_Application, ScriptErrorSeverity.Error, string.Format(Resources.ScriptEditor_ImportFailedDueToMissingNamespace, fileBeingImported));
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Pass a a string that begins with a word and has other stuff after it.
        /// Returns the end index of that first word, plus the length of a single character.
        /// </summary>
        private int GetEndIndexOfWord(string wordPlusStuff)
        {
            bool startLooking = false;
            for (int i = 0; i < wordPlusStuff.Length; i++)
            {
                if (char.IsWhiteSpace(wordPlusStuff[i]))
                {
                    if (startLooking)
                        return i;
                }
                else
                    startLooking = true;
            }
            return -1;
        }

        /// <summary>
        /// Runs only when the parent changes and the root folder name differs; the namespace
        /// declaration derived from the old root folder is swapped for the one from the new root.
        /// Code without that declaration (its namespace no longer matches the old root folder) is
        /// left as it is, as GetReadOnlyRegions leaves it.
        /// </summary>
        private void UpdateNamespace(IScriptDocument document, ICompositeScriptItem previousParent)
        {
            if (document.Parent != previousParent)
            {
                string oldRootFolderName = GetRootLevelFolderName(previousParent);
                string newRootFolderName = GetRootLevelFolderName(document);

                if (oldRootFolderName != newRootFolderName)
                {
                    //Modify namespace
                    string namespaceString = GetNamespace(oldRootFolderName, document);
                    string newNamespaceString = GetNamespace(newRootFolderName, document);
                    // Only the first match is spliced out below, using the declaration derived
                    // from the old root folder and document type.
                    int namespaceIndex = document.Code.IndexOf(namespaceString);
                    if (namespaceIndex >= 0)
                        document.Code = document.Code.Substring(0, namespaceIndex) + newNamespaceString + document.Code.Remove(0, namespaceIndex + namespaceString.Length);

                    // Closing and reopening rebuilds an open editor from the rewritten code and
                    // runs the recolor step in Open again.
                    if (OpenDocuments.Contains(document))
                    {
                        Close(document);
                        Open(document);
                    }
                }
            }
        }

        /// <summary>
        /// Gathers the documents of the moved or copied folder and of all its nested subfolders,
        /// using a stack in place of recursion. It then rewrites each document as the document
        /// overload does.
        /// </summary>
        private void UpdateNamespace(IScriptFolder folder, ICompositeScriptItem previousParent)
        {
            if (folder.Parent != previousParent)
            {
                string oldRootFolderName = GetRootLevelFolderName(previousParent);
                string newRootFolderName = GetRootLevelFolderName(folder);

                if (oldRootFolderName != newRootFolderName)
                {
                    //Grab all the documents for this folder and all it's sub folders.
                    var allDocsInFolderAndSubFolders = new List<IScriptDocument>();

                    var folderStack = new Stack<IScriptFolder>();
                    folderStack.Push(folder);

                    while (folderStack.Count > 0)
                    {
                        var currentFolder = folderStack.Pop();
                        allDocsInFolderAndSubFolders.AddRange(currentFolder.Documents);
                        foreach (var childFolder in currentFolder.Folders)
                        {
                            folderStack.Push(childFolder);
                        }
                    }

                    // The open-document list is read once, before any document is closed and
                    // reopened.
                    var openDocuments = OpenDocuments;

                    foreach (IScriptDocument document in allDocsInFolderAndSubFolders)
                    {
                        //Modify namespace
                        string namespaceString = GetNamespace(oldRootFolderName, document);
                        string newNamespaceString = GetNamespace(newRootFolderName, document);
                        int namespaceIndex = document.Code.IndexOf(namespaceString);
                        if (namespaceIndex >= 0)
                            document.Code = document.Code.Substring(0, namespaceIndex) + newNamespaceString + document.Code.Remove(0, namespaceIndex + namespaceString.Length);

                        if (openDocuments.Contains(document))
                        {
                            Close(document);
                            Open(document);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Marks the root-folder namespace declaration as a single read-only region called
        /// "Namespace". The region covers the declaration text only, not the namespace body. Null
        /// is returned when the expected declaration is absent, so the whole document stays
        /// editable.
        /// </summary>
        protected override System.Tuple<string, int, int>[] GetReadOnlyRegions(IScriptDocumentEditor editor)
        {
            IScriptDocument document = editor.Document;
            string folderName = GetRootLevelFolderName(document);
            string namespaceString = GetNamespace(folderName, document);
            // CRLF is folded to LF before searching, so each line break counts as one character in
            // the offset. For example, "using X;\r\nnamespace …" gives 9, not 10.
            int namespaceIndex = editor.Code.Replace(System.Environment.NewLine, "\n").IndexOf(namespaceString);
            int inactiveTextLength = namespaceString.Length;
            if (namespaceIndex < 0)
                return null;
            else
            {
                var tuple = new System.Tuple<string, int, int>("Namespace", namespaceIndex, inactiveTextLength);
                return new Tuple<string, int, int>[] { tuple };
            }

        }

        private string GetRootLevelFolderName(IScriptItem item)
        {
            // A folder or other composite item is its own starting point, while a document starts
            // at its parent. The search climbs to the folder that sits directly under the project.
            // An item under no such folder gives an empty string.
            ICompositeScriptItem parent = item is ICompositeScriptItem ? (ICompositeScriptItem)item : item.Parent;
            while (parent != null)
            {
                //Get root level folder
                if (parent is IScriptFolder && parent.Parent is IScriptProject)
                    return parent.Name;
                parent = parent.Parent;
            }
            return string.Empty;
        }

        private string GetNamespace(string folderName, IScriptDocument document)
        {
            return GetNamespace(folderName, document is WFCSharpScript ? ScriptLanguage.CSharp : ScriptLanguage.VisualBasic);
        }

        private string GetNamespace(string folderName, ScriptLanguage language)
        {
            // A folder whose name matches Resources.ScriptCommonFolder maps to the base namespace
            // with no suffix.
            if (folderName == Resources.ScriptCommonFolder) //Common is shorthand for saying "this file isn't in a folder."
            {
                if (language == ScriptLanguage.CSharp)
                    return "namespace WorkflowActivity.Scripting";
                else
                    return "Namespace WorkflowActivity.Scripting";
            }
            else
            {
                string format = language == ScriptLanguage.CSharp
                    ? "namespace WorkflowActivity.Scripting.{0}"
                    : "Namespace WorkflowActivity.Scripting.{0}";
                // For example, folder "Orders" in C# gives "namespace
                // WorkflowActivity.Scripting.Orders".
                return string.Format(format, folderName);
            }
        }
    }
}
