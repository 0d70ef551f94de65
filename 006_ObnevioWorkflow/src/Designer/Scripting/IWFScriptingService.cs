using System.Collections.Generic;
using Obnevio.ComponentModel;
using Obnevio.Project.Script;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Designer.Scripting
{
    /// <summary>The designer's script editor, as the canvas offers it to a script activity's edit control.</summary>
    public interface IWFScriptingService
    {
        void ShowEditor(IWFScriptActivity activity, string documentToOpenKey, out ScriptCompilerMessage[] compilerMessages);
    }

    /// <summary>An activity whose scripts the script editor edits.</summary>
    public interface IWFScriptActivity : IActivityProxyEx
    {
        ScriptLanguage Language { get; }

        LanguageSet<IScriptFolder> ScriptFolders { get; }

        LanguageSet<WFScriptEditorUIState> ScriptFoldersUIStates { get; set; }

        IEnumerable<ScriptToken> ScriptTokens { get; set; }

        IWFScriptRunner CreateScriptRunner();

        void RecordCompilerValidationErrors(ScriptCompilerMessage[] errors);
    }
}
