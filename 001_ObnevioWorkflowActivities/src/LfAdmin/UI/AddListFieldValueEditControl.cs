/*
 * Edits an AddListFieldValue activity's options in a property panel: a link label shows the List
 * field and picks it through ChooseFieldsDialog, and a token control holds the values to add. Load
 * copies the options into the controls. Save builds a new options object from them and assigns it
 * to Value only when something differs. Every change to the token list, and every use of the field
 * dialog, calls Save. Assigning Value raises OnValueChanged, which calls Load again; the isLoading
 * flag makes that nested call do nothing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Obnevio.Collections;
using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.UI.EditPanel;
using Obnevio.Workflow.Activities.Tracking.UI;
using Obnevio.Workflow.Activities.UI;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Activities.LfAdmin.UI
{
    public partial class AddListFieldValueEditControl : EditPanelControlBase
    {
        private ReadOnlyCollection<FieldDefinition> fieldsCache = null;
        private ReadOnlyDictionary<string, ReadOnlyCollection<string>> templatesCache = null;
        /// <summary>
        /// Set while Load or Save runs, and each returns at once if it is already set. This stops
        /// the Save, Value, OnValueChanged, Load chain from rewriting the controls mid-save.
        /// </summary>
        private bool isLoading = false;
        /// <summary>
        /// True once a field name is known, from loaded options or from the dialog. While false,
        /// the link shows placeholder text, so Save stores a null field name instead of that text.
        /// </summary>
        private bool fieldPicked;

        public AddListFieldValueEditControl()
        {
            InitializeComponent();

            // ItemAdded and ItemRemoved are wired in InitializeComponent; value edits inside an
            // item are wired here, and all three end in Save.
            this.uxFieldValues.ItemValueChanged += HandleFieldValuesChanged;
        }

        /// <summary>
        /// A direct cast, so Load and the dialog throw if Value holds another type, while Save uses
        /// as and copes with null.
        /// </summary>
        private AddListFieldValueOptions Options
        {
            get { return (AddListFieldValueOptions)this.Value; }
        }

        [Browsable(false)]
        public ConnectionProfile ConnectionProfile
        {
            get
            {
                if (this.Activity != null && this.Activity is IWorkflowProfile)
                    return ((IWorkflowProfile)this.Activity).ConnectionProfile;

                return null;
            }
        }

        public IActivityProxyEx Activity
        {
            get
            {
                if (this.Context != null && this.Context.Instance is IActivityProxyEx)
                    return (IActivityProxyEx)this.Context.Instance;

                return null;
            }
        }

        public override void EditProperty()
        {
            if (!fieldPicked)
                ShowChooseFieldsDialog();
            else
                uxFieldValues.Focus();
        }

        /// <summary>
        /// Moves focus through a cycle on each call: from elsewhere to the link, from the link to
        /// the values, and from the values to the next property.
        /// </summary>
        public override void EditValue()
        {
            if (!uxFieldNameLink.Focused && !uxFieldValues.Focused)
                uxFieldNameLink.Focus();
            else if (uxFieldNameLink.Focused)
                uxFieldValues.Focus();
            else
                SelectNextProperty();
        }

        public override void RefreshContext()
        {
            uxFieldValues.Activity = this.Activity;
            base.RefreshContext();
        }

        public override void RefreshValue()
        {
            Load();
            base.RefreshValue();
        }

        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();
            uxFieldValues.ReadOnly = this.ReadOnly;
            uxFieldNameLink.Enabled = !this.ReadOnly;
        }

        protected override void OnValueChanged(Obnevio.ComponentModel.PropertyValueChangedEventArgs e)
        {
            base.OnValueChanged(e);
            Load();
        }

        protected override void OnContextChanged()
        {
            base.OnContextChanged();
            RefreshContext();
        }

        public override void Load()
        {
            if (!isLoading)
            {
                isLoading = true;
                try
                {
                    AddListFieldValueOptions options = this.Options;
                    this.uxFieldNameLink.Text = string.IsNullOrEmpty(options.FieldName) ? Resources.AddListFieldValue_LinkDefaultText : options.FieldName;
                    fieldPicked = string.IsNullOrEmpty(options.FieldName) ? false : true;
                    this.uxFieldValues.Values = options.NewValues.ToArray();
                    
                    UpdateHeight();
                }
                finally
                {
                    isLoading = false;
                }
            }
        }

        public override void Save()
        {
            if (!isLoading)
            {
                isLoading = true;
                try
                {
                    AddListFieldValueOptions options = this.Value as AddListFieldValueOptions;
                    string[] previousValue = options != null? options.NewValues.ToArray(): null;
                    string[] currentValue = uxFieldValues.Values;

                    // Example: options with field Dept and values A, B, against a link reading
                    // Dept and values A, B, C, differ in contents, so a new options object
                    // replaces Value. The same name and contents leave Value untouched.
                    if (options == null || options.FieldName != this.uxFieldNameLink.Text || !(currentValue.HasSameContents(previousValue)))
                    {
                        AddListFieldValueOptions newOptions = new AddListFieldValueOptions();
                        newOptions.FieldName = fieldPicked? this.uxFieldNameLink.Text : null;
                        newOptions.NewValues = new List<string>(currentValue);

                        this.Value = newOptions;
                    }
                }
                finally
                {
                    isLoading = false;
                }
            }
        }

        /// <summary>
        /// proposedWidth is not used; the height is the token control's top plus its suggested
        /// height, the same sum UpdateHeight applies.
        /// </summary>
        public override int GetHeight(int proposedWidth)
        {
            return this.uxFieldValues.Top + this.uxFieldValues.GetSuggestedHeight();
        }

        private void UpdateHeight()
        {
            this.Height = this.uxFieldValues.Top + this.uxFieldValues.GetSuggestedHeight();
        }

        private bool ListFieldFilterCallback(LFTemplateField field)
        {
            return field.Type == LFFieldType.List;
        }

        private void HandleFieldValuesChanged(object sender, EventArgs e)
        {
            Save();
            UpdateHeight();
        }

        private void uxFieldValues_ItemAdded(object sender, EventArgs e)
        {
            Save();
            UpdateHeight();
        }

        private void uxFieldValues_ItemRemoved(object sender, EventArgs e)
        {
            Save();
            UpdateHeight();
        }

        private void ShowChooseFieldsDialog()
        {
            using (ChooseFieldsDialog dialog = new ChooseFieldsDialog(true))
            {
                Cursor.Current = Cursors.WaitCursor;
                dialog.HelpTopic = "List Values to Add";
                dialog.AllowMultiSelect = false;
                dialog.FieldFilter = new ChooseFieldsDialog.FieldFilterCallback(this.ListFieldFilterCallback);
                // Initialize fills the field and template caches through out parameters. Only List
                // fields pass the filter, and the current field is preselected when one is set.
                dialog.Initialize(this.ConnectionProfile, out fieldsCache, out templatesCache);
                
                if(!string.IsNullOrEmpty(this.Options.FieldName))
                    dialog.SelectFieldByName(this.Options.FieldName);
                
                Cursor.Current = Cursors.Default;

                // Only OK with at least one selection changes the link text; a cancelled dialog
                // leaves the field as it was.
                if (dialog.ShowDialogRtl(this) == DialogResult.OK)
                {
                    FieldDefinition[] fields = dialog.FieldsToInclude;
                    if (fields != null && fields.Length > 0)
                    {
                        this.uxFieldNameLink.Text = fields[0].Name;
                        fieldPicked = true;
                    }
                }
            }
            // Save runs whatever the dialog result, and still writes Value only if the name or
            // values differ.
            Save();
        }

        private void uxFieldNameLink_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            ShowChooseFieldsDialog();
        }
    }
}
