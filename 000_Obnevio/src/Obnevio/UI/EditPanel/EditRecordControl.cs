using System;
using System.Windows.Forms;

namespace Obnevio.UI.EditPanel
{
    /// <summary>
    /// An edit control for a list property, shown as a RecordList: derived controls load the
    /// records (LoadInternal), build the value back from them (SaveInternal) and edit a record
    /// (OnEditRecord); every change of the records saves.
    /// </summary>
    public class EditRecordControl : EditPanelControlBase
    {
        private readonly RecordList recordList = new RecordList();

        public EditRecordControl()
        {
            this.recordList.Dock = DockStyle.Fill;
            this.recordList.HandleEditRecord += (s, e) => this.OnEditRecord(e);
            this.recordList.IsTitleUnique += (s, e) => e.IsUnique = this.OnGetIsTitleUnique(e);
            this.recordList.ContentsChanged += (s, e) => { if (!this.PreventLoad) this.Save(); };
            this.Controls.Add(this.recordList);
        }

        protected RecordList RecordList
        {
            get { return this.recordList; }
        }

        /// <summary>Fills in the new title, values and tag of the record (or cancels).</summary>
        protected virtual void OnEditRecord(RecordList.EditRecordEventArgs e)
        {
            e.Cancel = true;
        }

        /// <summary>Whether no other thing has the title; the records' own titles are checked already.</summary>
        protected virtual bool OnGetIsTitleUnique(RecordList.IsTitleUniqueArgs e)
        {
            return true;
        }

        /// <summary>The title numbered to be unique among the records.</summary>
        protected string GetUniqueTitle(string title)
        {
            return this.recordList.GetUniqueTitle(title);
        }

        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();
            this.recordList.ReadOnly = this.ReadOnly;
        }
    }
}
