using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Obnevio.Collections;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Activities.AssignTemplate;
using Obnevio.Workflow.Activities;

namespace Obnevio.Workflow.UI
{
    public class EditFieldValuesEditControl : RichTextBoxEditControl
    {
        private const string FieldNameFontKey = "FieldNameFontKey";

        public EditFieldValuesEditControl()
        {
            BlankValueMessage = Obnevio.Workflow.Resources.AssignTemplate_FieldValues_NoFields;
        }

        public event EventHandler<RequestEventArgs<TokenCollection>> CustomizeTokens;

        /// <summary>
        /// Gets the type of value this control edits.
        /// </summary>
        public override Type ExpectedValueType
        {
            get { return typeof(List<FieldValue>); }
        }

        protected override void InitializeWriter(RtfWriter writer)
        {
            base.InitializeWriter(writer);

            // This registers the bold font under FieldNameFontKey. WriteValueText looks it up by
            // that key, so the key must be set here before any writing.
            writer.SetFont(FieldNameFontKey, new Font(this.TextBox.Font, FontStyle.Bold));
        }

        protected virtual void OnCustomizeTokens(object sender, RequestEventArgs<TokenCollection> e)
        {
            if (this.CustomizeTokens != null)
                this.CustomizeTokens(sender, e);
        }

        /// <summary>
        /// Writes the value of the control to the <see cref="RtfWriter"/>.
        /// </summary>
        /// <param name="writer">The <see cref="RtfWriter"/> to
        /// write the value to.</param>
        /// <param name="showBlankValueMessage">Returns <see langword="true"/> if the editor
        /// needs to display the blank value message because the internal value of the control results
        /// in empty text or whitespaces.</param>
        protected override void WriteValueText(RtfWriter writer, out bool showBlankValueMessage)
        {
            base.WriteValueText(writer, out showBlankValueMessage);

            // Value is assumed to be a non-null List<FieldValue>, matching ExpectedValueType; any
            // other value throws on the cast.
            List<FieldValue> tmp = (List<FieldValue>)this.Value;
            // This replaces the flag set by the base method, so the blank message appears only
            // when the list has no entries.
            showBlankValueMessage = tmp.Count == 0;

            for (int i = 0; i < tmp.Count; i++)
            {                
                FieldValue value = tmp[i];

                if (i > 0)
                {
                    // Create a separate paragraph for each field in the list.
                    // Add a very small line to create a separate line between the paragraphs.
                    writer.AddLineBreak();                    
                    // The space is written in the tiny MiniLineBreakFontKey font, so the empty
                    // line between fields stays thin.
                    writer.Add(" ", RtfWriter.DefaultColorKey, MiniLineBreakFontKey);
                    writer.AddLineBreak();
                }

                writer.Add(string.Format("{0}: ", value.Field.Name), RtfWriter.DefaultColorKey, FieldNameFontKey);
                string summary;
                // For Clear, the fixed clear text is shown instead of the values, because Clear
                // assigns no values.
                if (value.MultivalueHandling == FieldValue.MultivalueFieldHandling.Clear)
                {
                    summary = Summaries.AssignTemplateActivity_Summary_ClearValues;
                }
                else
                {
                    summary = FieldValue.GetSummary(value);
                    // The replace note is added only when there is summary text, so an empty
                    // summary stays empty and is not followed by a dangling suffix.
                    if (summary.Length > 0 && value.Field.IsMultivalued
                        && value.MultivalueHandling == FieldValue.MultivalueFieldHandling.Replace)
                    {
                        summary += Summaries.AssignTemplateActivity_Summary_ReplaceValues;
                    }
                }
                writer.Add(summary);
            }
        }

        protected override void ShowEditor()
        {
            Cursor.Current = Cursors.WaitCursor;

            Focus();

            using (EditFieldValuesDialog dlg = new EditFieldValuesDialog())
            {
                dlg.Activity = (IActivityProxyEx)this.Context.Instance;
                dlg.ChooseFieldsDialogHelpTopic = "Field Data (Assign Field Values)";

                if (this.Context.Instance is AssignTemplateActivityProxy)
                {
                    AssignTemplateActivityProxy atap = (AssignTemplateActivityProxy)this.Context.Instance;
                    TemplateProxyOptions tmpl = atap.Template;
                    // Template filtering applies only when a template name exists and the template
                    // is assigned by name; any other action shows all fields.
                    if (!string.IsNullOrEmpty(tmpl.TemplateName))
                    {
                        dlg.FilterByTemplate = (tmpl.Action == AssignTemplateAction.AssignByName);
                        dlg.TemplateToFilterBy = tmpl.TemplateName;
                    }
                }

                List<FieldValue> list = (List<FieldValue>)this.Value;

                foreach (FieldValue fieldValue in list)
                {
                    // We need to make sure that picklist type field info is refreshed before
                    // we bring up the editor so that the picklist dialog wont have out of 
                    // date information.
                    fieldValue.Field.RequestRefresh();
                }

                // The dialog is given the same list instance as Value, so edits change the current
                // value in place. The HasSameContents check below may then find no difference.
                dlg.FieldValues = list;
                dlg.ReadOnly = this.ReadOnly;
                dlg.CustomizeTokens +=
                    delegate(object sender, RequestEventArgs<TokenCollection> e) 
                    {
                        this.OnCustomizeTokens(sender, e); 
                    };  
                            

                // The wait cursor is reset before the modal dialog opens, so the user does not see
                // it while the dialog is up.
                Cursor.Current = Cursors.Default;

                // Show the dialog.
                if (dlg.ShowDialogRtl(this) == DialogResult.OK)
                {
                    List<FieldValue> oldFieldValues = (List<FieldValue>)this.Value;
                    List<FieldValue> newFieldValues = dlg.FieldValues;
                    if (!oldFieldValues.HasSameContents(newFieldValues, false))
                    {
                        this.Value = newFieldValues;
                    }
                }
            }
        }

        #region Designer crap

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // EditFieldValuesEditControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Name = "EditFieldValuesEditControl";
            this.ResumeLayout(false);

        }
        #endregion
    }
}
