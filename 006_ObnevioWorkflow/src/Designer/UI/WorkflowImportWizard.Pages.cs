/*
 * Lets the user decide, page by page, how the contents of an import file are brought onto the
 * server: which of this machine's connection profiles replace the file's profiles, and, for each
 * workflow and starting rule, an import action and possibly a new name. Every page rebuilds its
 * grid from the importer when it is shown. Edits write straight into the importer's name objects,
 * which are kept on the rows. While code fills cells, the initializingNames flag keeps the change
 * handlers from reacting. After every change, RefreshNames enables Next only when every row of the
 * grid is valid. The Show*Page properties tell from the importer's contents which pages apply.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Obnevio.Connection;
using Obnevio.Workflow.Designer.Wfi;

namespace Obnevio.Workflow.Designer.UI
{
    /// <summary>
    /// The wizard's controls and the code of its profile, workflow and rule pages (the grids show the
    /// importer's names; a row's Tag is its <see cref="ImportName"/>).
    /// </summary>
    public partial class WorkflowImportWizard
    {
        /// <summary>
        /// The source of the profiles, workflow names and rule names; the page handlers read it
        /// again each time their page is shown.
        /// </summary>
        private readonly WorkflowImporter importer;
        private readonly int PreviewWorkflowsMaxBeforeWarning;
        private readonly int PreviewWorkflowsMax;
        private string helpTopic;
        /// <summary>
        /// Set by every edit handler below, so it records whether the user changed anything in the
        /// wizard.
        /// </summary>
        private bool somethingChanged;
        /// <summary>
        /// True while at least one profile row has no replacement chosen; it is worked out again
        /// over all rows on each change, so it clears once no row is empty.
        /// </summary>
        private bool profilesRemoved;
        private bool initializingAttachments;
        private bool initializingPasswords;
        /// <summary>
        /// While true, NameCellChanged and the rule switch handler ignore cell changes; it is set
        /// around every block of code that writes name, action or new-name cells, so those writes
        /// are not taken for user edits.
        /// </summary>
        private bool initializingNames;

        public WorkflowImportWizard(WorkflowImporter importer, int previewWorkflowsMaxBeforeWarning, int previewWorkflowsMax)
        {
            // Must come first, since the columns, lists and menu items used below are created
            // here.
            InitializeComponent();
            this.importer = importer;
            PreviewWorkflowsMaxBeforeWarning = previewWorkflowsMaxBeforeWarning;
            PreviewWorkflowsMax = previewWorkflowsMax;

            // Workflows without a server namesake are offered DoNothing, Rename, Exclude and
            // Activate; the conflicting ones get Conflict in place of DoNothing, and rules get no
            // Activate.
            ImportAction[] workflowActions = { ImportAction.DoNothing, ImportAction.Rename, ImportAction.Exclude, ImportAction.Activate };
            ImportAction[] conflictActions = { ImportAction.Conflict, ImportAction.Rename, ImportAction.Exclude, ImportAction.Activate };
            ImportAction[] ruleActions = { ImportAction.DoNothing, ImportAction.Rename, ImportAction.Exclude };
            // Each column's items become the allowed set that SetActions and ShowContextMenu check
            // later, so these arrays decide what each grid accepts.
            SetActions(uxWorkflowActions, uxSetWorkflowActionsList, workflowActions);
            SetActions(uxConflictingWorkflowActions, uxSetConflictingWorkflowActionsList, conflictActions);
            SetActions(uxRuleActions, uxSetRuleActionsList, ruleActions);
            // The attachments column has no bulk-apply list, hence the null.
            SetActions(uxAttachmentResponseColumn, null, new[] { ImportAction.DoNothing, ImportAction.Rename, ImportAction.Conflict, ImportAction.Exclude });
            // Each menu item's Tag is the action it applies. ShowContextMenu hides the items whose
            // action is not in the grid's column, so, for example, Overwrite (Conflict) appears
            // only over the conflicting grid, and Preview (Activate) never appears over the rules
            // grid.
            uxWorkflowPublishContextItem.Tag = ImportAction.DoNothing;
            uxWorkflowOverwriteContextItem.Tag = ImportAction.Conflict;
            uxWorkflowRenamePublishContextItem.Tag = ImportAction.Rename;
            uxWorkflowDontPublishContextItem.Tag = ImportAction.Exclude;
            uxWorkflowPreviewContextItem.Tag = ImportAction.Activate;
            uxRulePublishContextItem.Tag = ImportAction.DoNothing;
            uxRuleRenamePublishContextItem.Tag = ImportAction.Rename;
            uxRuleDontPublishContextItem.Tag = ImportAction.Exclude;
        }

        public bool OpenWorkflowsAfterImport
        {
            get { return uxOpenImportedWorkflowsCheckbox.Checked; }
        }

        private static void SetActions(DataGridViewComboBoxColumn column, ComboBox list, ImportAction[] actions)
        {
            // With this value type, the cells hold ImportAction values, so the casts in
            // NameCellChanged read the enum directly.
            column.ValueType = typeof(ImportAction);
            column.Items.AddRange(actions.Cast<object>().ToArray());
            if (list != null)
            {
                list.Items.AddRange(actions.Cast<object>().ToArray());
                // Starting at the first action means the bulk-apply links never cast a null
                // SelectedItem.
                list.SelectedIndex = 0;
            }
        }

        private bool ShowConnectionProfilesPage
        {
            // The profile page applies only when the file holds at least one connection profile.
            get { return importer.GetProfiles().Count > 0; }
        }

        private bool ShowNonConflictingWorkflowsPage
        {
            // A workflow counts as conflicting when the importer found a server workflow for it,
            // so a file holding both kinds shows both workflow pages.
            get { return importer.GetWorkflowNames().Any(workflow => workflow.ServerWorkflow == null); }
        }

        private bool ShowConflictingWorkflowsPage
        {
            get { return importer.GetWorkflowNames().Any(workflow => workflow.ServerWorkflow != null); }
        }

        private bool ShowRulesPage
        {
            get { return importer.GetAllRuleNames().Count > 0; }
        }

        //
        // Connection profiles: each profile of the file may be replaced by one of this machine's.
        //

        private void HandleProfileMigrationPageShow(object sender, EventArgs e)
        {
            // The page can be shown again by going back and forth, so the grid is rebuilt, and
            // each choice is reset to the matching local profile.
            uxProfiles.Rows.Clear();
            uxMigrateTo.Items.Clear();
            // The manager is disposed once its profiles have been copied into the column's items;
            // the profile objects themselves stay in use.
            using (var manager = new ConnectionProfileManager())
            {
                // User profiles come before system ones, so the FirstOrDefault below prefers a
                // user profile when both kinds match.
                uxMigrateTo.Items.AddRange(manager.UserProfiles.Concat(manager.SystemProfiles).Cast<object>().ToArray());
            }
            foreach (ImportConnectionProfile profile in importer.GetProfiles())
            {
                int row = uxProfiles.Rows.Add();
                uxProfiles.Rows[row].Cells[uxProfile.Index].Value = profile;
                // Preselects the first local profile that the file's profile reports as equal;
                // when there is none, the cell stays null, which is what profilesRemoved counts.
                uxProfiles.Rows[row].Cells[uxMigrateTo.Index].Value = uxMigrateTo.Items.Cast<ConnectionProfile>().FirstOrDefault(profile.IsEqual);
            }
        }

        private void uxProfiles_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // A row index below zero is the header row, and only the replacement column matters
            // here.
            if (e.RowIndex >= 0 && e.ColumnIndex == uxMigrateTo.Index)
            {
                somethingChanged = true;
                profilesRemoved = uxProfiles.Rows.Cast<DataGridViewRow>().Any(row => row.Cells[uxMigrateTo.Index].Value == null);
            }
        }

        private void uxProfiles_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            // Repaints the whole row once an edit ends, so its cells are formatted again.
            uxProfiles.InvalidateRow(e.RowIndex);
        }

        private void uxProfiles_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // Profiles are shown by name, an unchosen one as an empty cell.
            if (e.ColumnIndex == uxProfile.Index && e.Value != null)
            {
                e.Value = e.Value.ToString();
                e.FormattingApplied = true;
            }
        }

        private void uxProfiles_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // A profile of the file that this machine lacks is simply not chosen.
            e.ThrowException = false;
        }

        private void uxProfiles_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            ComboBox combo = e.Control as ComboBox;
            if (combo != null)
                combo.DropDownStyle = ComboBoxStyle.DropDownList;
        }

        private void uxProfiles_SelectionChanged(object sender, EventArgs e)
        {
            // The profile page never blocks Next: any change of selection enables it again,
            // whatever is chosen.
            uxWizard.NextEnabled = true;
        }

        //
        // Workflows: those without a server namesake on one page, those with one on the other.
        //

        private DataGridView WorkflowGrid(object page)
        {
            // Any object other than the conflicting page maps to the grid of workflows without a
            // namesake, so callers must pass one of the two workflow pages.
            return page == uxConflictingWorkflowsPage ? uxConflictingWorkflowsGrid : uxUnconflictingWorkflowsGrid;
        }

        private void HandleRenameWorkflowPageShow(object sender, EventArgs e)
        {
            // The same handler serves both workflow pages; the sender is the page being shown.
            DataGridView grid = WorkflowGrid(sender);
            bool conflicting = grid == uxConflictingWorkflowsGrid;
            initializingNames = true;
            grid.Rows.Clear();
            // A workflow's row goes to the grid whose kind matches it: one with a server workflow
            // goes to the conflicting grid, one without goes to the other.
            foreach (ImportWorkflowName workflow in importer.GetWorkflowNames().Where(workflow => (workflow.ServerWorkflow != null) == conflicting))
            {
                DataGridViewRow row = grid.Rows[grid.Rows.Add()];
                row.Tag = workflow;
                FillNameRow(row, workflow, grid);
            }
            initializingNames = false;
            // Validation runs once, after all rows are filled and the flag is cleared.
            RefreshNames(grid);
        }

        private void FillNameRow(DataGridViewRow row, ImportName name, DataGridView grid)
        {
            int[] columns = NameColumns(grid);
            row.Cells[columns[0]].Value = name.OldName;
            row.Cells[columns[1]].Value = name.PublishAction;
            // The new-name cell shows the name only under Rename; other actions show it empty, but
            // NewName on the object is left alone, so switching back to Rename shows the name
            // again.
            row.Cells[columns[2]].Value = name.PublishAction == ImportAction.Rename ? name.NewName : string.Empty;
            SetEnabledInUI(name, row, grid);
        }

        /// <summary>The old name, action and new name columns of a names grid.</summary>
        private int[] NameColumns(DataGridView grid)
        {
            // Any grid other than the conflicting and rule grids gets the columns of the workflows
            // without a namesake.
            if (grid == uxConflictingWorkflowsGrid)
                return new[] { uxConflictingWorkflowOldNames.Index, uxConflictingWorkflowActions.Index, uxConflictingWorkflowNewNames.Index };
            if (grid == uxRuleNamesGrid)
                return new[] { uxRuleOldNames.Index, uxRuleActions.Index, uxRuleNewNames.Index };
            return new[] { uxWorkflowOldNames.Index, uxWorkflowActions.Index, uxWorkflowNewNames.Index };
        }

        private void RefreshNames(DataGridView grid)
        {
            RefreshValidIcons(grid);
            // Next is enabled only when every row's name object is valid; an empty grid passes,
            // because All is true on no rows.
            uxWizard.NextEnabled = grid.Rows.Cast<DataGridViewRow>().All(row => ((ImportName)row.Tag).IsValid);
        }

        private void uxWorkflowNames_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            NameCellChanged((DataGridView)sender, e);
        }

        private void NameCellChanged(DataGridView grid, DataGridViewCellEventArgs e)
        {
            // Header rows have index -1, and changes made while the flag is set come from code,
            // not the user.
            if (initializingNames || e.RowIndex < 0)
                return;
            somethingChanged = true;
            DataGridViewRow row = grid.Rows[e.RowIndex];
            ImportName name = (ImportName)row.Tag;
            int[] columns = NameColumns(grid);
            // FillNameRow writes cells, which would run this handler again without the flag.
            initializingNames = true;
            if (e.ColumnIndex == columns[1])
            {
                // A new action is written to the object first, then the row is filled again so the
                // new-name cell appears or empties to match it.
                name.PublishAction = (ImportAction)row.Cells[columns[1]].Value;
                FillNameRow(row, name, grid);
            }
            else if (e.ColumnIndex == columns[2] && name.PublishAction == ImportAction.Rename)
            {
                name.NewName = (string)row.Cells[columns[2]].Value;
            }
            initializingNames = false;
            RefreshNames(grid);
        }

        private void uxApplyWorkflowAction_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // One handler serves both links; the sender decides which list and which grid are
            // used.
            ComboBox list = sender == uxApplyConflictingWorkflowAction ? uxSetConflictingWorkflowActionsList : uxSetWorkflowActionsList;
            // Selecting every row makes the link act on the whole grid. SetSelectedWorkflows finds
            // the grid from the wizard's current page, which is the page holding the clicked link.
            WorkflowGrid(sender == uxApplyConflictingWorkflowAction ? uxConflictingWorkflowsPage : uxUnconflictingWorkflowsPage).SelectAll();
            SetSelectedWorkflows((ImportAction)list.SelectedItem);
        }

        private void SetSelectedWorkflows(ImportAction action)
        {
            DataGridView grid = WorkflowGrid(uxWizard.Page);
            SetActions(grid, grid.SelectedRows.Cast<DataGridViewRow>(), action);
        }

        private void SetActions(DataGridView grid, IEnumerable<DataGridViewRow> rows, ImportAction action)
        {
            // The action must be one of the column's items: Activate on the rules grid, for
            // example, returns here with no row changed and somethingChanged left as it was.
            var allowed = (DataGridViewComboBoxColumn)grid.Columns[NameColumns(grid)[1]];
            if (!allowed.Items.Contains(action))
                return;
            somethingChanged = true;
            // FillNameRow's cell writes must not be taken for user edits.
            initializingNames = true;
            foreach (DataGridViewRow row in rows)
            {
                ImportName name = (ImportName)row.Tag;
                name.PublishAction = action;
                FillNameRow(row, name, grid);
            }
            initializingNames = false;
            // After a bulk change, the icons and the Next button are refreshed once for the whole
            // grid.
            RefreshNames(grid);
        }

        private void ShowWorkflowContextMenu(DataGridView grid, int x, int y)
        {
            ShowContextMenu(uxWorkflowsContextMenu, grid, grid, x, y);
        }

        /// <summary>Shows the menu with the actions the names grid allows, the selected rows' one checked.</summary>
        private void ShowContextMenu(ContextMenuStrip menu, DataGridView grid, DataGridView shownOn, int x, int y)
        {
            // The distinct actions among the selected rows; one value means the selection agrees.
            var actions = grid.SelectedRows.Cast<DataGridViewRow>().Select(row => ((ImportName)row.Tag).PublishAction).Distinct().ToList();
            var allowed = ((DataGridViewComboBoxColumn)grid.Columns[NameColumns(grid)[1]]).Items;
            foreach (ToolStripItem item in menu.Items)
            {
                ToolStripMenuItem menuItem = item as ToolStripMenuItem;
                if (menuItem != null && menuItem.Tag is ImportAction)
                {
                    // Items whose action the grid's column does not offer are hidden rather than
                    // disabled.
                    menuItem.Visible = allowed.Contains(menuItem.Tag);
                    // An item is checked only when every selected row has its action; with mixed
                    // actions or no selection, nothing is checked.
                    menuItem.Checked = actions.Count == 1 && actions[0] == (ImportAction)menuItem.Tag;
                }
            }
            // Records the grid the menu was opened over, which ShouldSetAll reads later for the
            // rules menu.
            menu.Tag = shownOn;
            menu.Show(shownOn, x, y);
        }

        //
        // Starting rules: the rules of the file, with their publish switch, action and new name.
        //

        private void HandleRenameRulesPageShow(object sender, EventArgs e)
        {
            // The rules grid is rebuilt on every showing, under the flag, as the workflow grids
            // are.
            initializingNames = true;
            uxRuleNamesGrid.Rows.Clear();
            foreach (ImportName rule in importer.GetAllRuleNames())
            {
                DataGridViewRow row = uxRuleNamesGrid.Rows[uxRuleNamesGrid.Rows.Add()];
                row.Tag = rule;
                row.Cells[uxRuleTypes.Index].Value = RuleImage;
                // The publish switch starts from the rule's stored IsEnabled value.
                row.Cells[uxRulePublishEnabled.Index].Value = rule.IsEnabled;
                FillNameRow(row, rule, uxRuleNamesGrid);
            }
            initializingNames = false;
            RefreshNames(uxRuleNamesGrid);
        }

        private void uxWorkflowRules_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // The publish switch is written straight into the rule and the handler returns;
            // changes to the action and new-name columns go through NameCellChanged, which also
            // applies the flag and header checks.
            if (!initializingNames && e.RowIndex >= 0 && e.ColumnIndex == uxRulePublishEnabled.Index)
            {
                somethingChanged = true;
                ((ImportName)uxRuleNamesGrid.Rows[e.RowIndex].Tag).IsEnabled = (bool)uxRuleNamesGrid[e.ColumnIndex, e.RowIndex].Value;
                return;
            }
            NameCellChanged(uxRuleNamesGrid, e);
        }

        private void uxRuleWorkflows_SelectionChanged(object sender, EventArgs e)
        {
            // The file's rules name no workflow (the export format holds none), so the rules grid
            // lists them all whatever workflow is selected.
        }

        private void uxApplyRuleAction_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The rules link acts on every row, whatever is selected, whereas the workflow links
            // first select all rows.
            SetRuleActions((ImportAction)uxSetRuleActionsList.SelectedItem, true);
        }

        private void SetRuleActions(ImportAction action, bool setAll)
        {
            // With setAll false, only the selected rows of the rules grid change.
            SetActions(uxRuleNamesGrid, setAll ? uxRuleNamesGrid.Rows.Cast<DataGridViewRow>() : uxRuleNamesGrid.SelectedRows.Cast<DataGridViewRow>(), action);
        }

        /// <summary>A rules menu opened over the workflows grid acts on all rules.</summary>
        private bool ShouldSetAll(object sender)
        {
            return uxRulesContextMenu.Tag == uxRuleWorkflowsGrid;
        }

        private void uxRuleEnabledContextItem_Click(object sender, EventArgs e)
        {
            // Passes the opposite of the check mark. ShowRuleContextMenu checks the mark only when
            // every selected rule is enabled, so with a mix of enabled and disabled rules this
            // passes true.
            SetSelectedRulesEnabled(!uxRuleEnabledContextItem.Checked, ShouldSetAll(sender));
        }

        private void ShowRuleContextMenu(DataGridView grid, int x, int y)
        {
            // With no rows selected, All returns true, so the mark shows as checked.
            uxRuleEnabledContextItem.Checked = uxRuleNamesGrid.SelectedRows.Cast<DataGridViewRow>().All(row => ((ImportName)row.Tag).IsEnabled);
            // The check states always come from the rules grid, even when the menu opens over the
            // workflows grid; the grid argument only sets where the menu appears and what its Tag
            // records.
            ShowContextMenu(uxRulesContextMenu, uxRuleNamesGrid, grid, x, y);
        }

        private System.ComponentModel.Container components;
        private Obnevio.UI.ThemedContextMenuStrip uxWorkflowsContextMenu;
        private System.Windows.Forms.ToolStripMenuItem uxWorkflowPublishContextItem;
        private System.Windows.Forms.ToolStripMenuItem uxWorkflowOverwriteContextItem;
        private System.Windows.Forms.ToolStripMenuItem uxWorkflowRenamePublishContextItem;
        private System.Windows.Forms.ToolStripMenuItem uxWorkflowDontPublishContextItem;
        private System.Windows.Forms.ToolStripMenuItem uxWorkflowPreviewContextItem;
        private Obnevio.UI.ThemedContextMenuStrip uxRulesContextMenu;
        private System.Windows.Forms.ToolStripMenuItem uxRulePublishContextItem;
        private System.Windows.Forms.ToolStripMenuItem uxRuleRenamePublishContextItem;
        private System.Windows.Forms.ToolStripMenuItem uxRuleDontPublishContextItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem uxRuleEnabledContextItem;
        /// <summary>
        /// The wizard whose Page property picks the workflow grid and whose NextEnabled property
        /// the page handlers set.
        /// </summary>
        private Obnevio.UI.Wizard.Wizard uxWizard;
        private Obnevio.UI.Wizard.WizardPage uxProfilePage;
        private Obnevio.UI.Wizard.Header uxConnectionProfilesHeader;
        private System.Windows.Forms.DataGridView uxProfiles;
        private Obnevio.UI.DataGridViewLfTextAndImageColumn uxProfile;
        private System.Windows.Forms.DataGridViewComboBoxColumn uxMigrateTo;
        private Obnevio.UI.Wizard.WizardPage uxStartPage;
        private Obnevio.UI.Wizard.InfoPage startInfoPage;
        private Obnevio.UI.Wizard.WizardPage uxFinishPage;
        private Obnevio.UI.Wizard.InfoContainer finishInfoPage;
        private Obnevio.UI.LfCheckBox uxOpenImportedWorkflowsCheckbox;
        private Obnevio.UI.FlowPanel uxSummaryPanel;
        private Obnevio.UI.CollapsibleGroupBox2 uxProfilesSummary;
        private Obnevio.UI.CollapsibleGroupBox2 uxAttachmentsSummary;
        private Obnevio.UI.CollapsibleGroupBox2 uxRulesSummary;
        private Obnevio.UI.CollapsibleGroupBox2 uxWorkflowsSummary;
        private Obnevio.UI.Wizard.WizardPage uxPasswordPage;
        private Obnevio.UI.Wizard.Header uxPasswordsRequiredHeader;
        private System.Windows.Forms.DataGridView uxPasswordGrid;
        private System.Windows.Forms.DataGridViewTextBoxColumn uxRefObjAuthObjNameCol;
        private System.Windows.Forms.DataGridViewTextBoxColumn uxRefObjAuthObjTypeCol;
        private Obnevio.UI.DataGridViewLfCheckBoxColumn uxRefObjAuthObjWinAuthCol;
        private Obnevio.UI.DataGridViewLfTextBoxColumn uxRefObjAuthObjUserCol;
        private Obnevio.UI.DataGridViewLfTextBoxColumn uxRefObjAuthObjPassCol;
        private Obnevio.UI.Wizard.WizardPage uxAttachmentsPage;
        private Obnevio.UI.Wizard.Header uxAttachmentsHeader;
        private System.Windows.Forms.DataGridView uxAttachments;
        private System.Windows.Forms.DataGridViewTextBoxColumn uxAttachmentOldName;
        private System.Windows.Forms.DataGridViewTextBoxColumn uxAttachmentType;
        private System.Windows.Forms.DataGridViewTextBoxColumn uxAttachmentLinkedWorkflows;
        private System.Windows.Forms.DataGridViewComboBoxColumn uxAttachmentResponseColumn;
        private Obnevio.UI.DataGridViewLfTextBoxColumn uxAttachmentNewName;
        private Obnevio.UI.Wizard.WizardPage uxRulesPage;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.DataGridView uxRuleWorkflowsGrid;
        private System.Windows.Forms.DataGridViewTextBoxColumn uxRuleWorkflowColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn uxRulesPerWorkflowColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn uxCorrectedRulesPerWorkflowColumn;
        /// <summary>
        /// Each row's Tag is the rule's name object, which both the publish switch and the name
        /// handlers cast.
        /// </summary>
        private Obnevio.UI.DataGridViewEx uxRuleNamesGrid;
        private System.Windows.Forms.DataGridViewImageColumn uxRuleTypes;
        private System.Windows.Forms.DataGridViewTextBoxColumn uxRuleOldNames;
        private Obnevio.UI.DataGridViewLfCheckBoxColumn uxRulePublishEnabled;
        private System.Windows.Forms.DataGridViewComboBoxColumn uxRuleActions;
        private Obnevio.UI.DataGridViewLfTextBoxColumn uxRuleNewNames;
        private Obnevio.UI.FlowPanel flowPanel2;
        private System.Windows.Forms.LinkLabel uxApplyRuleAction;
        private System.Windows.Forms.Label uxSetRulesLabel;
        private System.Windows.Forms.ComboBox uxSetRuleActionsList;
        private Obnevio.UI.Wizard.Header uxRulesHeader;
        private Obnevio.UI.Wizard.WizardPage uxConflictingWorkflowsPage;
        private System.Windows.Forms.Label uxMissingCertificatesConflictingLabel;
        private Obnevio.UI.FlowPanel uxSetConflictingWorkflowsPanel;
        private System.Windows.Forms.LinkLabel uxApplyConflictingWorkflowAction;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox uxSetConflictingWorkflowActionsList;
        private Obnevio.UI.Wizard.Header uxConflictingWorkflowsHeader;
        private System.Windows.Forms.DataGridView uxConflictingWorkflowsGrid;
        private System.Windows.Forms.DataGridViewTextBoxColumn uxConflictingWorkflowOldNames;
        private System.Windows.Forms.DataGridViewComboBoxColumn uxConflictingWorkflowActions;
        private Obnevio.UI.DataGridViewLfTextBoxColumn uxConflictingWorkflowNewNames;
        private Obnevio.UI.Wizard.WizardPage uxUnconflictingWorkflowsPage;
        private System.Windows.Forms.Label uxMissingCertificatesUnconflictingLabel;
        private Obnevio.UI.FlowPanel uxSetWorkflowsPanel;
        private System.Windows.Forms.LinkLabel uxApplyNoConflictWorkflowAction;
        private System.Windows.Forms.Label uxSetWorkflowsLabel;
        private System.Windows.Forms.ComboBox uxSetWorkflowActionsList;
        private Obnevio.UI.Wizard.Header uxWorkflowsHeader;
        private System.Windows.Forms.DataGridView uxUnconflictingWorkflowsGrid;
        private System.Windows.Forms.DataGridViewTextBoxColumn uxWorkflowOldNames;
        private System.Windows.Forms.DataGridViewComboBoxColumn uxWorkflowActions;
        private Obnevio.UI.DataGridViewLfTextBoxColumn uxWorkflowNewNames;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
        private System.Windows.Forms.DataGridViewComboBoxColumn dataGridViewComboBoxColumn1;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn4;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn5;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn6;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn7;
        private System.Windows.Forms.DataGridViewComboBoxColumn dataGridViewComboBoxColumn2;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn8;
        private System.Windows.Forms.DataGridViewComboBoxColumn dataGridViewComboBoxColumn3;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn9;
        private System.Windows.Forms.DataGridViewComboBoxColumn dataGridViewComboBoxColumn4;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn10;
        private System.Windows.Forms.DataGridViewComboBoxColumn dataGridViewComboBoxColumn5;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn11;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn12;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn13;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn14;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn15;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn16;
        private System.Windows.Forms.DataGridViewComboBoxColumn dataGridViewComboBoxColumn6;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn17;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn18;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn19;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn20;
        private System.Windows.Forms.DataGridViewComboBoxColumn dataGridViewComboBoxColumn7;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn21;
        private System.Windows.Forms.DataGridViewComboBoxColumn dataGridViewComboBoxColumn8;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn22;
        private System.Windows.Forms.DataGridViewComboBoxColumn dataGridViewComboBoxColumn9;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn23;
        private System.Windows.Forms.DataGridViewComboBoxColumn dataGridViewComboBoxColumn10;
    }
}
