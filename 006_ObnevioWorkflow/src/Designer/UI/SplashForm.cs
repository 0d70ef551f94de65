using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Obnevio.Workflow.Designer.UI
{
    public class SplashForm : Form
    {
        private IContainer components;
        private PictureBox pictureBox1;
        private Label label1;

        public SplashForm()
        {
            InitializeComponent();
        }

        public string CopyRightText
        {
            get
            {
                return this.label1.Text;
            }
            set
            {
                this.label1.Text = value;
            }
        }

        public Image Image
        {
            get
            {
                return this.pictureBox1.Image;
            }
            set
            {
                // Assigning the image already shown does nothing, so that image is not disposed;
                // assigning null sets the form to 446 by 334.
                if (this.pictureBox1.Image != value)
                {
                    if (this.pictureBox1.Image != null)
                    {
                        this.pictureBox1.Image.Dispose();
                        this.pictureBox1.Image = null;
                    }
                    if (value != null)
                        this.Size = value.Size;
                    else
                        this.Size = new Size(446, 334);
                    this.pictureBox1.Image = value;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The picture box and its image are released first, then components and the base form.
            if (this.pictureBox1 != null)
            {
                if (this.pictureBox1.Image != null)
                {
                    this.pictureBox1.Image.Dispose();
                    this.pictureBox1.Image = null;
                }
                this.pictureBox1.Dispose();
            }
            if (disposing && this.components != null)
                this.components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof (SplashForm));
            this.pictureBox1 = new PictureBox();
            this.label1 = new Label();
            ((ISupportInitialize) this.pictureBox1).BeginInit();
            this.SuspendLayout();
            this.pictureBox1.Cursor = Cursors.WaitCursor;
            resources.ApplyResources((object) this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            resources.ApplyResources((object) this.label1, "label1");
            this.label1.BackColor = Color.White;
            this.label1.ForeColor = Color.Black;
            this.label1.Name = "label1";
            resources.ApplyResources((object) this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add((Control) this.label1);
            this.Controls.Add((Control) this.pictureBox1);
            this.DoubleBuffered = true;
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "SplashForm";
            this.ShowInTaskbar = false;
            ((ISupportInitialize) this.pictureBox1).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
