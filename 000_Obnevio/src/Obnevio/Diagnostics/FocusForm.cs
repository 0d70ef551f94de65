using System;
using System.Drawing;
using System.Windows.Forms;

namespace Obnevio.Diagnostics
{
    /// <summary>
    /// A small window beside a form that shows, twice a second, the chain of controls holding the
    /// form's focus (outermost first, by name and type).
    /// </summary>
    public class FocusForm : Form
    {
        private readonly Form target;
        private readonly Label focus = new Label { Dock = DockStyle.Fill };
        private readonly Timer timer = new Timer { Interval = 500 };

        public FocusForm(Form target)
        {
            this.target = target;
            this.Text = "Focus";
            this.ClientSize = new Size(400, 120);
            this.TopMost = true;
            this.Controls.Add(this.focus);
            this.timer.Tick += (sender, e) => this.focus.Text = Describe(this.target);
            this.timer.Start();
        }

        private static string Describe(ContainerControl container)
        {
            string text = string.Empty;
            for (Control control = container.ActiveControl; control != null; control = (control as ContainerControl)?.ActiveControl)
                text += string.Format("{0} ({1})\n", control.Name, control.GetType().Name);
            return text;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                this.timer.Dispose();
            base.Dispose(disposing);
        }
    }
}
