/*
 * Edits one find-and-replace entry. SetItem loads a FindReplaceItemOption into the find and
 * replace token boxes and three check boxes, and GetItem reads them back into a new one. Every
 * text edit or check change goes through OnValueChanged into the panel's ValueChanged event. The
 * regex test button beside the find box is shown only while the regular-expression box is checked.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Obnevio.UI;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.DocumentEditing.UI
{
    public partial class FindReplaceItemPanel : RtlUserControl
    {
        #region Constructor

        public FindReplaceItemPanel()
        {
            InitializeComponent();
            // The designer turns the regex button on. It starts off here because the regex box
            // starts unchecked, and HandleRegularExpresionChecked keeps the two in step
            // afterwards.
            uxFindWhatControl.EnableRegexButton = false;
            // Typing in the inner text boxes also reaches the panel's ValueChanged, besides the
            // token boxes' own ValueChanged handlers wired by the designer.
            uxFindWhat.TextBox.TextChanged += new EventHandler(uxFindWhat_ValueChanged);
            uxReplaceWith.TextBox.TextChanged += new EventHandler(uxReplaceWith_ValueChanged);

        }

        #endregion

        #region Events

        public event EventHandler ValueChanged;

        /// <summary>
        /// Only the find text must be non-empty; an empty or null replace text still counts as
        /// valid.
        /// </summary>
        public bool IsValid { get { return !string.IsNullOrEmpty(uxFindWhat.Value); } }

        #endregion

        #region Methods

        public void SetReadOnly(bool isReadOnly) 
        {
            uxUseRegularExpressions.Enabled = !isReadOnly;
            uxMatchWholeWord.Enabled = !isReadOnly;
            uxMatchCase.Enabled = !isReadOnly;
            uxFindWhat.ReadOnly = isReadOnly;
            uxFindWhatControl.ReadOnly = isReadOnly;
            uxReplaceWith.ReadOnly = isReadOnly;            
        }

        public void InitializeTokenControls(IActivityProxyEx activity) 
        {
            uxFindWhat.SetProxyTokens(activity);
            uxReplaceWith.SetProxyTokens(activity);
            // Reparses text already in the replace box against the tokens just set.
            uxReplaceWith.TextBox.ReparseTokens();
        }

        public void SetItem(FindReplaceItemOption item)
        {
            // The regex button is not set here; it follows this check box through
            // HandleRegularExpresionChecked.
            this.uxUseRegularExpressions.Checked = item.IsRegex;
            this.uxFindWhat.Value = item.OldValue;
            this.uxReplaceWith.Value = item.NewValue;
            this.uxMatchCase.Checked = item.MatchCase;
            this.uxMatchWholeWord.Checked = item.MatchWholeWord;
        }

        public FindReplaceItemOption GetItem() 
        {
            return new FindReplaceItemOption() 
            {
                IsRegex = this.uxUseRegularExpressions.Checked,
                MatchCase = this.uxMatchCase.Checked,
                MatchWholeWord = this.uxMatchWholeWord.Checked,
                NewValue = this.uxReplaceWith.Value,
                OldValue = this.uxFindWhat.Value
            };
        }
 
        #endregion

        #region Private Methods

        protected virtual void OnValueChanged() 
        {
            if (ValueChanged != null)
            {
                ValueChanged(this, EventArgs.Empty);
            }
        }

        #endregion

        #region Event Handlers

        private void HandleRegularExpresionChecked(object sender, EventArgs e)
        {
            uxFindWhatControl.EnableRegexButton = uxUseRegularExpressions.Checked;
            OnValueChanged();
        }

        private void HandleAnyCheckChanged(object sender, EventArgs e)
        {
            OnValueChanged();
        }
        private void uxReplaceWith_ValueChanged(object sender, EventArgs e)
        {
            OnValueChanged();
        }

        private void uxFindWhat_ValueChanged(object sender, EventArgs e)
        {
            OnValueChanged();
        }
        #endregion

    }
}
