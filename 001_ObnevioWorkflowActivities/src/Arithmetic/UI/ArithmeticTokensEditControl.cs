using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Obnevio.Collections;
using Obnevio.UI;
using Obnevio.UI.EditPanel;
using static Obnevio.UI.RecordList;
using Obnevio.Workflow;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Activities.Arithmetic.UI
{
    /// <summary>
    /// Control used to edit a list of arithmetic tokens.
    /// <see cref="Obnevio.Workflow.Activities.Arithmetic.UI.ArithmeticTokenEditProxy"/>
    /// </summary>
    public class ArithmeticTokensEditControl : EditRecordControl
    {
        private IContainer components = null;

        /// <summary>
        /// Create a new ArithmeticTokensEditControl.
        /// </summary>
        public ArithmeticTokensEditControl()
        {
            InitializeComponent();

            // set up records
            this.RecordList.AllowReordering = true;
            this.RecordList.AddButtonText = CommonWorkflowSR.Buttons.NewTokenButtonDialog;
            this.RecordList.DefaultTitle = Resources.Arithmetic_TokenTitle;
            this.RecordList.DefaultValues = new object[] { string.Empty };
            this.RecordList.Subjects = new string[] { string.Empty };
        }

        /// <summary>
        /// List of <see cref="Obnevio.Workflow.Activities.Arithmetic.UI.ArithmeticTokenProxy"/> required by control.
        /// </summary>
        protected override Type ExpectedValueTypeInternal
        {
            get { return typeof(List<ArithmeticTokenProxy>); }
        }

        /// <summary>
        /// Load the contents from the value.
        /// </summary>
        protected override void LoadInternal()
        {
            // PreventLoad guards against re-entry: loading records can raise change notifications
            // that would otherwise call back into this method while the list is half built.
            if (!PreventLoad)
            {
                PreventLoad = true;

                List<ArithmeticTokenProxy> tokens = this.Value as List<ArithmeticTokenProxy>;
                // Existing rows are cleared before the value is read back, so a null or non-list
                // value leaves the editor empty rather than showing stale tokens.
                RecordList.ClearRecords(false);
                if (tokens != null)
                {
                    List<Pair<string, object[]>> recordSummaries = new List<Pair<string, object[]>>();
                    foreach (ArithmeticTokenProxy token in tokens)
                    {
                        // assign a name to any token pieces without a name
                        string name = token.TokenName;
                        // A token with no name gets a generated unique title for display only; the
                        // proxy's TokenName itself is left unchanged here.
                        if (string.IsNullOrEmpty(name))
                        {
                            name = GetUniqueTitle(Resources.Arithmetic_TokenTitle);
                        }
                        Object[] summary = token.GetSummary();
                        Object[] tag = summary;
                        recordSummaries.Add(new Pair<string, object[]>(name, tag));
                    }
                    // Summaries and proxies are passed as parallel arrays, so each record's Tag is
                    // the proxy at the same index; SaveInternal and OnEditRecord rely on Tag being
                    // an ArithmeticTokenProxy.
                    RecordList.Record[] records = RecordList.AddRecordRange(recordSummaries.ToArray(), tokens.ToArray());
                }

                PreventLoad = false;
            }
        }

        /// <summary>
        /// Save the contents to the value.
        /// </summary>
        protected override void SaveInternal()
        {
            // The saved list follows the current record order, so reordering in the list changes
            // the token order in the value.
            List<ArithmeticTokenProxy> tokens = new List<ArithmeticTokenProxy>();
            foreach (RecordList.Record record in RecordList.Records)
            {
                tokens.Add((ArithmeticTokenProxy)record.Tag);
            }
            this.Value = tokens;
        }

        /// <summary>
        /// Refresh the control based on the value.
        /// </summary>
        public override void RefreshValue()
        {
            // RefreshValue forces a reload even while loads are suppressed, then restores the
            // previous flag so an outer load in progress keeps its guard.
            bool oldPreventLoad = PreventLoad;
            PreventLoad = false;
            LoadInternal();
            PreventLoad = oldPreventLoad;
        }

        /// <summary>
        /// Show the edit dialog when users attempt to create or edit a record.
        /// </summary>
        /// <param name="e">
        /// The event object containing information about the event.
        /// </param>
        protected override void OnEditRecord(EditRecordEventArgs e)
        {
            try
            {
                // Create existing list of activity objects
                List<ArithmeticTokenProxy> tokens = new List<ArithmeticTokenProxy>();
                foreach (RecordList.Record record in RecordList.Records)
                {
                    tokens.Add((ArithmeticTokenProxy)record.Tag);
                }

                // Collects the names of tokens that come before the edited record, stopping at it
                // by reference. For a new record no Tag matches, so every existing token name is
                // collected.
                List<string> TokensBefore = new List<string>();
                foreach (RecordList.Record record in RecordList.Records)
                {
                    if (record.Tag == e.RecordTag)
                    {
                        break;
                    }
                    TokensBefore.Add(((ArithmeticTokenProxy)record.Tag).TokenName);
                }

                ArithmeticTokenProxy tokenProxy;

                // Create and Copy build a new proxy and take the name the list chose for the new
                // record. Copy also gives the clone a fresh TokenId so it is not treated as the
                // source token.
                if (e.Action == EditRecordSourceAction.Create)
                {
                    tokenProxy = new ArithmeticTokenProxy();
                    tokenProxy.TokenName = e.Title;
                }
                else if (e.Action == EditRecordSourceAction.Copy)
                {
                    ArithmeticTokenProxy tempTokenProxy = (ArithmeticTokenProxy)e.RecordTag;
                    tokenProxy = tempTokenProxy.Clone();
                    tokenProxy.TokenId = Guid.NewGuid();
                    tokenProxy.TokenName = e.Title;
                }
                else
                {
                    tokenProxy = (ArithmeticTokenProxy)e.RecordTag;
                    // When editing, the token being edited is taken out of the list passed to the
                    // dialog, so the dialog does not compare the token against itself.
                    tokens.Remove((ArithmeticTokenProxy)e.RecordTag);
                }

                using (ArithmeticTokenDialog arithmeticTokenDialog = new ArithmeticTokenDialog(Context, tokens, TokensBefore))
                {
                    arithmeticTokenDialog.TokenProxy = tokenProxy;
                    arithmeticTokenDialog.Text = e.Action == EditRecordSourceAction.Edit
                        ? string.Format("{0} {1}", CommonWorkflowStrings.Edit, tokenProxy.TokenName)
                        : CommonWorkflowStrings.NewTokenCommand;
                    arithmeticTokenDialog.ReadOnly = ReadOnly;
                    if (arithmeticTokenDialog.ShowDialogRtl(this) == DialogResult.OK)
                    {
                        ArithmeticTokenProxy proxy = arithmeticTokenDialog.TokenProxy;
                        // An edit that returns an equal proxy is cancelled, so no change is
                        // recorded and the record stays as it was.
                        if (e.Action == EditRecordSourceAction.Edit && tokenProxy.Equals(proxy))
                        {
                            // no changes made
                            e.Cancel = true;
                        }
                        else
                        {
                            e.NewValues = proxy.GetSummary();
                            e.NewTitle = proxy.TokenName;
                            e.NewRecordTag = proxy;
                            e.Cancel = false;
                        }
                    }
                    else
                    {
                        e.Cancel = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while building or showing the dialog is reported to the user instead
                // of being thrown into the list control's event handling.
                Project.BaseProject.ShowErrorMessage(ex, false);
            }
        }

        /// <summary>
        /// Check to see if the values are the same or not for purposes to detect modification.
        /// </summary>
        /// <param name="oldValue">
        /// The old value.
        /// </param>
        /// <param name="newValue">
        /// The new value.
        /// </param>
        /// <returns>
        /// True if values are equal or false otherwise.
        /// </returns>
        protected override bool AreValuesEqual(object oldValue, object newValue)
        {
            // Lists are compared by reference first: the same instance, or both null, count as
            // equal; one null and one not count as different.
            List<ArithmeticTokenProxy> oldList = oldValue as List<ArithmeticTokenProxy>;
            List<ArithmeticTokenProxy> newList = newValue as List<ArithmeticTokenProxy>;
            if (oldList == newList)
            {
                return true;
            }
            else if (oldList == null || newList == null)
            {
                return false;
            }

            if (oldList.Count != newList.Count)
            {
                return false;
            }
            else
            {
                for (int i = 0; i < oldList.Count; i++)
                {
                    // Elements are compared with the != operator and in order, so the same tokens
                    // in a different order count as a change.
                    if (oldList[i] != newList[i])
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        ///Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">
        /// True if managed resources should be disposed;
        /// otherwise, false.
        /// </param>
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
            System.ComponentModel.ComponentResourceManager resources
                = new System.ComponentModel.ComponentResourceManager(typeof(ArithmeticTokensEditControl));
            this.SuspendLayout();
            // 
            // this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "ArithmeticTokensEditControl";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
