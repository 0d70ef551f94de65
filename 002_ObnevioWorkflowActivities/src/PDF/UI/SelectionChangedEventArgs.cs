using System;

namespace Obnevio.Workflow.Activities.PDF.UI
{
    public class SelectionChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Event data carrying the selected field's name as a settable string, set first by the
        /// constructor.
        /// </summary>
        public SelectionChangedEventArgs(string selectedField)
        {
            SelectedField = selectedField;
        }

        public string SelectedField { get; set; }
    }
}
