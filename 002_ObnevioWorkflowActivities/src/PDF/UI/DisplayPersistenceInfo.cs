/*
 * Holds grid column layout state as three arrays (display order, widths and visibility) that can
 * be read or replaced as a unit and are marked memberwise serializable. Nothing here checks that
 * the arrays have equal lengths.
 */
using System.ComponentModel;
using Obnevio.ComponentModel;

namespace Obnevio.Workflow.Activities.PDF.UI
{
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    [MemberwiseSerializable]
    public class DisplayPersistenceInfo
    {
        #region Private Fields
        private int[] displayIndices;
        private int[] widths;
        private bool[] visible;
        #endregion Private Fields

        #region Public Properties
        /// <summary>
        /// The getters and setters store and return the caller's array references as given.
        /// </summary>
        public int[] DisplayIndices
        {
            get { return displayIndices; }
            set { displayIndices = value; }
        }

        public int[] Widths
        {
            get { return widths; }
            set { widths = value; }
        }

        public bool[] Visible
        {
            get { return visible; }
            set { visible = value; }
        }
        #endregion Public Properties
    }
}
