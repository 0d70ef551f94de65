/*
 * Edits a list of metadata items whose record tags hold the items themselves. LoadInternal builds
 * the records from Value and SaveInternal gathers the tags back in list order. New and edited
 * items pass through PDFMetadataItemDialog in OnEditRecord. The context menu's read entry sets
 * addingReadItem for the length of one AddNewRecord call, which is how a new item gets
 * IsReadMetadata.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Obnevio.UI;
using Obnevio.UI.EditPanel;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.PDF.UI
{
    /// <summary>
    /// Edits the metadata items of the PDF metadata activity as a list: Add (and the context menu's
    /// read entry) and double click open PDFMetadataItemDialog; the items are written back in list order.
    /// </summary>
    public class PDFMetadataItemEditControl : EditRecordControl
    {
        private bool addingReadItem;

        public PDFMetadataItemEditControl()
        {
            this.RecordList.AllowReordering = true;
            this.RecordList.AddContextMenuItem(CommonWorkflowStrings.Read + "...", 0, (s, e) =>
            {
                // The flag is reset in the finally, so a failure cannot leave later Adds creating
                // read items.
                this.addingReadItem = true;
                try { this.RecordList.AddNewRecord(); }
                finally { this.addingReadItem = false; }
            });
        }

        protected override void LoadInternal()
        {
            // PreventLoad is held while the records are rebuilt and cleared afterwards.
            this.PreventLoad = true;
            this.RecordList.ClearRecords(false);
            foreach (PDFMetadataItem item in this.Value as List<PDFMetadataItem> ?? new List<PDFMetadataItem>())
                this.RecordList.AddRecord(item.Title, null, item);
            this.PreventLoad = false;
        }

        protected override void SaveInternal()
        {
            List<PDFMetadataItem> items = this.RecordList.Records.Select(record => (PDFMetadataItem)record.Tag).ToList();
            List<PDFMetadataItem> old = this.Value as List<PDFMetadataItem>;
            // Value is replaced only when the items or their order differ from the stored list,
            // compared item by item with Equals.
            if (old == null || !old.SequenceEqual(items))
                this.Value = items;
        }

        protected override void OnEditRecord(RecordList.EditRecordEventArgs e)
        {
            PDFMetadataItem item = e.RecordTag as PDFMetadataItem;
            // An existing item is edited on a clone, so cancelling leaves the record's item
            // unchanged.
            item = item == null ? new PDFMetadataItem { IsReadMetadata = this.addingReadItem } : item.Clone();
            if (e.Action == RecordList.EditRecordSourceAction.Copy)
                item.TokenId = System.Guid.NewGuid();
            using (PDFMetadataItemDialog dialog = new PDFMetadataItemDialog(this.Context.Instance as IActivityProxyEx, item))
            {
                dialog.ReadOnly = this.ReadOnly;
                // Any dialog result other than OK cancels the edit, and the record keeps its old
                // tag and title.
                e.Cancel = dialog.ShowDialogRtl(this) != DialogResult.OK;
                if (!e.Cancel)
                {
                    e.NewRecordTag = dialog.Item;
                    e.NewTitle = dialog.Item.Title;
                }
            }
        }
    }
}
