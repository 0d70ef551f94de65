/*
 * Customizes the workflow designer's script tree and script UI processor. The explorer sorts
 * WFScriptCommonFolder ahead of other items of the same type. The processor passes item adds,
 * moves, removals, renames and some updates to the base class and then marks the active
 * WFScriptEditor as modified. ShowEditor reads that modified state to flag the workflow as
 * changed.
 */
using System.Windows.Forms;
using Obnevio.Workflow.UI;
using Obnevio.UI;
using Obnevio.Project.Script.UI;
using Obnevio.Project.Script;

namespace Obnevio.Workflow.Designer.Scripting
{
    #region WFScriptProjectExplorer (TreeView)
    public class WFScriptProjectExplorer : ScriptProjectExplorer
    {
        #region Overrides
        /// <summary>
        /// x is checked first, so when both items are common folders the result is -1.
        /// </summary>
        protected override int CompareScriptItemsOfSameType(IScriptItem x, IScriptItem y)
        {
            if (x is WFScriptCommonFolder)
            {
                return -1;
            }
            if (y is WFScriptCommonFolder)
            {
                return 1;
            }
            return base.CompareScriptItemsOfSameType(x, y);
        }

        protected override void OnAfterCollapse(TreeViewEventArgs e)
        {
            base.OnAfterCollapse(e);
        }

        protected override void OnAfterExpand(TreeViewEventArgs e)
        {
            base.OnAfterExpand(e);
        }

        #endregion

    }//end class WFScriptProjectExplorer
    #endregion

    #region WFScriptUIProcessor
    public class WFScriptUIProcessor : ScriptUIProcessor
    {
        public WFScriptUIProcessor(IScriptProcessor processor)
            : base(processor)
        {
        }

        #region Overrides
        protected override void OnItemAdded(Project.Script.IScriptItem item)
        {
            base.OnItemAdded(item);
            MarkEditorModified();
        }

        protected override void OnItemMoved(Project.Script.IScriptItem item, Project.Script.ICompositeScriptItem previousParent)
        {
            base.OnItemMoved(item, previousParent);
            MarkEditorModified();
        }

        protected override void OnItemRemoved(IScriptItem item)
        {
            base.OnItemRemoved(item);
            MarkEditorModified();
        }

        protected override void OnItemRenamed(IScriptItem item)
        {
            base.OnItemRenamed(item);
            MarkEditorModified();
        }

        protected override void OnItemUpdated(IScriptItem item, string reason)
        {
            base.OnItemUpdated(item, reason);
            // Only the reasons CodeChanged and EnabledChanged count as edits; any other update
            // reason leaves the editor unmodified.
            if (reason == "CodeChanged" || reason == "EnabledChanged")
            {
                MarkEditorModified();
            }
        }
        #endregion

        #region Private Tasks
        private void MarkEditorModified()
        {
            // Has no effect when the active editor is missing or is some other editor type.
            if (ScriptManager.Instance.ScriptEditor is WFScriptEditor)
            {
                ((WFScriptEditor)ScriptManager.Instance.ScriptEditor).MarkModified();
            }
        }
        #endregion
    }
    #endregion

}
