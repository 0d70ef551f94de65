using System;

namespace Obnevio.ComponentModel
{
    /// <summary>
    /// Raised when an edit control has changed the value of the property it edits.
    /// </summary>
    public class PropertyValueChangedEventArgs : EventArgs
    {
    }
}
