/*
 * Provides a Windows Forms editor for a list of CreateTokenInformation items. Each item is shown
 * as a record with an action column and a value preview, and the record carries the item itself as
 * its tag. LoadInternal fills the record list from Value and SaveInternal rebuilds the list from
 * the record tags, so record order and tags are the data the control keeps. Adding, copying and
 * editing open CreateTokenDialog for new tokens or UpdateTokenDialog for existing ones, and a
 * separate button and menu item add or convert entries that refer to tokens already defined
 * elsewhere. The token service of the activity proxy in Context is used to check title uniqueness
 * and to find the owner of an existing token.
 */
namespace Obnevio.Workflow.Activities.CreateToken.UI
{
    using Obnevio.Collections;
    using Obnevio.Project;
    using Obnevio.UI.EditPanel;
    using static Obnevio.UI.RecordList;
    using Obnevio.Workflow;
    using Obnevio.Workflow.ComponentModel;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Text;
    using System.Windows.Forms;

    public class CreateTokenEditControl : EditRecordControl
    {
        /// <summary>
        /// Positions of the create and modify items in the record list's context menu; they follow
        /// the order of the first two AddContextMenuItem calls in the constructor and are used to
        /// enable or disable those items.
        /// </summary>
        private const int IndexOfCreateMenuItem = 0;
        private const int IndexOfModifyMenuItem = 1;
        private IContainer components;
        private Button uxModifyExisting;
        /// <summary>
        /// Index of the convert item in the context menu, set once the constructor has added it; -1
        /// until then.
        /// </summary>
        private int IndexOfConvertTokenMenuItem = -1;

        public CreateTokenEditControl()
        {
            this.InitializeComponent();

            // The list's own add-new row is turned off; adding goes through the create menu item
            // and the modify button.
            base.RecordList.ShowAddNew = false;
            base.RecordList.AddContextMenuItem(Resources.CreateToken_NewButtonText, IndexOfCreateMenuItem, new EventHandler(this.OnCreateNewToken));
            base.RecordList.AddContextMenuItem(Resources.CreateToken_ModifyButtonText, IndexOfModifyMenuItem, new EventHandler(this.OnModifyExistingToken));
            // An item with no text or handler is added just before the convert item and is shown
            // by the same rule as it.
            base.RecordList.AddContextMenuItem(null, -1, null, this.ShowConvertTokenAction);
            base.RecordList.AddContextMenuItem(Resources.CreateToken_ConvertToExistingToken, -1, this.OnConvertToExistingTokenInfo, this.ShowConvertTokenAction);
            // The convert item was the last one added, so its index is the current item count
            // minus one.
            this.IndexOfConvertTokenMenuItem = base.RecordList.ContextMenuStrip.Items.Count - 1;
            base.RecordList.AllowReordering = true;
            base.RecordList.AddButtonText = Resources.CreateToken_NewButtonText;
            base.RecordList.DefaultTitle = Resources.CreateToken_TokenTitle;
            // New records start with the creating-new action and an empty value, in the same
            // column order as Subjects.
            base.RecordList.DefaultValues = new[] { Resources.CreateToken_CreatingNew, string.Empty };
            base.RecordList.Subjects = new[] { Resources.CreateToken_Action, Resources.CreateToken_TokenValue };

            // Places the modify button to the right of the add button, separated by both margins;
            // SetLayout redoes this when the layout is right to left.
            this.uxModifyExisting.Left = base.RecordList.AddButtonBounds.Right + base.RecordList.AddButtonMargin.Right + this.uxModifyExisting.Margin.Left;
        }

        protected override Type ExpectedValueTypeInternal
        {
            get { return typeof(List<CreateTokenInformation>); }
        }

        protected override void LoadInternal()
        {
            // PreventLoad is held true while the records are rebuilt, so a LoadInternal call made
            // during that time does nothing; RefreshValue clears it first to force a load.
            if (!base.PreventLoad)
            {
                base.PreventLoad = true;
                var values = this.Value as List<CreateTokenInformation>;
                base.RecordList.ClearRecords(false);
                if (values != null)
                {
                    var recordsToAdd = new List<Pair<string, object[]>>();
                    foreach (var info in values)
                    {
                        var title = info.Title;
                        // An item with no title gets a unique one built from the default token
                        // title.
                        if (string.IsNullOrEmpty(title))
                        {
                            title = this.GetUniqueTitle(Resources.CreateToken_TokenTitle);
                        }

                        var tokenValue = this.GetValuesAsStrings(info);
                        recordsToAdd.Add(new Pair<string, object[]>(title, tokenValue));
                    }

                    // The items themselves become the record tags, in the same order as the
                    // records, which SaveInternal relies on.
                    var tagsToAdd = values.ToArray();
                    base.RecordList.AddRecordRange(recordsToAdd.ToArray(), tagsToAdd);
                }

                base.PreventLoad = false;
            }
        }

        protected override void SaveInternal()
        {
            var tokens = new List<CreateTokenInformation>();
            foreach (var record in base.RecordList.Records)
            {
                tokens.Add((CreateTokenInformation)record.Tag);
            }

            var oldValues = this.Value as List<CreateTokenInformation>;
            // Value is replaced only when the new list differs by count or by any item's Equals,
            // so an unchanged list does not set Value again.
            if (oldValues == null || !this.IsEqualTo(oldValues, tokens))
            {
                this.Value = tokens;
            }
        }

        private void OnCreateNewToken(object sender, EventArgs e)
        {
            base.RecordList.AddNewRecord();
        }

        private void OnModifyExistingToken(object sender, EventArgs e)
        {
            // The modify menu item just triggers the button's click, so both share
            // uxModifyExisting_Click.
            this.uxModifyExisting.PerformClick();
        }

        private void OnConvertToExistingTokenInfo(object sender, EventArgs e)
        {
            // The menu item's tag holds the record it was opened on, and that record's tag holds
            // the token item.
            var item = (ToolStripMenuItem)sender;
            var record = (Record)item.Tag;
            var info = (CreateTokenInformation)record.Tag;
            if (info.IsExistingToken)
            {
                return; // already an existing token, nothing to do here.
            }

            // A new list is built with the converted item in the clicked record's place and all
            // others unchanged, then assigned to Value in one step.
            var records = new List<CreateTokenInformation>();
            foreach (var r in base.RecordList.Records)
            {
                if (record == r)
                {
                    records.Add(this.MakeExistingActivityTokenInfo(info));
                }
                else
                {
                    records.Add((CreateTokenInformation)r.Tag);
                }
            }

            this.Value = records;
            return;
        }

        /// <summary>
        /// The convert item appears only for a record whose tag is a new token, not for an existing
        /// token or when there is no record.
        /// </summary>
        private bool ShowConvertTokenAction(Record record)
        {
            if (record == null)
            {
                return false;
            }
            var tag = (CreateTokenInformation)record.Tag;
            return tag != null && !tag.IsExistingToken;
        }

        /// <summary>
        /// Returns a copy of the item turned into a reference to an existing token, with the full
        /// token name taken from TokenName. The activity name stays empty unless a token with that
        /// full name is found among context activities that have tokens and an owner. The first
        /// match sets the owner's safe name and the multivalued flag from the token's meta flags.
        /// </summary>
        private CreateTokenInformation MakeExistingActivityTokenInfo(CreateTokenInformation copy)
        {
            var info = new CreateTokenInformation(copy);
            info.IsExistingToken = true;
            info.FullTokenName = info.TokenName;
            info.ActivityName = string.Empty;
            var proxy = this.Context != null ? this.Context.Instance as IActivityProxyEx : null;
            if (proxy != null)
            {
                var tokenService = proxy.GetTokenService();
                var tokens = tokenService.RetrieveTokenDataFromContextActivity(proxy);
                foreach (var activityRow in tokens)
                {
                    if (!activityRow.HasTokens || activityRow.Owner == null)
                    {
                        continue;
                    }

                    foreach (var token in activityRow.GetAllTokens())
                    {
                        if (info.FullTokenName != token.FullName)
                        {
                            continue;
                        }

                        info.ActivityName = activityRow.Owner.SafeName;
                        info.IsMultivalued = token.HasMetaFlag(TokenMetaFlags.IsMultivalued);
                        return info;
                    }
                }
            }

            return info;
        }

        /// <summary>
        /// Compares two lists item by item with Equals, in order; lists of different length are
        /// never equal. Both lists must be non-null, and SaveInternal checks the old list before
        /// calling.
        /// </summary>
        private bool IsEqualTo(List<CreateTokenInformation> x, List<CreateTokenInformation> y)
        {
            if (x.Count == y.Count)
            {
                for (int i = 0; i < x.Count; i++)
                {
                    var xinfo = x[i];
                    var yinfo = y[i];
                    if (!xinfo.Equals(yinfo))
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        protected override void OnRightToLeftChanged(EventArgs e)
        {
            base.OnRightToLeftChanged(e);
            this.SetLayout();
        }

        /// <summary>
        /// In right-to-left layout the button is anchored right and placed left of the add button;
        /// otherwise it is anchored left and placed right of it. For example, an add button ending
        /// at 100 with right margin 3 and a button left margin of 3 gives Left 106.
        /// </summary>
        private void SetLayout()
        {
            if (this.RightToLeft == RightToLeft.Yes)
            {
                this.uxModifyExisting.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
                this.uxModifyExisting.Left = base.RecordList.AddButtonBounds.Left - base.RecordList.AddButtonMargin.Left - this.uxModifyExisting.Margin.Left - this.uxModifyExisting.Width;
            }
            else
            {
                this.uxModifyExisting.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
                this.uxModifyExisting.Left = base.RecordList.AddButtonBounds.Right + base.RecordList.AddButtonMargin.Right + this.uxModifyExisting.Margin.Left;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.SetLayout();
        }

        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();

            // The create and modify items are toggled by their fixed indexes; the convert item is
            // toggled only once its index has been set.
            this.uxModifyExisting.Enabled = !this.ReadOnly;
            base.RecordList.ContextMenuStrip.Items[IndexOfCreateMenuItem].Enabled = !this.ReadOnly;
            base.RecordList.ContextMenuStrip.Items[IndexOfModifyMenuItem].Enabled = !this.ReadOnly;
            if (this.IndexOfConvertTokenMenuItem != -1)
            {
                base.RecordList.ContextMenuStrip.Items[this.IndexOfConvertTokenMenuItem].Enabled = !this.ReadOnly;
            }
        }
        private void uxModifyExisting_Click(object sender, EventArgs e)
        {
            try
            {
                var records = new List<CreateTokenInformation>();
                foreach (var record in this.RecordList.Records)
                {
                    records.Add((CreateTokenInformation)record.Tag);
                }

                // The dialog gets all current items and the activity last chosen as its default;
                // on OK the new item is added as a record and the chosen activity is stored back
                // on the proxy.
                using (var dlg = new UpdateTokenDialog((IActivityProxyEx)this.Context.Instance, item: null, existingItems: records, defaultActivity: this.CurrentActivity))
                {
                    dlg.ReadOnly = this.ReadOnly;
                    var result = dlg.ShowDialogRtl(this);
                    if (result == DialogResult.OK)
                    {
                        var info = dlg.TokenInformation;
                        var title = info.Title;
                        var newValue = this.GetValuesAsStrings(info);
                        this.RecordList.AddRecord(title, newValue, info);
                        this.CurrentActivity = dlg.SelectedActivitySafeName;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are shown to the user instead of leaving the click handler.
                BaseProject.ShowErrorMessage(ex, false);
            }
        }

        /// <summary>
        /// A title is not unique if it equals, case-sensitively, the full name of any token from
        /// the context activity's token service; otherwise the base rule decides.
        /// </summary>
        protected override bool OnGetIsTitleUnique(IsTitleUniqueArgs e)
        {
            var proxy = this.Context != null ? this.Context.Instance as IActivityProxyEx : null;
            if (proxy != null)
            {
                var tokenService = proxy.GetTokenService();
                if (tokenService != null)
                {
                    var tokens = tokenService.RetrieveTokenDataFromContextActivity(proxy).GetAllTokens();
                    foreach (var token in tokens)
                    {
                        if (e.Title == token.FullName)
                        {
                            return false;
                        }
                    }
                }
            }

            return base.OnGetIsTitleUnique(e);
        }

        public override void RefreshValue()
        {
            // PreventLoad is cleared so LoadInternal runs even during a load, and its earlier
            // value is restored afterwards.
            var preventLoad = base.PreventLoad;
            base.PreventLoad = false;
            this.LoadInternal();
            base.PreventLoad = preventLoad;
        }

        protected override void OnEditRecord(EditRecordEventArgs e)
        {
            try
            {
                var records = new List<CreateTokenInformation>();
                foreach (var record in this.RecordList.Records)
                {
                    records.Add((CreateTokenInformation)record.Tag);
                }

                CreateTokenInformation info;
                // Add creates a new item named after the record title; Copy clones the source item
                // with a new TokenId; any other action edits the record's tag as it stands.
                if (e.Action == EditRecordSourceAction.Add)
                {
                    info = new CreateTokenInformation();
                    info.TokenName = e.Title;
                }
                else if (e.Action == EditRecordSourceAction.Copy)
                {
                    var original = (CreateTokenInformation)e.RecordTag;
                    info = original.Clone();
                    // if it's a copy of a new token, we need to set its new TokenName 
                    info.TokenId = Guid.NewGuid();
                    if (!original.IsExistingToken)
                    {
                        info.TokenName = e.Title;
                    }
                }
                else
                {
                    info = (CreateTokenInformation)e.RecordTag;
                }

                // Existing tokens are edited in UpdateTokenDialog and new ones in
                // CreateTokenDialog; cancelling either dialog sets e.Cancel.
                if (info.IsExistingToken)
                {
                    using (var dlg = new UpdateTokenDialog((IActivityProxyEx)this.Context.Instance, info, records, null))
                    {
                        dlg.Text = Resources.CreateToken_EditingItem;
                        dlg.ReadOnly = this.ReadOnly;
                        if (dlg.ShowDialogRtl(this) == DialogResult.OK)
                        {
                            var updatedInfo = dlg.TokenInformation;
                            // An unchanged modify is cancelled so the record is not rewritten;
                            // adds and copies always take the dialog's result.
                            if (e.Action == EditRecordSourceAction.Modify && updatedInfo.Equals(info))
                            {
                                e.Cancel = true;
                            }
                            else
                            {
                                e.NewValues = this.GetValuesAsStrings(updatedInfo);
                                e.NewTitle = updatedInfo.Title;
                                e.NewRecordTag = updatedInfo;
                                e.Cancel = false;
                            }
                        }
                        else
                        {
                            e.Cancel = true;
                        }
                    }
                }
                else
                {
                    using (var dlg = new CreateTokenDialog((IActivityProxyEx)this.Context.Instance, info, records))
                    {
                        dlg.Text = Resources.CreateToken_CreatingNew;
                        dlg.ReadOnly = this.ReadOnly;
                        if (dlg.ShowDialogRtl(this) == DialogResult.OK)
                        {
                            var updatedInfo = dlg.TokenInformation;
                            e.NewValues = this.GetValuesAsStrings(updatedInfo);
                            e.NewTitle = updatedInfo.Title;
                            e.NewRecordTag = updatedInfo;
                            e.Cancel = false;
                        }
                        else
                        {
                            e.Cancel = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                BaseProject.ShowErrorMessage(ex, false);
            }
        }

        /// <summary>
        /// Lists match when they are the same reference or both null, or when they have equal
        /// length and each position passes the != operator check.
        /// </summary>
        protected override bool AreValuesEqual(object oldValue, object newValue)
        {
            var oldValues = oldValue as List<CreateTokenInformation>;
            var newValues = newValue as List<CreateTokenInformation>;
            if (oldValues == newValues)
            {
                return true;
            }

            // Exactly one list is null here, since both being null was caught above.
            if (oldValues == null || newValues == null)
            {
                return false;
            }

            if (oldValues.Count != newValues.Count)
            {
                return false;
            }

            for (var i = 0; i < oldValues.Count; i++)
            {
                if (oldValues[i] != newValues[i])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Builds the two column values for a record: the action text and a value preview. An
        /// existing token shows the appending or overwriting text according to
        /// AppendToExistingTokenValues, and a new one shows the creating-new text. The preview is
        /// empty for a null or empty value array, the first value for a single-valued token, and
        /// all values joined by "; " when multivalued, so a, b, c gives "a; b; c".
        /// </summary>
        private object[] GetValuesAsStrings(CreateTokenInformation token)
        {
            var tokenValue = string.Empty;
            if (token.TokenValue != null && token.TokenValue.Length > 0)
            {
                if (token.IsMultivalued)
                {
                    // when multivalued, separate values by semi-colons for preview.
                    var sb = new StringBuilder();
                    var firstValue = true;
                    for (int j = 0; j < token.TokenValue.Length; j++)
                    {
                        if (!firstValue)
                        {
                            sb.Append("; ");
                        }

                        sb.Append(token.TokenValue[j]);
                        firstValue = false;
                    }

                    tokenValue = sb.ToString();
                }
                else
                {
                    tokenValue = token.TokenValue[0];
                }
            }

            var action = token.IsExistingToken ? (token.AppendToExistingTokenValues ? Resources.CreateToken_Appending : Resources.CreateToken_Overwriting) : Resources.CreateToken_CreatingNew;
            return new[] { action, tokenValue };
        }

        /// <summary>
        /// Name of the activity last picked in the modify dialog, kept on a
        /// CreateTokenActivityProxy rather than on the control. It reads as empty when the context
        /// holds another proxy type or nothing was stored, and setting it on another proxy type
        /// does nothing.
        /// </summary>
        private string CurrentActivity
        {
            get
            {
                var proxy = this.Context.Instance as CreateTokenActivityProxy;
                if (proxy != null && proxy.PreviousEditedActivity != null)
                {
                    return proxy.PreviousEditedActivity;
                }
                return string.Empty;
            }
            set
            {
                var proxy = this.Context.Instance as CreateTokenActivityProxy;
                if (proxy != null)
                {
                    proxy.PreviousEditedActivity = value;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the modify button with its localized resources, hooks up its click handler and
        /// puts it first in the control's child order.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateTokenEditControl));
            this.uxModifyExisting = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // uxModifyExisting
            // 
            resources.ApplyResources(this.uxModifyExisting, "uxModifyExisting");
            this.uxModifyExisting.Name = "uxModifyExisting";
            this.uxModifyExisting.UseVisualStyleBackColor = true;
            this.uxModifyExisting.Click += new System.EventHandler(this.uxModifyExisting_Click);
            // 
            // CreateTokenEditControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxModifyExisting);
            this.Name = "CreateTokenEditControl";
            this.Controls.SetChildIndex(this.uxModifyExisting, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
