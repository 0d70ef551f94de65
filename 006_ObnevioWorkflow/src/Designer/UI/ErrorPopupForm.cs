/*
 * Shows a small topmost tool window at the bottom right of the main designer form whenever
 * BaseProject raises ShowError, with the error text as a link, then fades it out. The constructor
 * subscribes to the event and starts the fade timer. The handler stores the error id and message
 * in fields, then runs ShowError on the UI thread to make the window fully opaque. Each timer tick
 * lowers the opacity until the window hides, and the mouse pauses or restarts that fade. Clicking
 * the link or double-clicking opens the error log at the stored id and hides the popup.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Obnevio.Workflow.Designer.Properties;
using Obnevio.Project;

namespace Obnevio.Workflow.Designer.UI
{
	/// <include file='UIDocumentation.xml' path='docs/class[@name="ErrorPopupForm"]/*'/>
	public class ErrorPopupForm : System.Windows.Forms.Form
	{
        private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Timer timer1;
		private System.Windows.Forms.PictureBox pictureBox1;

		// the errorId for the last error that was directly displayed in the form
        private int errorId = -1;
		private bool quietMode = false;
        private Obnevio.UI.LfLinkLabel uxErrorMessage;
        private String message;

        ///<summary>
        ///Initializes the ErrorPopupForm and positions it at the bottom right of the DUIManager's form.
        ///</summary>
        public ErrorPopupForm()
        {
            InitializeComponent();

            // The designer sets 0.1; zero keeps the window invisible until the first error, and
            // the timer then hides it.
            Opacity = 0;
            // Position is computed once, after InitializeComponent has applied the resource size.
            // For example, a main form with Right 1000 and a popup 300 wide gives Left 690.
            Left = DUIManager.Instance.Form.Right - Width - 10;
            Top = DUIManager.Instance.Form.Bottom - Height - 10;

            // The event may be raised off the UI thread, which is why the handler checks
            // InvokeRequired.
            BaseProject.ShowError += new Obnevio.ErrorHandler(BaseProject_ShowError);
            timer1.Enabled = true;

            // The bitmap is a separate image owned by the picture box and freed in Dispose, so the
            // icon can be disposed here.
            using (Icon icon = new Icon(Resources.Error, 32, 32))
            {
                pictureBox1.Image = icon.ToBitmap();
            }
        }
		
        ///<summary>
        /// Whether the error message box should be shown when an error occurs
        ///</summary>
        public bool QuietMode
        {
            get
            {
                return quietMode;
            }
            set
            {
                quietMode = value;
            }
        }

        // Listen for errors and show them in the popup
        private void BaseProject_ShowError(object source, Obnevio.ErrorEventArgs args)
        {
            // Errors are ignored entirely until this setting is true, so errorId and message keep
            // their last values.
            if (!Obnevio.Workflow.Designer.Properties.Settings.Default.WorkflowServerHasBeenSet)
            {
                return;
            }
            // Errors already reported in the UI, or any error while in quiet mode, leave the popup
            // and stored id untouched.
            if (args.ReportedInUI == false && quietMode == false)
            {
                // Both fields are written before the invoke so ShowError reads them on the UI
                // thread; a second error arriving before it runs overwrites them.
                errorId = args.ErrorId;

                message = args.Message;
                if (InvokeRequired)
                    BeginInvoke(new VoidDelegate(ShowError));
                else
                    ShowError();
            }
		}

        ///<summary>
        ///Sets the Error Message and Opacity attributes and shows the ErrorPopupForm.
        ///</summary>
        private void ShowError()
        {
            uxErrorMessage.Text = message;
            Opacity = 1;
            Visible = true;
        }

        // fade error popup
        private void timer1_Tick(object sender, System.EventArgs e)
        {
                
            if (Opacity > 0)
            {
                // Starting from 1 and dropping 0.05 every 150 ms tick, a full fade takes about 20
                // ticks, roughly three seconds; Math.Max keeps the value from going below zero.
                Opacity = Math.Max(Opacity - .05, 0);
            }

            // This check is separate from the one above so that a window already at zero is also
            // hidden.
            if (Opacity <= 0)
            {
                Visible = false;
            }
        }

        /// <include file='UIDocumentation.xml' path='members/member[@name="M:OnMouseEnter"]/*'/>
        protected override void OnMouseEnter(EventArgs e)
        {
            // HandleEnter does the same for the label and picture box, so the fade stops wherever
            // the pointer enters.
            timer1.Enabled = false;
            Opacity = 1;
            base.OnMouseEnter (e);
        }

        #region Handling the Closing of the error box
        /// <include file='UIDocumentation.xml' path='members/member[@name="M:OnFormClosing"]/*'/>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // A user close is cancelled and turned into a hide, so this instance stays subscribed
            // and can show later errors; other close reasons proceed normally.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Opacity = 0;
                Visible = false;
            }
            base.OnFormClosing(e);
        }        
        #endregion

        /// <include file='UIDocumentation.xml' path='members/member[@name="M:OnMouseLeave"]/*'/>
        protected override void OnMouseLeave(EventArgs e)
        {
            // The fade restarts from the current opacity, usually 1 after an enter or hover.
            timer1.Enabled = true;
            base.OnMouseLeave (e);
        }

        /// <include file='UIDocumentation.xml' path='members/member[@name="M:OnMouseHover"]/*'/>
        protected override void OnMouseHover(EventArgs e)
        {
            Opacity = 1;
            base.OnMouseHover(e);
        }

        /// <include file='UIDocumentation.xml' path='members/member[@name="M:OnDoubleClick"]/*'/>
        protected override void OnDoubleClick(EventArgs e)
        {
            ShowErrorLog();
            base.OnDoubleClick (e);
        }

        // Goto the error log and find the error with this id in it, provide details
        private void HandleErrorMessageClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            ShowErrorLog();
        }

        /// <summary>
        /// Goto the error log and find the error with this id in it, provide details
        /// </summary>
        private void ShowErrorLog()
        {
            // Without an error log nothing happens and the popup stays as it is.
            if (DUIManager.Instance.ErrorLog != null)
            {
                DUIManager.Instance.ErrorLog.SelectedErrorId = errorId;
                DUIManager.Instance.Form.Activate(DUIManager.Instance.ErrorLog);
                Opacity = 0;
                Visible = false;
            }
        }

        private void HandleEnter(object sender, System.EventArgs e)
        {
            timer1.Enabled = false;
            Opacity = 1;
        }

        #region Dispose
        ///<summary>
        ///Overrides the Form Dispose method and disposes of the image contained in the ErrorPopupForm.
        ///</summary>
        ///<remarks>Called by .NET framework.</remarks>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
       
            // The image is the bitmap made in the constructor.
            if (pictureBox1.Image != null)
            {
                pictureBox1.Image.Dispose();
                pictureBox1.Image = null;
            }
            
            base.Dispose(disposing);
        }
        #endregion

        #region Windows Form Designer generated code
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ErrorPopupForm));
            this.uxErrorMessage = new Obnevio.UI.LfLinkLabel();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // uxErrorMessage
            // 
            this.uxErrorMessage.AutoEllipsis = true;
            resources.ApplyResources(this.uxErrorMessage, "uxErrorMessage");
            this.uxErrorMessage.Name = "uxErrorMessage";
            this.uxErrorMessage.TabStop = true;
            this.uxErrorMessage.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.HandleErrorMessageClicked);
            this.uxErrorMessage.MouseEnter += new System.EventHandler(this.HandleEnter);
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            this.pictureBox1.MouseEnter += new System.EventHandler(this.HandleEnter);
            // 
            // timer1
            // 
            this.timer1.Interval = 150;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // ErrorPopupForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.uxErrorMessage);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ErrorPopupForm";
            this.Opacity = 0.1;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.TopMost = true;
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
