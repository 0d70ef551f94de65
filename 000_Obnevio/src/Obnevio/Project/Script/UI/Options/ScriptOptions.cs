/*
 * Two options pages for the script studio. ScriptOptions stacks option controls top-down and lets
 * callers insert their own. It calls the overridable SetValuesToUI before the page is shown and
 * GetValuesFromUI when changes are applied. TextEditorOptions edits one font size, kept under
 * "FontSize" in the open script editor's settings, or in the "ScriptStudio" project settings when
 * there is no editor, and builds the editor font from it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Obnevio.UI;

namespace Obnevio.Project.Script.UI.Options
{
    /// <summary>The script studio's options page: its options stacked top-down; derived pages insert theirs.</summary>
    public class ScriptOptions : OptionsPageBase
    {
        /// <summary>
        /// WrapContents off with AutoScroll keeps the options in one column that scrolls when it
        /// overflows.
        /// </summary>
        private readonly FlowLayoutPanel options = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoScroll = true };

        public ScriptOptions()
        {
            this.Text = "Scripting";
            this.Controls.Add(this.options);
        }

        /// <summary>Puts the option at <paramref name="index"/> among the page's options (last when it has fewer).</summary>
        public void Insert(int index, Control control)
        {
            control.AutoSize = true;
            this.options.Controls.Add(control);
            // Add appends the control, and SetChildIndex then moves it, clamped to the last place.
            // With two options already present, Insert(5, c) gives min(5, 2) = 2, the end.
            this.options.Controls.SetChildIndex(control, Math.Min(index, this.options.Controls.Count - 1));
        }

        protected virtual void SetValuesToUI()
        {
        }

        protected virtual void GetValuesFromUI()
        {
        }

        protected override void OnBeforeShow()
        {
            base.OnBeforeShow();
            // The base page is prepared first, then the controls are filled.
            this.SetValuesToUI();
        }

        protected override void OnApplyChanges()
        {
            base.OnApplyChanges();
            this.GetValuesFromUI();
        }
    }

    /// <summary>The script editors' font size.</summary>
    public class TextEditorOptions : OptionsPageBase
    {
        /// <summary>
        /// The stored size should lie between 6 and 32, the range this control accepts as its
        /// Value.
        /// </summary>
        private readonly NumericUpDown size = new NumericUpDown { Minimum = 6, Maximum = 32, Location = new Point(120, 8) };

        public TextEditorOptions()
        {
            this.Text = "Text Editor";
            this.Controls.Add(new Label { Text = "Font size", AutoSize = true, Location = new Point(8, 10) });
            this.Controls.Add(this.size);
            this.size.ValueChanged += (s, e) => this.SetDirty();
        }

        private static Settings Settings
        {
            // Resolved on each access, so reads and writes go to whichever store applies at that
            // moment.
            get { return ScriptManager.Exists && ScriptManager.Instance.ScriptEditor != null ? ScriptManager.Instance.ScriptEditor.Settings : BaseProject.Settings["ScriptStudio"]; }
        }

        /// <summary>The font of script editors.</summary>
        public static Font EditorFont
        {
            // Builds a new font on every call, using 10 points when no size is stored.
            get { return new Font(FontFamily.GenericMonospace, Settings.GetValue("FontSize", 10f)); }
        }

        protected override void OnBeforeShow()
        {
            base.OnBeforeShow();
            this.size.Value = (decimal)Settings.GetValue("FontSize", 10f);
        }

        protected override void OnApplyChanges()
        {
            base.OnApplyChanges();
            Settings.SetValue("FontSize", (float)this.size.Value);
        }
    }
}
