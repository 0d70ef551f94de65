/*
 * Progress window for a migration, driven from the caller's side. The caller sets the caption and
 * image with InitializeDialog and sizes the bar with InitializeProgressBar. It then reports
 * progress through UpdateProgressText, SetProgressValue or PerformStep, polling IsCancelled, which
 * only the Cancel button sets. Closes requested by the user are refused until the caller sets
 * AllowClose, and the caption image is disposed with the form unless the caller opts out.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Obnevio.Workflow.Migration.UI
{
    public class MigrationProgressDialog : Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.PictureBox uxCaptionImage;
        private System.Windows.Forms.Label uxCaption;
        private System.Windows.Forms.Label uxProgressText;
        private System.Windows.Forms.ProgressBar uxProgressBar;
        private System.Windows.Forms.Button uxCancelButton;
        /// <summary>
        /// Whether Dispose also disposes the image shown in uxCaptionImage; set by InitializeDialog
        /// and true by default, so a caller passing a shared image must pass false.
        /// </summary>
        private bool disposeCaptionImage = true;

        public MigrationProgressDialog()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Set only by HandleCancelClicked; nothing here stops the work, so the caller has to check
        /// it between steps.
        /// </summary>
        public bool IsCancelled { get; set; }
        /// <summary>
        /// While false, OnFormClosing cancels any close whose reason is UserClosing; closes with
        /// other reasons, such as application or system shutdown, still go through.
        /// </summary>
        public bool AllowClose { get; set; }

        #region Public API

        /// <summary>
        /// The flag stored here applies to whichever image is current when Dispose runs; a replaced
        /// image is not disposed by this method.
        /// </summary>
        public void InitializeDialog(string captionText, Image captionImage, bool disposeCaptionImage = true)
        {
            this.uxCaptionImage.Image = captionImage;
            this.disposeCaptionImage = disposeCaptionImage;
            this.uxCaption.Text = captionText;
        }

        /// <summary>
        /// Minimum keeps the ProgressBar default of 0, so progressBarSize is the number of units in
        /// a full bar, e.g. 100 steps of 1.
        /// </summary>
        public void InitializeProgressBar(int progressBarSize = 100, ProgressBarStyle progressBarStyle = ProgressBarStyle.Continuous, int progressBarStep = 1)
        {
            this.uxProgressBar.Style = progressBarStyle;
            this.uxProgressBar.Maximum = progressBarSize;
            this.uxProgressBar.Step = progressBarStep;
        }

        public void UpdateProgressText(string progressText)
        {
            this.uxProgressText.Text = progressText;
            // DoEvents pumps pending messages so the new text paints and a Cancel click can be
            // processed when the migration runs on the UI thread; other queued input can also run
            // re-entrantly here.
            Application.DoEvents();
        }

        public void SetProgressValue(int value)
        {
            // Clamped into [Minimum, Maximum] because ProgressBar.Value throws outside that range;
            // with Maximum 100, a value of 150 shows as 100 and -5 shows as 0.
            if (value < this.uxProgressBar.Minimum)
                value = this.uxProgressBar.Minimum;

            if (value > this.uxProgressBar.Maximum)
                value = this.uxProgressBar.Maximum;

            this.uxProgressBar.Value = value;
        }

        public void PerformStep()
        {
            // Advances by the Step given to InitializeProgressBar and stops at Maximum;
            // ProgressBar rejects PerformStep in Marquee style.
            this.uxProgressBar.PerformStep();
        }
        #endregion

        #region Overrides

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Assigned before base.OnFormClosing raises the FormClosing event, so subscribers see
            // this decision and can still change it.
            e.Cancel = (!AllowClose && (e.CloseReason == CloseReason.UserClosing));
            base.OnFormClosing(e);
        }

        #endregion Overrides

        #region Boilerplate

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            // Runs before base.Dispose so uxCaptionImage still references its image.
            CleanupCaptionImage();
            base.Dispose(disposing);
        }

        #endregion Boilerplate

        #region GUI Handlers

        private void HandleCancelClicked(object sender, EventArgs e)
        {
            // Disabling the button shows the request was taken and blocks repeat clicks; the flag
            // is never reset here.
            IsCancelled = true;
            this.uxCancelButton.Enabled = false;
        }

        #endregion GUI Handlers

        #region Helpers

        private void CleanupCaptionImage()
        {
            // The null checks cover a Dispose that runs before the PictureBox exists, and a dialog
            // that was never given an image.
            if (this.uxCaptionImage != null && this.uxCaptionImage.Image != null && disposeCaptionImage)
                this.uxCaptionImage.Image.Dispose();
        }

        #endregion Helpers

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.uxCaptionImage = new System.Windows.Forms.PictureBox();
            this.uxCaption = new System.Windows.Forms.Label();
            this.uxProgressText = new System.Windows.Forms.Label();
            this.uxProgressBar = new System.Windows.Forms.ProgressBar();
            this.uxCancelButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.uxCaptionImage)).BeginInit();
            this.SuspendLayout();
            // uxCaptionImage
            this.uxCaptionImage.Location = new System.Drawing.Point(12, 12);
            this.uxCaptionImage.Name = "uxCaptionImage";
            this.uxCaptionImage.Size = new System.Drawing.Size(32, 32);
            this.uxCaptionImage.TabIndex = 0;
            this.uxCaptionImage.TabStop = false;
            // uxCaption
            this.uxCaption.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.uxCaption.AutoEllipsis = true;
            this.uxCaption.Location = new System.Drawing.Point(50, 12);
            this.uxCaption.Name = "uxCaption";
            this.uxCaption.Size = new System.Drawing.Size(455, 32);
            this.uxCaption.TabIndex = 1;
            this.uxCaption.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // uxProgressText
            this.uxProgressText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.uxProgressText.AutoEllipsis = true;
            this.uxProgressText.Location = new System.Drawing.Point(12, 47);
            this.uxProgressText.Name = "uxProgressText";
            this.uxProgressText.Size = new System.Drawing.Size(493, 27);
            this.uxProgressText.TabIndex = 2;
            this.uxProgressText.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // uxProgressBar
            this.uxProgressBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.uxProgressBar.Location = new System.Drawing.Point(12, 77);
            this.uxProgressBar.Name = "uxProgressBar";
            this.uxProgressBar.Size = new System.Drawing.Size(493, 23);
            this.uxProgressBar.TabIndex = 3;
            // uxCancelButton
            this.uxCancelButton.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.uxCancelButton.Location = new System.Drawing.Point(221, 106);
            this.uxCancelButton.Name = "uxCancelButton";
            this.uxCancelButton.Size = new System.Drawing.Size(75, 23);
            this.uxCancelButton.TabIndex = 4;
            this.uxCancelButton.Text = "&Cancel";
            this.uxCancelButton.UseVisualStyleBackColor = true;
            this.uxCancelButton.Click += HandleCancelClicked;
            // MigrationProgressDialog
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(517, 134);
            this.Controls.Add(this.uxCancelButton);
            this.Controls.Add(this.uxProgressBar);
            this.Controls.Add(this.uxProgressText);
            this.Controls.Add(this.uxCaption);
            this.Controls.Add(this.uxCaptionImage);
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(533, 172);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(325, 172);
            this.Name = "MigrationProgressDialog";
            this.RightToLeftLayout = true;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Migration Progress...";
            ((System.ComponentModel.ISupportInitialize)(this.uxCaptionImage)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
