/*
 * Shows a list of fields to retrieve as rich text and lets the user change it in a dialog.
 * WriteValueText writes one bold line per field, and the wording depends on whether the entry has
 * an index and whether that index is zero, positive or negative. ShowEditor loads the field
 * definitions through the connection profile and matches the current entries to them by name. It
 * passes the dialog the chosen definitions and, for multivalued fields, their index arrays. On OK
 * it builds a new list from the dialog's result and replaces Value only when the contents differ.
 */
using Obnevio.Workflow.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Collections.ObjectModel;
using Obnevio.Connection;
using Obnevio.Workflow.Activities.RetrieveFieldValue.UI;
using Obnevio.Workflow.Activities.RetrieveFieldValue;
using Obnevio.Workflow;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Collections;

namespace Obnevio.Workflow.Activities.FindEntry.UI
{
    public class FieldsEditControl : RichTextBoxEditControl
    {

        /// <summary>
        /// Keys under which InitializeWriter registers the bold font and black color that
        /// WriteValueText uses for every field line.
        /// </summary>
        private const string FieldNameFontKey = "FieldNameFontKey";
        private const string ListNameColorKey = "ListName";
        /// <summary>
        /// True from the parameterless constructor. ShowEditor passes it to ChooseFieldsDialog's
        /// constructor.
        /// </summary>
        private readonly bool allowRetrievalIndexColumn;

        public FieldsEditControl()
        {
            AllowShowEditorInReadOnly = false;
            allowRetrievalIndexColumn = true;
            BlankValueMessage = Resources.RetrieveFieldValues_NoFields;
        }

        public FieldsEditControl(bool allowRetrievalIndexColumn)
        {
            AllowShowEditorInReadOnly = false;
            this.allowRetrievalIndexColumn = allowRetrievalIndexColumn;
            BlankValueMessage = Resources.RetrieveFieldValues_NoFields;
        }

        /// <summary>
        /// WriteValueText and ShowEditor both cast Value to this type.
        /// </summary>
        public override Type ExpectedValueType
        {
            get { return typeof(FieldsOptions); }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected ConnectionProfile ConnectionProfile
        {
            // Yields the profile only when the type descriptor context exists and its instance
            // implements IWorkflowProfile. Otherwise it yields null, and that null is what
            // ShowEditor passes to the dialog's Initialize.
            get
            {
                ITypeDescriptorContext context = Context;
                if (context != null)
                {
                    IWorkflowProfile profile = context.Instance as IWorkflowProfile;
                    if (profile != null)
                    {
                        return profile.ConnectionProfile;
                    }
                }
                return null;
            }
        }

        protected override void InitializeWriter(RtfWriter writer)
        {
            base.InitializeWriter(writer);
            writer.SetColor(ListNameColorKey, Color.Black);
            writer.SetFont(FieldNameFontKey, new Font(TextBox.Font, FontStyle.Bold));
        }

        /// <summary>
        /// A null Value or a Count of zero sets the flag and writes nothing, so the blank message
        /// is shown instead of the list.
        /// </summary>
        protected override void WriteValueText(RtfWriter writer, out bool showBlankValueMessage)
        {
            FieldsOptions fieldsOptions = (FieldsOptions)Value;

            showBlankValueMessage = fieldsOptions == null || fieldsOptions.Count == 0;

            if (showBlankValueMessage)
                return;

            foreach (FieldNameInformation fieldNameInformationToRetrieve in fieldsOptions.Fields)
            {
                // A space in the mini line-break font, followed by a line break, leaves a small
                // gap above each field line.
                writer.Add(" ", RtfWriter.DefaultColorKey, MiniLineBreakFontKey);
                writer.AddLineBreak();
                // A null index writes the bare field name. Index 0 uses the all-values format, a
                // positive index the start format, and a negative index the end format.
                if (fieldNameInformationToRetrieve.Index == null)
                {
                    writer.Add(fieldNameInformationToRetrieve.Field, ListNameColorKey, FieldNameFontKey);
                    writer.AddLineBreak();
                }
                else
                {
                    if (fieldNameInformationToRetrieve.Index == 0)
                    {
                        writer.Add(string.Format(Resources.RetrieveFieldsControl_MVField_All, fieldNameInformationToRetrieve.Field), ListNameColorKey, FieldNameFontKey);
                        writer.AddLineBreak();
                    }
                    else if (fieldNameInformationToRetrieve.Index > 0)
                    {
                        writer.Add(string.Format(Resources.RetrieveFieldsControl_MVField_Start, fieldNameInformationToRetrieve.Field, fieldNameInformationToRetrieve.Index), ListNameColorKey, FieldNameFontKey);
                        writer.AddLineBreak();
                    }
                    else if (fieldNameInformationToRetrieve.Index < 0)
                    {
                        // The index is negated so the format gets a positive count from the end.
                        // For example, Index -3 is written with 3.
                        writer.Add(string.Format(Resources.RetrieveFieldsControl_MVField_End, fieldNameInformationToRetrieve.Field, -fieldNameInformationToRetrieve.Index), ListNameColorKey, FieldNameFontKey);
                        writer.AddLineBreak();
                    }
                }
            }
        }

        protected override void ShowEditor()
        {
            // The wait cursor covers the dialog's construction and the loading of field
            // definitions. It is set back to the default just before the dialog is shown.
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                using (ChooseFieldsDialog chooseFieldsDialog = new ChooseFieldsDialog(allowRetrievalIndexColumn))
                {
                    Cursor.Current = Cursors.WaitCursor;
                    chooseFieldsDialog.HelpTopic = "Field Name";
                    ReadOnlyCollection<FieldDefinition> fields;
                    System.Collections.ObjectModel.ReadOnlyDictionary<string, ReadOnlyCollection<string>> templateFields;
                    // Fills fields with the definitions reachable through ConnectionProfile, and
                    // the loop below matches the current entries against them by name.
                    chooseFieldsDialog.Initialize(ConnectionProfile, out fields, out templateFields);
                    // Maps each matched definition to its list of indexes. Single-valued fields
                    // map to null.
                    Dictionary<FieldDefinition, List<int>> retrieveFields = new Dictionary<FieldDefinition, List<int>>();
                    List<FieldNameInformation> fieldNameInformationsToRetrieve = ((FieldsOptions)Value).Fields;

                    // An entry whose name matches no definition is dropped. Only the first
                    // matching definition is used, because every path through the inner loop ends
                    // in a break. For example, entries ("Tags", null) and ("Tags", 2) on a
                    // multivalued field produce Tags → [0, 2].
                    foreach (FieldNameInformation fieldNameInformationToRetrieve in fieldNameInformationsToRetrieve)
                    {
                        FieldNameInformation info = fieldNameInformationToRetrieve; //need to create a reference copy so that linq query will properly return
                        foreach (FieldDefinition field in fields.Where(field => field.Name == info.Field))
                        {
                            if (field.IsMultivalued)
                            {
                                if (!retrieveFields.ContainsKey(field))
                                {
                                    retrieveFields.Add(field, new List<int>());
                                }

                                // A multivalued entry with no index adds 0 to the index list for
                                // its field, the value that means all values.
                                if (!fieldNameInformationToRetrieve.Index.HasValue)
                                {
                                    //all of the multivalued fields
                                    retrieveFields[field].Add(0);
                                    break;
                                }
                                // A set index, positive or negative, is kept as it is, so
                                // start-relative and end-relative picks for the same field share
                                // one list.
                                retrieveFields[field].Add(fieldNameInformationToRetrieve.Index.Value);
                            }
                            else
                            {
                                retrieveFields.Add(field, null);
                            }
                            break;
                        }
                    }

                    // Keyed by field name and holding only multivalued fields, which is the shape
                    // the dialog's RetrieveFieldIndices takes. A missing list falls back to { 0 },
                    // meaning all values.
                    Dictionary<string, int[]> retrieveFieldIndexes = retrieveFields
                       .Where(fieldToRetrieve => fieldToRetrieve.Key.IsMultivalued)
                       .ToDictionary(fieldToRetrieve => fieldToRetrieve.Key.Name, fieldToRetrieve => ((fieldToRetrieve.Value == null)) ? new int[] { 0 } : fieldToRetrieve.Value.ToArray());

                    // The selection and the indexes must be set before the dialog is shown so it
                    // opens with the current choices.
                    chooseFieldsDialog.FieldsToInclude = retrieveFields.Keys.ToArray();
                    chooseFieldsDialog.RetrieveFieldIndices = retrieveFieldIndexes.AsReadOnly();

                    Cursor.Current = Cursors.Default;
                    // Any result other than OK leaves Value untouched.
                    if (chooseFieldsDialog.ShowDialogRtl(this) == DialogResult.OK)
                    {
                        List<FieldNameInformation> newList = new List<FieldNameInformation>();
                        System.Collections.ObjectModel.ReadOnlyDictionary<string, int[]> retrieveFieldIndices = chooseFieldsDialog.RetrieveFieldIndices;
                        foreach (FieldDefinition fieldToInclude in chooseFieldsDialog.FieldsToInclude)
                        {
                            int[] fieldIndices;

                            // A multivalued field with an index array gives one entry per index.
                            // For example, { 0, 3 } gives two entries with indexes 0 and 3. Any
                            // other field gives a single entry with a null index.
                            if (fieldToInclude.IsMultivalued && retrieveFieldIndices.TryGetValue(fieldToInclude.Name, out fieldIndices))
                            {
                                newList.AddRange(fieldIndices.Select(index => new FieldNameInformation(fieldToInclude.Name, index, fieldToInclude.FieldType)));
                            }
                            else
                            {
                                newList.Add(new FieldNameInformation(fieldToInclude.Name, null, fieldToInclude.FieldType));
                            }
                        }
                        // Value is replaced only when HasSameContents reports a difference, so
                        // confirming an unchanged selection does not assign a new FieldsOptions.
                        if (!fieldNameInformationsToRetrieve.HasSameContents(newList, false))
                        {
                            Value = new FieldsOptions(newList);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from loading the fields or from the dialog is shown in a short
                // error dialog instead of being passed up.
                ShortErrorDialog.ShowDialog(ex, this);
            }
        }

        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();
            // In read-only mode the blank list shows a separate message, because the editor cannot
            // be opened there.
            BlankValueMessage = ReadOnly ? Resources.RetrieveFieldValues_NoFields_ReadOnly : Resources.RetrieveFieldValues_NoFields;
        }
    }
}
