/*
 * Event data carrying one settable AddClicked flag, set first by the constructor.
 */
using System;

namespace Obnevio.Workflow.Activities.PDF.UI
{
    public class FieldsChangedEventArgs : EventArgs
    {
        public FieldsChangedEventArgs(bool addClicked)
        {
            AddClicked = addClicked;
        }

        public bool AddClicked { get; set; }
    }
}
