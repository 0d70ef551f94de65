/*
 * Supporting handlers for the import wizard form. They give the rename grids keyboard shortcuts
 * and move between wizard pages, skipping pages whose Show flags are off and warning before
 * leaving the workflow pages when many workflows are set to activate. They also build small rule
 * icons once and cache them, show help and release resources. The handlers share form state:
 * somethingChanged for the Escape prompt, importer for the activation count, helpTopic for help,
 * and static image fields that all instances share.
 */
using System;
using Obnevio.UI;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
using Obnevio.UI.Wizard;
using Obnevio.Project;
using Obnevio.Workflow.Designer.UI;
using Obnevio.Workflow.Designer.Wfi;
using Obnevio.Workflow.Common;
using Obnevio.Workflow.BusinessProcess;
using Obnevio.Workflow.Connection;
using Obnevio.Project.TabbedUI;


namespace Obnevio.Workflow.Designer.UI
{
    /// <summary>
    /// The import wizard that steps you through importing the project and resolving issues with
    /// name conflicts, etc..
    /// </summary>
    public partial class WorkflowImportWizard : Form
    {
        #region UI Events, Helpers, and miscellaneous


        #region Keystrokes
        /// <summary>
        /// Ctrl+A selects every cell of the grid that raised the event, and Ctrl+N moves to the
        /// next row whose name is invalid, wrapping to the top; each row's Tag must be an
        /// ImportName or the cast throws.
        /// </summary>
        private void HandleRenameKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Control)
            {
                // ctrl+a
                if (e.KeyCode == Keys.A)
                {
                    ((DataGridView)sender).SelectAll();
                }
                // ctrl+n
                else if (e.KeyCode == Keys.N)
                {
                    DataGridView grid = ((DataGridView)sender);
                    // With no current row the search starts as if row 0 were current.
                    int currentRow = (grid.CurrentRow == null ? 0 : grid.CurrentRow.Index);

                    // find the next bad row after our current row, rotating to the top if we have to
                    int nextBadRow = -1;
                    // Example: with five rows and current row 2, rows 3 and 4 are checked first,
                    // then rows 0 and 1; the current row is examined in neither pass.
                    for (int iGridRows = currentRow + 1; iGridRows < grid.Rows.Count; iGridRows++)
                    {
                        ImportName name = (ImportName)grid.Rows[iGridRows].Tag;
                        if (!name.IsValid)
                        {
                            nextBadRow = iGridRows;
                            break;
                        }
                    }

                    // check top down if we still didn't get a proper spot
                    if (nextBadRow == -1)
                    {
                        for (int iGridRows = 0; iGridRows < currentRow; iGridRows++)
                        {
                            ImportName name = (ImportName)grid.Rows[iGridRows].Tag;
                            if (!name.IsValid)
                            {
                                nextBadRow = iGridRows;
                                break;
                            }
                        }
                    }

                    // When no invalid row exists the current cell stays where it is.
                    if (nextBadRow != -1)
                    {
                        // Each grid keeps its new-name text in a different column, so the target
                        // column is chosen by which grid sent the key; any other grid is left
                        // unchanged.
                        if (sender == uxRuleNamesGrid)
                        {
                            grid.CurrentCell = grid[uxRuleNewNames.Index, nextBadRow];
                        }
                        else if (sender == uxUnconflictingWorkflowsGrid)
                        {
                            grid.CurrentCell = grid[uxWorkflowNewNames.Index, nextBadRow];
                        }
                        else if (sender == uxConflictingWorkflowsGrid)
                        {
                            grid.CurrentCell = grid[uxConflictingWorkflowNewNames.Index, nextBadRow];
                        }
                    }
                }
            }
        }
        #endregion

        #region Misc GUI methods
        /// <summary>
        /// Returns true as soon as a second true value is seen, for example (false, true, true)
        /// gives true at the third value; an empty list or a single true gives false.
        /// </summary>
        private bool AreMultipleTrue(params bool[] bools)
        {
            bool foundTrue = false;
            foreach (bool b in bools)
            {
                if (b)
                {
                    if (foundTrue)
                        return true;

                    foundTrue = true;

                }
            }

            return false;
        }

        /// <summary>
        /// Escape after changes asks for confirmation; returning true consumes the key so the
        /// dialog stays open unless the answer is Yes, otherwise base processing handles Escape as
        /// usual.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Escape && somethingChanged)
            {
                if (RtlMessageBox.Show(this, Resources.Import_CancelPromptText,
                    Project.BaseProject.Name, MessageBoxButtons.YesNo) != DialogResult.Yes)
                {
                    return true;
                }
            }

            return base.ProcessDialogKey(keyData);
        }


        protected override void OnShown(EventArgs e)
        {
            uxRefObjAuthObjPassCol.PasswordColumn = true;

            base.OnShown(e);
        }

        /// <summary>
        /// Commits a dirty cell at once, so edits such as checkbox toggles raise value-change
        /// handling immediately instead of only when the cell is left.
        /// </summary>
        private void OnCellDirtyStateChanged(object sender, EventArgs e)
        {
            DataGridView grid = sender as DataGridView;
            if (grid != null && grid.IsCurrentCellDirty)
            {
                grid.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }

        /// <summary>
        /// Sorting can move the selected row out of view, so the grid scrolls to make the current
        /// cell the first one displayed.
        /// </summary>
        private void HandleGridSorted(object sender, EventArgs e)
        {
            DataGridViewCell currentCell = ((DataGridView)sender).CurrentCell;
            if (currentCell != null)
            {
                ((DataGridView)sender).FirstDisplayedCell = currentCell;
            }
        }
        #endregion

        #region Wizard presses to move between pages
        private void HandleSelectPreviousPage(object sender, PageEventArgs e)
        {
            HandleSelectNewPage(e, -1);
        }

        private void HandleSelectNextPage(object sender, PageEventArgs e)
        {
            HandleSelectNewPage(e, +1);
        }

        /// <summary>
        /// Picks the target page by stepping in the given direction until it reaches a page whose
        /// Show flag is set. The loop only tests interior pages, so the first and last pages are
        /// always accepted. It assumes a page exists one step in that direction.
        /// </summary>
        private void HandleSelectNewPage(PageEventArgs e, int direction)
        {
            // Captured before e.Page is changed, since it describes the page being left.
            bool WasEnabling = IsWorkflowPage(uxWizard.Page);

            // find the first page in our direction that should be enabled
            int newPageIndex = uxWizard.PageIndex + direction;
            WizardPage newPage = uxWizard.Pages[newPageIndex];

            // keep going in our direction until we've fallen off either end or found an enabled page
            while (newPageIndex > 0 && newPageIndex < uxWizard.Pages.Count - 1)
            {
                // Example: moving forward from index 1 with the page at index 2 hidden and the one
                // at index 3 shown stops at 3.
                if ((newPage == uxProfilePage && ShowConnectionProfilesPage)
                    || (newPage == uxUnconflictingWorkflowsPage && ShowNonConflictingWorkflowsPage)
                    || (newPage == uxConflictingWorkflowsPage && ShowConflictingWorkflowsPage)
                    || (newPage == uxRulesPage && ShowRulesPage)
                    || (newPage == uxAttachmentsPage && ShowAttachmentsPage)
                    || (newPage == uxPasswordPage && ShowReferencedObjectAuthenticationPage))
                    break;

                newPageIndex += direction;
                newPage = uxWizard.Pages[newPageIndex];
            }

            // if we're going forward to a page where we're not going to actually activate anything,
            // and there's a lot of stuff to be activated, warn the user
            if (direction == 1 && WasEnabling && !IsWorkflowPage(newPage))
            {
                int numWorkflows = 0;
                foreach (ImportWorkflowName workflow in importer.GetWorkflowNames())
                {
                    if (workflow.PublishAction == ImportAction.Activate)
                        numWorkflows++;
                }
                if (numWorkflows > PreviewWorkflowsMaxBeforeWarning)
                {
                    string message;
                    // Two thresholds: above PreviewWorkflowsMaxBeforeWarning a warning appears,
                    // and above PreviewWorkflowsMax a stronger message is used; the count fills
                    // the message's format placeholder.
                    if (numWorkflows > PreviewWorkflowsMax)
                        message = Resources.PreviewingFarTooManyItemsWarning;
                    else
                        message = Resources.PreviewingManyItemsWarning;

                    if (RtlMessageBox.Show(DUIManager.Instance.Form, string.Format(message, numWorkflows), "Workflow Designer", MessageBoxButtons.OKCancel)
                        == DialogResult.Cancel)
                    {
                        // Cancel stops the move, though e.Page is still assigned below.
                        e.Cancel = true;
                    }
                }

            }
            e.Page = uxWizard.Pages[newPageIndex];
        }

        private bool IsWorkflowPage(WizardPage page)
        {
            return (page == uxConflictingWorkflowsPage || page == uxUnconflictingWorkflowsPage);
        }
        #endregion

        #endregion

        #region Accessors
        /// <summary>
        /// The bitmap is built once and cached in a static field for every wizard instance; the
        /// temporary 16x16 icon is disposed after conversion, while the bitmap is kept.
        /// </summary>
        public static Image ScheduledRuleImage
        {
            get
            {
                if (scheduleImage == null)
                {
                    using (Icon icon = new Icon(Resources.Schedule, 16, 16))
                    {
                        scheduleImage = icon.ToBitmap();
                    }
                }
                return scheduleImage;
            }
        }

        /// <summary>
        /// Same build-once caching as ScheduledRuleImage, using the rule icon.
        /// </summary>
        public static Image RuleImage
        {
            get
            {
                if (ruleImage == null)
                {
                    using (Icon icon = new Icon(Resources.Rule, 16, 16))
                    {
                        ruleImage = icon.ToBitmap();
                    }
                }
                return ruleImage;
            }
        }

        /// <summary>
        /// Same build-once caching, made from the business process icon.
        /// </summary>
        public static Image ClientRuleImage
        {
            get
            {
                if (clientRuleImage == null)
                {
                    using (Icon icon = new Icon(CommonWorkflowIcons.BusinessProcessIcon, 16, 16))
                    {
                        clientRuleImage = icon.ToBitmap();
                    }
                }
                return clientRuleImage;
            }
        }

        #endregion

        #region Help
        /// <summary>
        /// Marks the request handled and opens help as keyboard-sourced, such as from F1, before
        /// the base handler runs.
        /// </summary>
        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            hevent.Handled = true;
            ShowHelp(false);
            base.OnHelpRequested(hevent);
        }

        /// <summary>
        /// The title-bar help button reports its source as HelpButton.
        /// </summary>
        private void importWizard_HelpButtonClicked(object sender, EventArgs e)
        {
            ShowHelp(true);
        }

        /// <summary>
        /// Both paths open the same help topic; only the reported event source differs.
        /// </summary>
        private void ShowHelp(bool fromButton)
        {
            LfHelpProvider.ShowHelp(this, HelpNavigator.Topic, helpTopic, true, fromButton ? HelpEventSource.HelpButton : HelpEventSource.Keyboard);
        }
        #endregion

        #region Disposing
        /// <summary>
        /// Unregisters from the help provider on every call, whatever the value of disposing;
        /// components are released only during explicit disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            LfHelpProvider.UnregisterControl(this);
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
    }
}
