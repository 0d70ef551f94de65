/*
 * Fills a command key map with the designer's default shortcuts by pairing command path strings
 * with Windows Forms key values. The flowchart shortcut is added only when the current settings
 * enable flowcharts.
 */
using System.Windows.Forms;
using Obnevio.Project.CommandManager;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Designer.UI
{
   public class WFDefaultKeys
    {
        /// <summary>
        /// Virtual, so a subclass can override it to replace or extend the defaults. The bindings
        /// are written one after another into keyMap. A null keyMap throws at the first AssignKey
        /// call.
        /// </summary>
        public virtual void Assign(CommandKeyMap keyMap)
        {
            keyMap.AssignKey("File.New.ObnevioWorkflow", (Keys.N | Keys.Control));
            // The check reads WFSettings.Current each time Assign runs. When flowcharts are off,
            // Ctrl+Shift+N stays unassigned here.
            if(WFSettings.Current.EnableFlowcharts)
                keyMap.AssignKey("File.New.ObnevioFlowchart", (Keys.N | Keys.Control | Keys.Shift));
            keyMap.AssignKey("File.Open", (Keys.O | Keys.Control));
            // Ctrl+Shift+O is kept apart from plain Ctrl+O (File.Open) only by the Shift modifier;
            // the same holds for other letter pairs below.
            keyMap.AssignKey("File.OpenPublishedWorkflows", (Keys.O| Keys.Control | Keys.Shift));
            keyMap.AssignKey("File.Save", (Keys.S | Keys.Control));
            keyMap.AssignKey("File.SaveAll", (Keys.S | Keys.Control | Keys.Shift));
            keyMap.AssignKey("File.Print.Print", (Keys.P | Keys.Control));
            keyMap.AssignKey("Edit.Undo", (Keys.Z | Keys.Control));
            keyMap.AssignKey("Edit.Redo", (Keys.Y | Keys.Control));
            keyMap.AssignKey("Edit.Cut", (Keys.X | Keys.Control));
            keyMap.AssignKey("Edit.Copy", (Keys.C | Keys.Control));
            keyMap.AssignKey("Edit.Paste", (Keys.V | Keys.Control));
            keyMap.AssignKey("Edit.Delete", (Keys.Delete));
            keyMap.AssignKey("Edit.SelectAll", (Keys.A | Keys.Control));
            keyMap.AssignKey("Edit.Enable", (Keys.D | Keys.Control | Keys.Alt));
            // The ORed flags form one key code: LButton 1 | ShiftKey 16 | Space 32 = 49, which is
            // the digit 1 key. That makes this Ctrl+1, and the lines below use the same method.
            keyMap.AssignKey("View.Tracking", (Keys.LButton | Keys.ShiftKey | Keys.Space | Keys.Control));
            keyMap.AssignKey("View.SearchToolbox", (Keys.LButton | Keys.ShiftKey | Keys.Space | Keys.Shift | Keys.Control));
            keyMap.AssignKey("View.InstanceDetails", (Keys.RButton | Keys.ShiftKey | Keys.Space | Keys.Control));
            keyMap.AssignKey("View.ActivityToolbox", (Keys.LButton | Keys.RButton | Keys.ShiftKey | Keys.Space | Keys.Control));
            keyMap.AssignKey("View.Properties", (Keys.MButton | Keys.ShiftKey | Keys.Space | Keys.Control));
            keyMap.AssignKey("View.ErrorLog", (Keys.LButton | Keys.MButton | Keys.ShiftKey | Keys.Space | Keys.Control));
            keyMap.AssignKey("View.Minimap", (Keys.RButton | Keys.MButton | Keys.ShiftKey | Keys.Space | Keys.Control));
            keyMap.AssignKey("View.RuleManager", (Keys.LButton | Keys.RButton | Keys.MButton | Keys.ShiftKey | Keys.Space | Keys.Control));
            keyMap.AssignKey("Edit.FindReplace", (Keys.F | Keys.Control));
            keyMap.AssignKey("View.SwitchMode", (Keys.Oemtilde | Keys.Control));
            keyMap.AssignKey("View.FullScreenMode", (Keys.F11));
            keyMap.AssignKey("View.Refresh", (Keys.F5));
            keyMap.AssignKey("View.UseCompactLayout", (Keys.C | Keys.Control | Keys.Shift));
            keyMap.AssignKey("View.UsePanTool", (Keys.P | Keys.Control | Keys.Shift));
            keyMap.AssignKey("View.UseSelectionTool", (Keys.I | Keys.Control | Keys.Shift));
            keyMap.AssignKey("View.ToggleNextCategory", (Keys.OemQuotes | Keys.Control));
            keyMap.AssignKey("Workflow.Download", (Keys.D | Keys.Control));
            keyMap.AssignKey("Workflow.Delete", (Keys.RButton | Keys.MButton | Keys.Back | Keys.Space | Keys.Control));
            keyMap.AssignKey("Workflow.Publish.Normal", (Keys.W | Keys.Control));
            keyMap.AssignKey("Workflow.Publish.Wizard", (Keys.W | Keys.Control | Keys.Shift));
            keyMap.AssignKey("Workflow.DeleteTemplate", (Keys.RButton | Keys.MButton | Keys.Back | Keys.Space | Keys.Control | Keys.Shift));
            keyMap.AssignKey("Workflow.Export", (Keys.E | Keys.Control | Keys.Shift));
            keyMap.AssignKey("Workflow.ExportWithRules", (Keys.E | Keys.Control));
            keyMap.AssignKey("Workflow.ImportWithRules", (Keys.I | Keys.Control));
            keyMap.AssignKey("Workflow.Validate", (Keys.L | Keys.Control));
            keyMap.AssignKey("Workflow.RunWorkflows.RunCurrentWorkflowAgain", (Keys.F4));
            // Plain F4 reruns the current workflow, and Ctrl+F4 runs it.
            keyMap.AssignKey("Workflow.RunWorkflows.RunCurrentWorkflow", (Keys.F4 | Keys.Control));
            keyMap.AssignKey("Workflow.Control.Terminate", (Keys.T | Keys.Control | Keys.Alt));
            keyMap.AssignKey("Workflow.Control.Complete", (Keys.C | Keys.Control | Keys.Alt));
            keyMap.AssignKey("Tools.Options", (Keys.F10));
            keyMap.AssignKey("Context.Properties", (Keys.F6));
            keyMap.AssignKey("View.ZoomIn", (Keys.Add | Keys.Control));
            keyMap.AssignKey("View.ZoomOut", (Keys.Subtract | Keys.Control));
            // The command is assigned again with 1|2|8|16|32|F17 128 = 187, the main-keyboard plus
            // key (OemPlus). This gives Ctrl and that plus key, next to the keypad Add binding
            // above. The extra false argument is passed through to AssignKey.
            keyMap.AssignKey("View.ZoomIn", (Keys.LButton | Keys.RButton | Keys.Back | Keys.ShiftKey | Keys.Space | Keys.F17 | Keys.Control), false);
            // 1|4|8|16|32|128 = 189 is the main-keyboard minus key (OemMinus), which pairs with
            // the keypad Subtract binding.
            keyMap.AssignKey("View.ZoomOut", (Keys.LButton | Keys.MButton | Keys.Back | Keys.ShiftKey | Keys.Space | Keys.F17 | Keys.Control), false);
            keyMap.AssignKey("Edit.Rename", (Keys.F2));
            keyMap.AssignKey("HotKey.Escape", (Keys.Escape));
            keyMap.AssignKey("HotKey.Toolbox", (Keys.Insert));
            // Pause, without a modifier, opens the test dialog command.
            keyMap.AssignKey("Debug.TestDialog", (Keys.Pause));
        }
    }
}
