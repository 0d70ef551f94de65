/*
 * Imports mail-merge field names from a Word document into a designer fields grid, skipping names
 * the grid already lists. ImportFields gets the document either from the activity's workflow
 * attachment, downloaded to a temp file once the user agrees, or from a file the user picks. It
 * then reads the field names through Aspose.Words mail merge. If no fields are found and non-merge
 * fields are off, it asks the user, rescans with them on, and sets that flag in the options panel.
 * Each new row's type comes from GetTypeDisplay, which maps a matching data token's CLR type
 * through GetMergeFieldType or falls back to the default entry.
 */
using Aspose.Words;
using Obnevio.UI;
using Obnevio.Workflow.Activities.DocumentEditing;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.Designer;
using Obnevio.Workflow.Objects;
using Obnevio.Workflow.Runtime.DocumentEditing;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace Obnevio.Workflow.Activities.DocumentEditing.UI
{
    public static class UIHelper
    {
        internal static void ImportFields(Control parent, DataGridViewEx fieldsGrid, MailMergeOptionsPanel optionsPanel, Dictionary<MergeFieldType, Obnevio.Collections.Display<MergeFieldType>> typeMap, int fieldColumnIndex, Obnevio.Workflow.ComponentModel.IActivityProxyEx activityProxy, Dictionary<string, Obnevio.Collections.Display<Obnevio.Workflow.ComponentModel.DataToken>> dataTokens = null)
        {
            try
            {
                var activityProxyEx = activityProxy as Obnevio.Workflow.Activities.DocumentEditing.ManipulateWordDocumentActivityProxy;
                LicenseUtil.InitializeAspose();

                // Seeding the set with the grid's current names lets the later Add calls reject
                // both names already in the grid and names the document repeats, so each name
                // yields at most one row.
                HashSet<string> existentFieldNames = new HashSet<string>();
                foreach (DataGridViewRow row in fieldsGrid.Rows)
                    existentFieldNames.Add(Convert.ToString(row.Cells[fieldColumnIndex].Value));

                Document doc = null;
                WorkflowAttachmentFile source = null;
                if (activityProxyEx != null)
                    source = activityProxyEx.Attachment;

                // With no attachment, or when the user answers No, control falls through to the
                // open-file dialog instead of cancelling.
                if (source != null && RtlMessageBox.Show(parent, string.Format(Resources.DiscoverAttachedWorkflowFields, source.Name), "Obnevio Workflow Designer 10.2", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    // download the attachment into a distinct temp file
                    var path = Path.Combine(Path.GetTempPath(), string.Format("{0}{1}", Guid.NewGuid(), source.Extension));
                    try
                    {
                        var attachment = Obnevio.Workflow.Actions.ActivityActions.GetAttachment(source.Id);
                        using (var downloadStream = attachment.OpenDownloadFileStream())
                        {
                            downloadStream.StreamToFile(path);
                            doc = new Document(path);
                        }
                    }
                    finally
                    {
                        // The temp copy is removed whether loading succeeded or threw, and a
                        // failed delete is swallowed so it cannot replace the load result or
                        // error.
                        try { File.Delete(path); } catch { }
                    }
                }
                else
                {
                    using (OpenFileDialog dlg = new OpenFileDialog())
                    {
                        if (dlg.ShowDialog(parent) == DialogResult.OK)
                            doc = new Document(dlg.FileName);
                        else
                            return;
                    }
                }

                // The panel's flag decides whether non-merge fields count on this first pass.
                doc.MailMerge.UseNonMergeFields = optionsPanel.Flags.HasFlag(MailMergeFlags.UseNonMergeFields);
                int n = 0;
                foreach (string fieldName in doc.MailMerge.GetFieldNames())
                {
                    // n counts every returned name, duplicates included, so the fallback below
                    // runs only when the document yields no names at all. For example, if the grid
                    // holds "Name" and the document returns "Name" and "Date", n is 2 and only
                    // "Date" is added.
                    ++n;
                    if (!existentFieldNames.Add(fieldName))
                        continue;
                    var typeDisplay = GetTypeDisplay(typeMap, dataTokens, fieldName);
                    fieldsGrid.Rows.Add(fieldName, string.Empty, typeDisplay, new MailMergeFieldOptions());
                }
                if (n == 0 && !doc.MailMerge.UseNonMergeFields)
                {
                    doc.MailMerge.UseNonMergeFields = true;
                    bool proceed = false;
                    foreach (string fieldName in doc.MailMerge.GetFieldNames())
                    {
                        if (!existentFieldNames.Add(fieldName))
                            continue;
                        // The question is asked once, on the first name not already in the grid.
                        // No or Cancel returns without adding rows, while Yes also sets the flag
                        // on the panel so later merges use the same setting.
                        if (!proceed)
                        {
                            DialogResult result = RtlMessageBox.Show(parent, Resources.NoStandardFieldsDetected, "Obnevio Workflow Designer 10.2", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                            if (result == DialogResult.Yes)
                            {
                                proceed = true;
                                optionsPanel.Flags |= MailMergeFlags.UseNonMergeFields;
                            }
                            else
                            {
                                return;
                            }
                        }
                        var typeDisplay = GetTypeDisplay(typeMap, dataTokens, fieldName);
                        fieldsGrid.Rows.Add(fieldName, string.Empty, typeDisplay, new MailMergeFieldOptions());
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures from licensing, download, loading or grid updates are shown in the
                // short error dialog instead of reaching the caller.
                ShortErrorDialog.ShowDialog(ex, parent);
            }
        }

        private static Obnevio.Collections.Display<MergeFieldType> GetTypeDisplay(Dictionary<MergeFieldType, Obnevio.Collections.Display<MergeFieldType>> typeMap, Dictionary<string, Obnevio.Collections.Display<Obnevio.Workflow.ComponentModel.DataToken>> dataTokens, string value)
        {
            // typeMap must hold a Default entry, since the indexer throws otherwise and
            // ImportFields would report that as an error.
            var typeDisplay = typeMap[MergeFieldType.Default];
            Obnevio.Collections.Display<DataToken> dataToken;
            if (dataTokens != null && dataTokens.TryGetValue(value, out dataToken))
            {
                var type = GetMergeFieldType(dataToken.Value.Type);
                // A fresh Display is built from the enum's display name rather than taken from
                // typeMap.
                typeDisplay = new Obnevio.Collections.Display<MergeFieldType>(type, AttributeHelper.GetEnumDisplayName(type));
            }
            return typeDisplay;
        }

        private static MergeFieldType GetMergeFieldType(Type type)
        {
            // Comparisons are on exact types, so int gives Integer and float gives Number, while
            // unlisted types such as byte, nullable int or custom classes give Default.
            if (type == typeof(string))
                return MergeFieldType.String;
            else if (type == typeof(DateTime))
                return MergeFieldType.DateTime;
            else if (type == typeof(bool))
                return MergeFieldType.Boolean;
            else if (type == typeof(decimal) || type == typeof(float) || type == typeof(double))
                return MergeFieldType.Number;
            else if (type == typeof(short) || type == typeof(int) || type == typeof(long))
                return MergeFieldType.Integer;
            return MergeFieldType.Default;
        }
    }
}
