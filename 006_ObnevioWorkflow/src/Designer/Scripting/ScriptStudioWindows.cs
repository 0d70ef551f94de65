using System.Collections.Generic;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Designer.Scripting
{
    /// <summary>The script studio's window that lists the values test runs watched.</summary>
    public interface IScriptWatchWindow : Obnevio.UI.IBackendItem
    {
        void AddRun(WatchItemRun run);
    }

    /// <summary>The script studio's window of the tokens a script activity registers.</summary>
    public interface IScriptTokensWindow : Obnevio.UI.IBackendItem
    {
        IEnumerable<ScriptToken> Tokens { get; set; }

        void SetContext(IWFScriptActivity currentProxy, IEnumerable<Token> availableTokens);

        /// <summary>Adds the tokens the scripts set that are not registered yet, and drops unlocked ones they no longer set.</summary>
        void AutoDetectTokens();
    }

    /// <summary>The script studio's window of the tokens a script may use; a token chosen goes into the current document.</summary>
    public interface IScriptTokenPickerWindow : Obnevio.UI.IBackendItem
    {
        void SetContext(IActivityProxyEx currentProxy, IEnumerable<Token> availableTokens);
    }
}
