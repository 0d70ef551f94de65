/*
 * Drives the later pages of the workflow import wizard: enabling starting rules, choosing actions
 * for referenced objects, entering credentials for them, showing a summary, and migrating
 * connection profiles when the wizard finishes. Each page handler rebuilds its grid from the
 * shared importer, storing each ImportName in its row's Tag. It sets a flag
 * (initializingAttachments or initializingPasswords) while filling, so the matching change
 * handlers skip the assignments the code makes itself. User edits are written back to the importer
 * objects and set somethingChanged. uxWizard.NextEnabled is then recomputed from the importer's
 * validity properties. Credential checks run on ThreadPool threads and hand results back to the UI
 * thread through Invoke.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Obnevio.Connection;
using Obnevio.Project;
using Obnevio.UI;
using Obnevio.Workflow.Designer.Wfi;
using Obnevio.Workflow.Common;
using System.Threading;
using System.Drawing;

namespace Obnevio.Workflow.Designer.UI
{
    public partial class WorkflowImportWizard : Form
    {
        /// <summary>
        /// Sets the publish-enabled checkbox either on every row of the rules grid (setAll) or only
        /// on the selected rows. It then nudges the current cell so that a checkbox being edited
        /// shows the new value.
        /// </summary>
        private void SetSelectedRulesEnabled(bool enabled, bool setAll)
        {
            // The rows are cast to DataGridViewRow so that both collections can be walked by the
            // same loop.
            IEnumerable<DataGridViewRow> rows = setAll ? uxRuleNamesGrid.Rows.Cast<DataGridViewRow>() : uxRuleNamesGrid.SelectedRows.Cast<DataGridViewRow>();
            foreach (DataGridViewRow row in rows)
            {
                DataGridViewCheckBoxCell checkcell = row.Cells[uxRulePublishEnabled.Index] as DataGridViewCheckBoxCell;
                // Read-only checkboxes are skipped; SetEnabledInUI makes the cell read-only for
                // rows whose action is Exclude, so those rows keep their value.
                if (!checkcell.ReadOnly)
                {
                    checkcell.Value = enabled;
                }
            }

            // this updates the form even if the checkbox cells of all the rows don't change
            // i.e. count of selected rows < count of rows
            if (uxRuleNamesGrid.IsCurrentCellInEditMode && uxRuleNamesGrid.CurrentCell.OwningColumn == uxRulePublishEnabled)
            {
                int rowIndex = uxRuleNamesGrid.CurrentCell.RowIndex;
                // change the selected cell to something innocuous and then back
                uxRuleNamesGrid.CurrentCell = uxRuleNamesGrid[uxRuleNewNames.Index, rowIndex];
                // Moving back to the same cell re-enters it, so the cell shows its freshly
                // assigned value instead of the stale value from the edit in progress.
                uxRuleNamesGrid.CurrentCell = uxRuleNamesGrid[uxRulePublishEnabled.Index, rowIndex];
            }
        }

        /// <summary>
        /// Removing only the Focus flag still lets the grid paint the rest of each row normally.
        /// </summary>
        private void uxRuleWorkflows_RowPrePaint(object sender, DataGridViewRowPrePaintEventArgs e)
        {
            // don't show focus rectangle
            e.PaintParts &= ~DataGridViewPaintParts.Focus;
        }

        //
        // References
        //

        private bool ShowAttachmentsPage
        {
            // The page is shown only when the importer has at least one linked object requiring
            // attention.
            get { return importer.LinkedObjectsRequiringAttention.Count > 0; }
        }

        /// <summary>
        /// Rebuilds the attachments grid with one row per LinkedObjectsRequiringAttention entry, in
        /// list order. uxAttachments_CellValueChanged relies on this order, because it indexes the
        /// same list with the grid row index.
        /// </summary>
        private void HandleAttachmentsPageShow(object sender, EventArgs e)
        {
            // While this flag is set, uxAttachments_CellValueChanged ignores the cell assignments
            // made below, so filling the grid neither marks somethingChanged nor writes back to
            // the importer.
            initializingAttachments = true;
            uxAttachments.Rows.Clear();
            int oldNameColIndex = uxAttachmentOldName.Index;
            int newNameColIndex = uxAttachmentNewName.Index;
            int publishColIndex = uxAttachmentResponseColumn.Index;
            foreach (ImportLinkedObject linkedObject in importer.LinkedObjectsRequiringAttention)
            {
                int addedRow = uxAttachments.Rows.Add();
                uxAttachments.Rows[addedRow].Tag = linkedObject;
                uxAttachments[oldNameColIndex, addedRow].Value = linkedObject.OldName;
                // An object still at DoNothing that differs from the server copy is switched to
                // Conflict. This changes the importer's object itself, not just the grid display.
                if (linkedObject.PublishAction == ImportAction.DoNothing && linkedObject.IsDifferentFromServerObject)
                {
                    linkedObject.PublishAction = ImportAction.Conflict;
                }
                uxAttachments.Rows[addedRow].Cells[publishColIndex].Value = linkedObject.PublishAction;
                // The new-name cell shows the old name for DoNothing and the proposed name for
                // Rename; it is blank for any other action.
                if (linkedObject.PublishAction == ImportAction.DoNothing)
                {
                    uxAttachments.Rows[addedRow].Cells[newNameColIndex].Value = linkedObject.OldName;
                }
                else if (linkedObject.PublishAction == ImportAction.Rename)
                {
                    uxAttachments.Rows[addedRow].Cells[newNameColIndex].Value = linkedObject.NewName;
                }
                else
                {
                    uxAttachments.Rows[addedRow].Cells[newNameColIndex].Value = string.Empty;
                }

                uxAttachments.Rows[addedRow].Cells[newNameColIndex].ErrorText = linkedObject.ErrorText;

                // Lists the linked workflows that are not excluded. The entry at index 0 uses the
                // workflow's PublishingName with no separator; later entries use the link's
                // WorkflowName prefixed with ", ". For example, A, B (excluded), C gives "A, C".
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < linkedObject.LinkedWorkflows.Count; i++)
                {
                    ImportWorkflowName workflow = linkedObject.LinkedWorkflows[i].Workflow;
                    if (workflow.PublishAction != ImportAction.Exclude)
                    {
                        if (i == 0)
                        {
                            sb.Append(workflow.PublishingName);
                        }
                        else
                        {
                            sb.Append(", " + linkedObject.LinkedWorkflows[i].WorkflowName);
                        }
                    }
                }
                string type = AttributeHelper.GetEnumDisplayName(linkedObject.ImportNameType);
                uxAttachments.Rows[addedRow].Cells[uxAttachmentType.Index].Value = type;
                uxAttachments.Rows[addedRow].Cells[uxAttachmentLinkedWorkflows.Index].Value = sb.ToString();
                // Only Rename rows allow typing a new name.
                uxAttachments.Rows[addedRow].Cells[newNameColIndex].ReadOnly = !(linkedObject.PublishAction == ImportAction.Rename);
            }

            // Puts the current cell on the first row's first column, so the grid does not start on
            // an arbitrary cell.
            uxAttachments.CurrentCell = uxAttachments[0, 0];
            // Next stays disabled until the importer reports that every attachment name is valid.
            uxWizard.NextEnabled = importer.AttachmentNamesValid;
            initializingAttachments = false;
        }

        /// <summary>
        /// Writes user edits in the attachments grid back to the linked object at the same index in
        /// LinkedObjectsRequiringAttention, then refreshes the error icons and the Next button.
        /// </summary>
        void uxAttachments_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (!initializingAttachments && e.RowIndex >= 0)
            {
                somethingChanged = true;
                DataGridViewRow row = uxAttachments.Rows[e.RowIndex];
                DataGridViewCell option = row.Cells[uxAttachmentResponseColumn.Index];
                DataGridViewCell newName = row.Cells[uxAttachmentNewName.Index];
                ImportLinkedObject linkedObject = importer.LinkedObjectsRequiringAttention[e.RowIndex];
                // A change of action decides whether the new-name cell is editable and what it
                // shows.
                if (e.ColumnIndex == uxAttachmentResponseColumn.Index)
                {
                    // Setting the flag makes the newName.Value assignments below skip this handler
                    // when it is raised again. Otherwise they would be treated as name edits.
                    initializingAttachments = true;
                    // update based on this change and the others that it affects
                    ImportAction resp = (ImportAction)option.Value;
                    linkedObject.PublishAction = resp;
                    if (resp == ImportAction.Rename)
                    {
                        newName.Value = linkedObject.NewName;
                        newName.ReadOnly = false;
                        // White marks an editable new name and WhiteSmoke a read-only one, the
                        // same colours SetEnabledInUI uses.
                        newName.Style.BackColor = Color.White;
                    }
                    else
                    {
                        newName.ReadOnly = true;
                        newName.Style.BackColor = Color.WhiteSmoke;
                        if (resp == ImportAction.DoNothing)
                        {
                            newName.Value = linkedObject.OldName;
                        }
                        else
                        {
                            newName.Value = string.Empty;
                        }
                    }

                    // Every row's icon is refreshed because one action change can alter the
                    // validity of other rows' names. RefreshValidIcons copies each row's ErrorText
                    // from the ImportName in its Tag.
                    RefreshValidIcons(uxAttachments);
                    uxWizard.NextEnabled = importer.AttachmentNamesValid;

                    initializingAttachments = false;
                }
                // Name edits are stored only while the row's action is Rename; text typed into any
                // other row is not copied to the object.
                if (e.ColumnIndex == uxAttachmentNewName.Index && (ImportAction)option.Value == ImportAction.Rename)
                {
                    linkedObject.NewName = (string)newName.Value;
                    RefreshValidIcons(uxAttachments);
                    uxWizard.NextEnabled = importer.AttachmentNamesValid;
                }
            }
        }

        private bool ShowReferencedObjectAuthenticationPage
        {
            // The page is shown only when at least one linked object needs credentials.
            get { return importer.LinkedObjectsRequiringPasswords.Count > 0; }
        }

        /// <summary>
        /// Rebuilds the credentials grid and queues a background authentication check for each
        /// object. Next is disabled while rows are added, and the finally block clears the flag
        /// even if filling throws.
        /// </summary>
        private void HandleReferencedObjectAuthPageShown(object sender, EventArgs e)
        {
            initializingPasswords = true;
            try
            {
                uxPasswordGrid.Rows.Clear();
                uxWizard.NextEnabled = false;
                foreach (ImportLinkedObject obj in importer.LinkedObjectsRequiringPasswords)
                {
                    int rowNumber = uxPasswordGrid.Rows.Add();
                    DataGridViewRow row = uxPasswordGrid.Rows[rowNumber];

                    row.Tag = obj;
                    row.Cells[uxRefObjAuthObjNameCol.Index].Value = obj.PublishingName;
                    row.Cells[uxRefObjAuthObjTypeCol.Index].Value = AttributeHelper.GetEnumDisplayName(obj.ImportNameType);
                    row.Cells[uxRefObjAuthObjWinAuthCol.Index].Value = obj.Properties.WindowsAuthentication;
                    row.Cells[uxRefObjAuthObjUserCol.Index].Value = obj.Properties.UserName;
                    row.Cells[uxRefObjAuthObjPassCol.Index].Value = obj.Properties.Password;
                    // Under Windows authentication the user and password cells are read-only,
                    // because the stored credentials are not the ones used.
                    row.Cells[uxRefObjAuthObjUserCol.Index].ReadOnly = obj.Properties.WindowsAuthentication;
                    row.Cells[uxRefObjAuthObjPassCol.Index].ReadOnly = obj.Properties.WindowsAuthentication;
                    // The check runs on a pool thread; CheckAuthentication later refreshes the
                    // grid's error text through Invoke.
                    ThreadPool.QueueUserWorkItem(CheckAuthentication, obj);
                    // This shows whatever error is stored at this moment. The queued check may
                    // replace it, and UpdatePasswordErrors then redraws the column.
                    row.Cells[uxRefObjAuthObjNameCol.Index].ErrorText = obj.Properties.AuthenticationError;
                }
                uxWizard.NextEnabled = importer.ReferencedObjectAuthenticationValid;
            }
            finally
            {
                initializingPasswords = false;
            }
        }

        /// <summary>
        /// Committing at once raises CellValueChanged right away.
        /// HandlePasswordGridCellValueChanged then switches the user and password cells between
        /// editable and read-only on the click itself.
        /// </summary>
        private void OnPasswordGridCellDirtyStateChanged(object sender, EventArgs e)
        {
            // check the check box right away; don't wait for the cell value changed event to happen first
            DataGridView grid = sender as DataGridView;
            if (grid != null && grid.IsCurrentCellDirty && grid.CurrentCell.ColumnIndex == uxRefObjAuthObjWinAuthCol.Index)
            {
                grid.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }

        /// <summary>
        /// After editing ends, a user-name or password change starts a background authentication
        /// check for that row's object. For any column, the displayed errors and the Next button
        /// are refreshed straight away.
        /// </summary>
        private void uxPasswordGrid_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            if (!initializingPasswords && e.RowIndex >= 0)
            {
                // check if this wasn't a checkbox change
                if (e.ColumnIndex == uxRefObjAuthObjUserCol.Index || e.ColumnIndex == uxRefObjAuthObjPassCol.Index)
                {
                    ImportLinkedObject linkedObject = (ImportLinkedObject)uxPasswordGrid.Rows[e.RowIndex].Tag;
                    ThreadPool.QueueUserWorkItem(CheckAuthentication, linkedObject);
                }
                UpdatePasswordErrors();
            }
        }

        /// <summary>
        /// Runs on a ThreadPool thread. A failed check stores its exception message as the object's
        /// AuthenticationError, and the grid is then updated on the UI thread through Invoke. The
        /// outer catch reports anything else, including a failing Invoke.
        /// </summary>
        private void CheckAuthentication(object state)
        {
            try
            {
                ImportLinkedObject obj = (ImportLinkedObject)state;
                try
                {
                    importer.CheckLinkedObjectAuthentication(obj);
                }
                catch (Exception ex)
                {
                    BaseProject.ShowErrorMessage(ex, true);
                    obj.Properties.AuthenticationError = ex.Message;
                }
                // Grid controls may only be changed on the UI thread, so the update is marshalled
                // there; Invoke blocks this pool thread until it completes.
                this.Invoke(new Action(UpdatePasswordErrors));
            }
            catch (Exception ex)
            {
                BaseProject.ShowErrorMessage(ex, true);
            }
        }

        /// <summary>
        /// Copies every row's AuthenticationError into the name column and enables Next only when
        /// the importer says all referenced-object authentication is valid. Exceptions are reported
        /// rather than propagated.
        /// </summary>
        private void UpdatePasswordErrors()
        {
            try
            {
                foreach (DataGridViewRow row in uxPasswordGrid.Rows)
                {
                    row.Cells[uxRefObjAuthObjNameCol.Index].ErrorText = ((ImportLinkedObject)row.Tag).Properties.AuthenticationError;
                }
                uxWizard.NextEnabled = importer.ReferencedObjectAuthenticationValid;
            }
            catch (Exception ex)
            {
                BaseProject.ShowErrorMessage(ex, true);
            }
        }

        /// <summary>
        /// Writes the edited credential cell back to the row's linked object. For Windows
        /// authentication it also re-checks the connection synchronously on the UI thread.
        /// </summary>
        private void HandlePasswordGridCellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (!initializingPasswords && e.RowIndex >= 0)
            {
                somethingChanged = true;
                DataGridViewRow row = uxPasswordGrid.Rows[e.RowIndex];
                DataGridViewCell winAuthCheck = row.Cells[uxRefObjAuthObjWinAuthCol.Index];
                DataGridViewCell user = row.Cells[uxRefObjAuthObjUserCol.Index];
                DataGridViewCell pass = row.Cells[uxRefObjAuthObjPassCol.Index];
                ImportLinkedObject linkedObject = (ImportLinkedObject)row.Tag;

                if (e.ColumnIndex == uxRefObjAuthObjWinAuthCol.Index)
                {
                    // The checkbox value is a bool here because
                    // OnPasswordGridCellDirtyStateChanged commits the edit as soon as the box is
                    // clicked.
                    linkedObject.Properties.WindowsAuthentication = (bool)winAuthCheck.Value;
                    user.ReadOnly = linkedObject.Properties.WindowsAuthentication;
                    pass.ReadOnly = linkedObject.Properties.WindowsAuthentication;
                }
                else if (e.ColumnIndex == uxRefObjAuthObjUserCol.Index)
                {
                    linkedObject.Properties.UserName = (string)user.Value;
                }
                else if (e.ColumnIndex == uxRefObjAuthObjPassCol.Index)
                {
                    linkedObject.Properties.Password = (string)pass.Value;
                }
                // This synchronous check follows any column change while Windows authentication is
                // on. Checks for entered credentials are instead queued from
                // uxPasswordGrid_CellEndEdit.
                if (linkedObject.Properties.WindowsAuthentication)
                {
                    try
                    {
                        importer.CheckLinkedObjectAuthentication(linkedObject);
                    }
                    catch (Exception ex)
                    {
                        BaseProject.ShowErrorMessage(ex, true);
                        linkedObject.Properties.AuthenticationError = ex.Message;
                    }
                }
                UpdatePasswordErrors();
            }
        }

        //
        // Summary Page
        //

        private void HandleFinishPageShowFromNext(object sender, EventArgs e)
        {
            // bold font is used for showing the profiles that *will* be migrated
            uxSummaryPanel.Font = new Font(SystemFonts.DialogFont, FontStyle.Bold);
            // The summary is rebuilt each time the page is shown. The profile list comes first,
            // then one group each for workflows, starting rules and used referenced objects.
            uxSummaryPanel.BringToFront();

            // Counts rows that map to a different profile; the count appears in the collapsed
            // heading.
            int profilesChanged = 0;
            uxProfilesSummary.ClearContents();
            // For right-to-left layouts the arrow is reversed so the text still reads from the old
            // profile to the new one.
            string profileFormat = this.RightToLeft == RightToLeft.Yes ? "{1} ← {0}" : "{0} → {1}";
            // start off adding controls at this y-coordinate
            int yOffset = GroupBoxTopPadding;
            // profiles might have been modified in the server after preview; migrate only the selected ones
            importer.ClearAllWFNamesToExclude();
            // The exclusion list was cleared just above and is rebuilt here from the current grid
            // rows.
            foreach (DataGridViewRow row in uxProfiles.Rows)
            {
                // Column 0 holds the imported profile and column 1 the chosen replacement. A
                // column 1 value that is not a ConnectionProfile becomes null and counts as
                // unchanged.
                ImportConnectionProfile oldProfile = row.Cells[0].Value as ImportConnectionProfile;
                ConnectionProfile newProfile = row.Cells[1].Value as ConnectionProfile;
                string prefix;
                if (newProfile == null || oldProfile.IsEqual(newProfile))
                {
                    prefix = Resources.ImportDontMigrate;
                    // When profilesRemoved is true, unchanged profiles are shown as not used, and
                    // the importer is told to exclude workflows for that profile name.
                    if (profilesRemoved)
                    {
                        prefix = Resources.ImportDontUse;
                        importer.AddWFNameToExclude(oldProfile.ProfileName);
                    }
                }
                else
                {
                    // For a changed profile, the text after the arrow is the new profile's
                    // ToString.
                    prefix = row.Cells[1].Value.ToString();
                    profilesChanged++;
                }
                Label l = new Label();
                l.Location = new System.Drawing.Point(GroupBoxLeftPadding, yOffset);
                l.Width = uxProfilesSummary.Width - GroupBoxLeftPadding - GroupBoxRightPadding; // make sure this label can grow horizontally but not vertically
                l.Font = SystemFonts.DefaultFont;
                l.AutoEllipsis = true;
                l.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                l.Text = String.Format(profileFormat, row.Cells[0].Value, prefix);
                uxProfilesSummary.Controls.Add(l);
                // Labels are stacked vertically. For example, with a height of 13 and Margin.Top
                // of 3, each label sits 16 pixels below the previous one.
                yOffset += l.Height + l.Margin.Top;
            }
            uxProfilesSummary.ExpandedText = CommonWorkflowStrings.ConnectionProfiles;
            // The collapsed heading shows the count of changed profiles, e.g. "{profiles heading}
            // … 2", formatted by the resource string.
            uxProfilesSummary.CollapsedText = string.Format(Resources.ImportSummary_ProfilesChanged, CommonWorkflowStrings.ConnectionProfiles, profilesChanged);
            uxProfilesSummary.Height = yOffset + 6; // show a little extra padding on the bottom

            // create summary texts
            string[] actionStrings = { CommonWorkflowStrings.Action_Publish, Resources.ImportSummary_Rename, Resources.ImportSummary_Replace, Resources.ImportSummary_Preview };
            // The two arrays are parallel: actionStrings[i] titles the items whose PublishAction
            // equals types[i], and the array order sets the display order. Items with any other
            // action, such as Exclude, are not listed.
            object[] types = { ImportAction.DoNothing, ImportAction.Rename, ImportAction.Conflict, ImportAction.ExcludePreviouslyPublished };
            MakeSummary(actionStrings, types, uxWorkflowsSummary, CommonWorkflowStrings.Workflows, importer.GetWorkflowNames());
            MakeSummary(actionStrings, types, uxRulesSummary, CommonWorkflowStrings.StartingRules, importer.GetAllRuleNames());
            string[] names = { CommonWorkflowStrings.Attachments, CommonWorkflowStrings.EmailServers, CommonWorkflowStrings.DataSources, CommonWorkflowStrings.DistributedProcessingServers, CommonWorkflowStrings.WebServices };
            object[] linkedTypes = { ImportNameType.Attachment, ImportNameType.EmailServer, ImportNameType.DataSource, ImportNameType.DistributedProcessingServer, ImportNameType.WebServiceServer };
            // Referenced objects are grouped by ImportNameType instead of action, and only those
            // marked IsUsed are included.
            MakeSummary(names, linkedTypes, uxAttachmentsSummary, CommonWorkflowStrings.ReferencedObjects, importer.GetAllLinkedObjects().Where(x => x.IsUsed));
        }

        /// <summary>
        /// Fills a collapsible group with one titled list per matching type or action. First, each
        /// enabled and valid item becomes a label in the bucket whose index matches. The second
        /// step stacks the titles with their items and records the edge of the title column. The
        /// last step lines every item label up beside that column. The group is hidden when there
        /// is nothing to show.
        /// </summary>
        private void MakeSummary(string[] actionStrings, object[] types, CollapsibleGroupBox2 parent, string itemName, IEnumerable<ImportName> items)
        {
            parent.ClearContents();
            if (!items.Any())
            {
                parent.Visible = false;
                return;
            }
            int rightestActionColumn = -1;
            int yOffset = GroupBoxTopPadding; // start off adding controls at this y coordinate
            List<Label>[] sortedLabels = new List<Label>[types.Length];
            for (int i = 0; i < sortedLabels.Length; i++)
            {
                sortedLabels[i] = new List<Label>();
            }
            // The first item decides how every item is bucketed: linked objects by ImportNameType,
            // everything else by PublishAction.
            bool isLinkedObject = items.First() is ImportLinkedObject;
            foreach (ImportName item in items)
            {
                if (item.IsEnabled && item.IsValid)
                {
                    // put it in its sorted list
                    int sortIndex;
                    if (isLinkedObject)
                    {
                        // FindIndex returns -1 when the value is not in types, and such items are
                        // skipped below.
                        sortIndex = Array.FindIndex(types, x => item.ImportNameType == (ImportNameType)x);
                    }
                    else
                    {
                        sortIndex = Array.FindIndex(types, x => item.PublishAction == (ImportAction)x);
                    }
                    if (sortIndex != -1)
                    {
                        Label l = new Label();
                        l.AutoEllipsis = true;
                        l.Font = SystemFonts.DefaultFont;
                        l.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                        // Renamed items show old and new names with the arrow; others show their
                        // publishing name.
                        if (item.PublishAction == ImportAction.Rename)
                        {
                            string format = this.RightToLeft == RightToLeft.Yes ? "{1} ← {0}" : "{0} → {1}";
                            l.Text = String.Format(format, item.OldName, item.NewName);
                        }
                        else
                        {
                            l.Text = item.PublishingName;
                        }
                        // The height is fixed now because the stacking loop advances yOffset by
                        // l.Height before the label is laid out.
                        l.Height = l.PreferredHeight;
                        sortedLabels[sortIndex].Add(l);
                    }
                }
            }
            // Items may all be disabled, invalid or unmatched even when the sequence was not
            // empty.
            if (sortedLabels.All(x => x.Count == 0))
            {
                parent.Visible = false;
                return; // Everything was disabled; hide this item.
            }
            parent.Visible = true;

            // adjust each collection's y-coordinates; find right most action contol
            for (int i = 0; i < sortedLabels.Length; i++)
            {
                // While rightestActionColumn is still -1, no title has been placed. That is also
                // how the first group is recognised, so it gets no spacing above it.
                if (sortedLabels[i].Count > 0)
                {
                    // space between each list
                    if (rightestActionColumn != -1)
                    {
                        // One font height of blank space separates consecutive groups.
                        yOffset += Font.Height;
                    }
                    // add the list's title as a control
                    Label actionLabel = new Label();
                    actionLabel.AutoSize = true;
                    actionLabel.Font = SystemFonts.DefaultFont;
                    actionLabel.Text = actionStrings[i];
                    parent.Controls.Add(actionLabel);

                    if (this.RightToLeft == RightToLeft.Yes)
                    {
                        // In right-to-left layouts the title hugs the right edge. The smallest
                        // Left is tracked, so item labels can be fitted to the left of every
                        // title.
                        actionLabel.Location = new System.Drawing.Point(parent.Width - actionLabel.Width - GroupBoxLeftPadding, yOffset);
                        // since width can be set here, and so can't right edge
                        actionLabel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
                        if (rightestActionColumn == -1 || actionLabel.Left < rightestActionColumn)
                        {
                            rightestActionColumn = actionLabel.Left;
                        }
                    }
                    else
                    {
                        actionLabel.Location = new System.Drawing.Point(GroupBoxLeftPadding, yOffset);
                        // In left-to-right layouts the largest Right is tracked. For example,
                        // titles 50 and 70 pixels wide at a padding of 10 give 80, and every item
                        // then starts at 80 plus LabelSpacing.
                        if (actionLabel.Right > rightestActionColumn)
                        {
                            rightestActionColumn = actionLabel.Right;
                        }
                    }
                    // add all the stuff to the display location, & update the next offset
                    foreach (Label l in sortedLabels[i])
                    {
                        parent.Controls.Add(l);
                        // Each group's first item shares the title's y-coordinate, so it sits on
                        // the same line, beside the title.
                        l.Top = yOffset;
                        yOffset += l.Height + l.Margin.Top;
                    }
                }
            }

            // all titles have been right-aligned, so now set the adjusting the other column
            for (int i = 0; i < sortedLabels.Length; i++)
            {
                // This second pass needs the final title-column edge, which is only known once
                // every title has been placed.
                foreach (Label l in sortedLabels[i])
                {
                    if (this.RightToLeft == RightToLeft.Yes)
                    {
                        l.Left = GroupBoxLeftPadding;
                        // The items fill the space from the left padding up to LabelSpacing short
                        // of the leftmost title.
                        l.Width = rightestActionColumn - GroupBoxLeftPadding - LabelSpacing;
                    }
                    else
                    {
                        l.Left = rightestActionColumn + LabelSpacing;
                        // The items stretch from just past the title column to the right padding.
                        l.Width = parent.Width - l.Left - GroupBoxRightPadding;
                    }
                }
            }

            // set the collapsed/expanded text and height of space needed
            parent.ExpandedText = itemName;
            // For example, buckets of 3, 0 and 2 under Publish, Rename and Replace give "Workflows
            // (Publish 3, Replace 2)".
            parent.CollapsedText = GetSummarySummary(itemName, actionStrings, sortedLabels);
            parent.Height = parent.ExpandedPreferredHeight;
        }

        /// <summary>
        /// Joins "action count" pairs for the non-empty buckets with ", " and wraps them in
        /// parentheses after startText. actions and labels are read by the same index, so they must
        /// be the same length.
        /// </summary>
        private string GetSummarySummary(string startText, string[] actions, List<Label>[] labels)
        {
            string summarySummary = string.Empty;
            for (int i = 0; i < actions.Length; i++)
            {
                if (labels[i].Count > 0)
                {
                    if (summarySummary.Length > 0)
                    {
                        summarySummary += ", ";
                    }
                    summarySummary += String.Format("{0} {1}", actions[i], labels[i].Count);
                }
            }

            return String.Format("{0} ({1})", startText, summarySummary);
        }

        /// <summary>
        /// Finishing only migrates the changed connection profiles; e.Cancel is left untouched.
        /// </summary>
        private void importWizard_Finish(object sender, System.ComponentModel.CancelEventArgs e)
        {
            MigrateProfiles();
        }

        private void MigrateProfiles()
        {
            // lock/disable actions during importing to avoid toggle-related concurrency issues
            using (new ConnectionProfileManager())
            {
                // A default workflow connection is held open for the whole update loop and
                // disposed with the profile manager scope.
                using (WorkflowConnection.CreateDefaultConnection())
                {
                    // The grid row index is used to index this list, so the grid rows must be in
                    // the same order as importer.GetProfiles.
                    ReadOnlyCollection<ImportConnectionProfile> profiles = importer.GetProfiles();
                    for (int row = 0; row < uxProfiles.Rows.Count; row++)
                    {
                        DataGridViewRow dataRow = uxProfiles.Rows[row];
                        if (dataRow.Cells[1].Value is ConnectionProfile)
                        {
                            ConnectionProfile newProfile = dataRow.Cells[1].Value as ConnectionProfile;
                            // This is the same changed test as the summary page uses, so exactly
                            // the rows shown there as changed are migrated.
                            if (newProfile != null && !(dataRow.Cells[0].Value as ImportConnectionProfile).IsEqual(newProfile))
                            {
                                // The chosen profile is wrapped in an ImportConnectionProfile
                                // bound to this importer before the importer replaces the old one.
                                importer.UpdateConnectionProfiles(profiles[row], new ImportConnectionProfile(importer, newProfile));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Re-applies the editable or read-only state of every row from the ImportName stored in
        /// its Tag.
        /// </summary>
        private void RefreshGridEnabled(DataGridView grid)
        {
            foreach (DataGridViewRow row in grid.Rows)
            {
                ImportName item = (ImportName)row.Tag;
                SetEnabledInUI(item, row, grid);
            }
        }

        private void SetEnabledInUI(ImportName importItem, DataGridViewRow row, DataGridView namesGrid)
        {
            // if the publish action is not rename, then the new name cell is readonly and
            // the grid's editmode doesn't allow editing.  if the action is underway though
            // the row's cells need to be set to readonly to indicate that they're disabled too
            bool isProcedureRow = false;
            DataGridViewCell newNameCell;
            // The grid instance decides which column holds the new name. Any grid other than the
            // two workflow grids is treated as the rules grid.
            if (namesGrid == uxUnconflictingWorkflowsGrid)
            {
                newNameCell = row.Cells[uxWorkflowNewNames.Index];
            }
            else if (namesGrid == uxConflictingWorkflowsGrid)
            {
                newNameCell = row.Cells[uxConflictingWorkflowNewNames.Index];
            }
            else
            {
                // assume it's the rules page
                newNameCell = row.Cells[uxRuleNewNames.Index];
                isProcedureRow = true;
            }
            
            // The new name is disabled unless the action is Rename and the item allows renaming.
            bool isDisabled = ((importItem.PublishAction != ImportAction.Rename) || !importItem.CanRename);
            newNameCell.ReadOnly = isDisabled;
            newNameCell.Style.BackColor = isDisabled ?
                Color.WhiteSmoke : 
                Color.White;

            if (isProcedureRow)
            {
                // Excluded rules get a read-only publish checkbox, which SetSelectedRulesEnabled
                // then skips. The cell is invalidated so it repaints in its new state.
                row.Cells[uxRulePublishEnabled.Index].ReadOnly = importItem.PublishAction == ImportAction.Exclude;
                namesGrid.InvalidateCell(row.Cells[uxRulePublishEnabled.Index]);
            }
        }

        /// <summary>
        /// Copies each row's ImportName.ErrorText into the grid's name column, which shows the
        /// error icon. The column is chosen by grid, and the unconflicting-workflows column is the
        /// default.
        /// </summary>
        private void RefreshValidIcons(DataGridView grid)
        {
            int nameCol;
            if (grid == uxRuleNamesGrid)
            {
                nameCol = uxRuleNewNames.Index;
            }
            else if (grid == uxConflictingWorkflowsGrid)
            {
                nameCol = uxConflictingWorkflowNewNames.Index;
            }
            else if (grid == uxAttachments)
            {
                nameCol = uxAttachmentNewName.Index;
            }
            else if (grid == uxPasswordGrid)
            {
                nameCol = uxRefObjAuthObjNameCol.Index;
            }
            else
            {
                nameCol = uxWorkflowNewNames.Index;
            }
            foreach (DataGridViewRow row in grid.Rows)
            {
                row.Cells[nameCol].ErrorText = ((ImportName)row.Tag).ErrorText;
            }
        }
        
        /// <summary>
        /// Adjusts the editing mode to where the grid was clicked, and opens the matching context
        /// menu on a right-click. Clicks outside any cell end editing and require a keystroke or F2
        /// to start again. A click on a cell makes it current and selects its row if it was not
        /// selected already, so the menu acts on the row under the pointer.
        /// </summary>
        private void ClickedGrid(object sender, EventArgs e)
        {
            DataGridView grid = sender as DataGridView;
            MouseEventArgs me = e as MouseEventArgs;
            if (grid == null || me == null)
            {
                return;
            }
            DataGridView.HitTestInfo hit = grid.HitTest(me.X, me.Y);
            if (hit.RowIndex < 0 || hit.ColumnIndex < 0)
            {
                grid.EditMode = DataGridViewEditMode.EditOnKeystrokeOrF2;
                grid.EndEdit();
            }
            else
            {
                grid.EditMode = DataGridViewEditMode.EditOnEnter;
                if (!grid[hit.ColumnIndex, hit.RowIndex].Selected)
                {
                    grid.CurrentCell = grid[hit.ColumnIndex, hit.RowIndex];
                    grid.Rows[hit.RowIndex].Selected = true;
                }
            }
            // The menu is shown only when some row is selected; the rules grids and the workflow
            // grids each have their own menu.
            if (grid.SelectedRows.Count > 0 && me.Button == MouseButtons.Right)
            {
                if (grid == uxRuleNamesGrid || grid == uxRuleWorkflowsGrid)
                {
                    ShowRuleContextMenu(grid, me.X, me.Y);
                }
                else if (grid == uxUnconflictingWorkflowsGrid || grid == uxConflictingWorkflowsGrid)
                {
                    ShowWorkflowContextMenu(grid, me.X, me.Y);
                }
            }
            // This raises the form's own Click event after the grid has been handled.
            base.OnClick(e);
        }

        /// <summary>
        /// Applies the ImportAction stored in the clicked menu item's Tag. Items already checked,
        /// and items whose Tag is not an ImportAction, are ignored. On the rules page the action
        /// goes to SetRuleActions, with ShouldSetAll deciding the scope; on any other page it goes
        /// to the selected workflows.
        /// </summary>
        private void uxContextItem_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem item = sender as ToolStripMenuItem;
            if (item != null && item.CheckState != CheckState.Checked && item.Tag is ImportAction)
            {
                if (uxWizard.Page == uxRulesPage)
                {
                    SetRuleActions((ImportAction)item.Tag, ShouldSetAll(sender));
                }
                else
                {
                    SetSelectedWorkflows((ImportAction)item.Tag);
                }
            }
        }
    }
}
