/*
 * Contract for a PDF field control. The control is initialized with a PDFFieldProxyCollection,
 * raises events when field selection or field status changes, and exposes the selected field names
 * along with column and height helpers.
 */
namespace Obnevio.Workflow.Activities.PDF.UI
{
    using Obnevio.Collections;
    using Obnevio.Workflow.Activities.PDF.Field;
    using System;
    using System.Collections.ObjectModel;

    public interface IPDFFieldControl
    {
        event EventHandler<SelectionChangedEventArgs> FieldsSelectionChanged;

        event EventHandler<FieldsChangedEventArgs> FieldsStatusChanged;

        void AdjustColumnWidth();
        void BeginEditFieldOnControl();
        int GetDesiredHeight();
        void Initialize(PDFFieldProxyCollection pdfFields);
        /// <summary>
        /// Takes a read-only map from field name to a selection flag, plus the name of the field
        /// selected last.
        /// </summary>
        void UpdateControlBasedOnFieldsSelection(ReadOnlyDictionary<string, bool> fieldsSelection, string lastSelected);
        void UpdateVisibleFields(bool adding);

        bool AutoResizeColumnWidth { get; }
        bool ReadOnly { get; set; }
        ReadOnlyCollection<string> SelectedFields { get; }
    }
}
