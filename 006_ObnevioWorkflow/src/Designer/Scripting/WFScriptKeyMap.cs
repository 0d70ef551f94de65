/*
 * Binds Ctrl+T, Ctrl+R and Ctrl+W to the token picker, token registration and watch window
 * commands, then adds the standard script bindings from the base key map.
 */
using Obnevio.Project;
using Obnevio.Project.CommandManager;
using Obnevio.Project.Script.UI;
using Obnevio.Workflow.UI;
using System.Windows.Forms;

namespace Obnevio.Workflow.Designer.Scripting
{
    public sealed class WFScriptKeyMap : ScriptKeyMap
    {
        /// <summary>
        /// The initializer passes the form's AllowTesting here, or true when the form is not an
        /// IScriptEditor.
        /// </summary>
        public WFScriptKeyMap(bool allowTesting) : base(allowTesting) { }

        public override void Assign(CommandKeyMap keyMap)
        {
            keyMap.AssignKey("View.TokenPicker", Keys.T | Keys.Control);
            keyMap.AssignKey("View.TokenRegistrationWindow", Keys.R | Keys.Control);
            keyMap.AssignKey("View.WatchWindow", Keys.W | Keys.Control);
            base.Assign(keyMap);
        }
    }
}
