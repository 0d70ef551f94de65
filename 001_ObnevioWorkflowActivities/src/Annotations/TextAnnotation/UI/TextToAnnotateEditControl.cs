/*
 * Edits a list of TextAnnotationPattern objects as rows of a RecordList, with each pattern kept as
 * its row's Tag. LoadInternal rebuilds the rows from Value, and SaveInternal writes the tags back
 * to Value in row order. OnEditRecord opens NewTextAnnotationDialog to create, copy or modify a
 * pattern and hands the result back to the list through the event arguments. AreValuesEqual lets
 * the base class tell whether the list has really changed.
 */
using Obnevio.Project;
using Obnevio.Workflow;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Obnevio.Workflow.ComponentModel;
using Obnevio.UI.EditPanel;
using Obnevio.UI;

namespace Obnevio.Workflow.Activities.Annotations.TextAnnotation.UI
{
    public class TextToAnnotateEditControl : EditRecordControl
    {
        private System.ComponentModel.IContainer components = null;

        public TextToAnnotateEditControl()
            : base()
        {
            InitializeComponent();
            RecordList.AddButtonText = CommonWorkflowSR.Buttons.NewAnnotationButtonDialog;
            RecordList.DefaultTitle = Obnevio.Workflow.Resources.TextAnnotationPattern_Title;
            // Three empty defaults for a new row, while only two column subjects (pattern and
            // match case) are set below.
            RecordList.DefaultValues = new object[] { string.Empty, string.Empty, string.Empty };
            string searchPatternColumnHeader = CommonWorkflowStrings.Pattern + ":";
            string matchCaseColumnHeader = CommonWorkflowStrings.MatchCase + ":";
            RecordList.Subjects = new string[] { searchPatternColumnHeader, matchCaseColumnHeader };
        }

        protected override Type ExpectedValueTypeInternal
        {
            get { return typeof(List<TextAnnotationPattern>); }
        }

        public List<TextAnnotationPattern> Options
        {
            get { return (List<TextAnnotationPattern>)Value; }
            set { Value = value; }
        }

        public override void EditProperty()
        {}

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

        public override void RefreshContext()
        {
            base.RefreshContext();
        }

        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();
        }

 
        public override void RefreshValue()
        {
            base.RefreshValue();
            // Clears PreventLoad only for this call so a refresh always rebuilds the rows, then
            // restores the caller's flag.
            bool tempPreventLoad = PreventLoad;
            PreventLoad = false;
            LoadInternal();
            PreventLoad = tempPreventLoad;
        }

        protected override void LoadInternal()
        {
            // The flag is raised during the rebuild so a re-entrant load caused by clearing or
            // adding records returns at once.
            if (!PreventLoad)
            {
                PreventLoad = true;

                List<TextAnnotationPattern> optionList = Value as List<TextAnnotationPattern>;
                // Existing rows are cleared first; a null or non-list Value therefore leaves the
                // list empty.
                RecordList.ClearRecords(false);
                if (optionList != null)
                {
                    List<Collections.Pair<string, object[]>> listOfValues = new List<Collections.Pair<string, object[]>>();
                    foreach (TextAnnotationPattern option in optionList)
                    {
                        string title = option.Name;
                        if (string.IsNullOrEmpty(title))
                            title = GetUniqueTitle(Resources.TextAnnotationPattern_Title);

                        object[] values = option.GetSummary();
                        object[] TextAnnotationPattern = values;
                        listOfValues.Add(new Collections.Pair<string, object[]>(title, TextAnnotationPattern));
                    }
                    // Rows and tags are paired by position: summary i and pattern i form one
                    // record.
                    RecordList.Record[] records = RecordList.AddRecordRange(listOfValues.ToArray(), optionList.ToArray());
                }

                PreventLoad = false;
            }
        }

        protected override void SaveInternal()
        {
            // Order of Records decides the order of the saved list; the tags themselves are
            // stored, not copies.
            List<TextAnnotationPattern> optionList = new List<TextAnnotationPattern>();
            foreach (RecordList.Record record in RecordList.Records)
            {
                optionList.Add((TextAnnotationPattern)record.Tag);
            }
            Value = optionList;
        }

        protected override void OnEditRecord(RecordList.EditRecordEventArgs e)
        {
            try
            {
                List<TextAnnotationPattern> listOfPatterns = new List<TextAnnotationPattern>();
                TextAnnotationPattern textToAdd;

                foreach (RecordList.Record record in RecordList.Records)
                {
                    listOfPatterns.Add((TextAnnotationPattern)record.Tag);
                }

                // New starts from a blank pattern named with the list's proposed title; NewCopyOf
                // clones the source and takes the clone's name as the new title; anything else
                // edits the existing tag.
                if (e.Action == RecordList.EditRecordSourceAction.New)
                {
                    textToAdd = new TextAnnotationPattern();
                    textToAdd.Name = e.Title;
                }

                else if (e.Action == RecordList.EditRecordSourceAction.NewCopyOf)
                {
                    textToAdd = ((TextAnnotationPattern)e.RecordTag).Clone();
                    e.NewTitle = textToAdd.Name;
                }

                else
                {
                    textToAdd = (TextAnnotationPattern)e.RecordTag;
                }

                using (NewTextAnnotationDialog dlg = new NewTextAnnotationDialog((IActivityProxyEx)Context.Instance))
                {
                    // The caption names the pattern only when modifying; new items and copies
                    // share the creating-item caption.
                    dlg.Text = e.Action == RecordList.EditRecordSourceAction.Modify ? string.Format("{0} \"{1}\"", CommonWorkflowStrings.Edit, textToAdd.Name) : Resources.TextAnnotation_CreatingItem;
                    dlg.LoadPatternIntoUI(textToAdd);
                    if (dlg.ShowDialogRtl(this) == System.Windows.Forms.DialogResult.OK)
                    {
                        // Title, column values and tag all come from the object the dialog
                        // returns, so the row is replaced by that object rather than by the one
                        // passed in.
                        TextAnnotationPattern newPattern = dlg.GetPatternObject();
                        e.NewValues = newPattern.GetSummary();
                        e.NewTitle = newPattern.Name;
                        e.NewRecordTag = newPattern;
                        e.Cancel = false;
                    }
                    else
                    {
                        e.Cancel = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // An error is shown to the user instead of being thrown, and e.Cancel keeps
                // whatever value it had.
                BaseProject.ShowErrorMessage(ex, false);
            }
        }

        protected override bool AreValuesEqual(object oldValue, object newValue)
        {
            List<TextAnnotationPattern> firstOption = oldValue as List<TextAnnotationPattern>;
            List<TextAnnotationPattern> secondOption = newValue as List<TextAnnotationPattern>;
            // Same reference, or both null, counts as equal; the lists are then compared by count
            // and element by element in order, so [a, b] and [b, a] are unequal.
            if (firstOption == secondOption)
                return true;

            if (firstOption == null || secondOption == null)
                return false;

            if (firstOption.Count != secondOption.Count)
                return false;

            for (int i = 0; i < firstOption.Count; i++)
            {
                if (firstOption[i] != secondOption[i])
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TextToAnnotateEditControl));
            this.SuspendLayout();
            // 
            // TextToAnnotateEditControl
            // 
            resources.ApplyResources(this, "$this");
            this.Name = "TextToAnnotateEditControl";
            this.ResumeLayout(false);

        }
        #endregion
    }
}
