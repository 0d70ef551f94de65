using System.Windows.Forms;

namespace Obnevio.UI
{
    public static class ControlExtensions
    {
        /// <summary>The control within c (or c itself) that has the keyboard focus, or null.</summary>
        public static Control FindFocus(this Control c)
        {
            if (c.Focused)
                return c;
            foreach (Control child in c.Controls)
                if (child.ContainsFocus)
                    return FindFocus(child);
            return null;
        }

        /// <summary>Turns off the automatic sizing of every column (while rows change), keeping the modes to resume.</summary>
        public static void SuspendColumnAutoSizing(this DataGridView grid, out DataGridViewAutoSizeColumnMode[] modes)
        {
            modes = new DataGridViewAutoSizeColumnMode[grid.Columns.Count];
            foreach (DataGridViewColumn column in grid.Columns)
            {
                modes[column.Index] = column.AutoSizeMode;
                column.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            }
        }

        /// <summary>Gives the columns back the modes SuspendColumnAutoSizing kept.</summary>
        public static void ResumeColumnAutoSizing(this DataGridView grid, DataGridViewAutoSizeColumnMode[] modes)
        {
            foreach (DataGridViewColumn column in grid.Columns)
            {
                if (column.Index < modes.Length)
                    column.AutoSizeMode = modes[column.Index];
            }
        }
    }
}
