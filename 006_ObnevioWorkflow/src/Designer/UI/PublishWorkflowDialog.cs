/*
 * Shows a progress dialog with a start picture, an end picture and twelve square dot panels
 * between them, which a timer lights one after another in a loop with a short trail behind the lit
 * dot. The constructor fixes the dot order in dotArray and loads both pictures, and Load resets
 * every dot to the idle color and starts the timer. Each Tick moves the head forward, wrapping
 * from the last dot to the first. SetDotTrail then asks IsInDotTrail, dot by dot, whether each one
 * belongs to the trail. Dispose stops the timer and releases the pictures and dot panels, moving
 * itself onto the UI thread when called from another thread.
 */
using Obnevio;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Obnevio.Workflow.Designer.UI
{
    public class PublishWorkflowDialog : Form, IDisposable
    {
        /// <summary>
        /// Index in dotArray of the lit head dot; -1 until the first tick, then 0 to dotArray.Count
        /// - 1.
        /// </summary>
        private int currentDot;
        private Timer dotTimer;
        /// <summary>
        /// Idle color, applied on Load and to every dot outside the trail.
        /// </summary>
        private Color dotColor = SystemColors.Control;
        private Color activatedDotColor = SystemColors.HotTrack;
        /// <summary>
        /// Timer interval in milliseconds, so the head advances four times a second.
        /// </summary>
        private int delay = 250;
        /// <summary>
        /// Dots in animation order uxDot1 to uxDot12, filled by the constructor; the tick and trail
        /// logic work only on these indexes, so this order, not the control names, sets the
        /// direction of travel.
        /// </summary>
        private List<PictureBox> dotArray = new List<PictureBox>();
        /// <summary>
        /// Distance from the head back to the last dot left unlit; with 3, the two dots just behind
        /// the head are lit.
        /// </summary>
        private int dotTrail = 3;
        /// <summary>
        /// Stays false until the head first passes index dotTrail, so on the first pass a trail
        /// that would wrap round does not light end-of-list dots the head has not reached yet.
        /// Nothing resets it.
        /// </summary>
        private bool initialTrailFinished;
        private IContainer components;
        private PictureBox uxWorkflow;
        private PictureBox uxDot5;
        private PictureBox uxDot4;
        private PictureBox uxDot3;
        private PictureBox uxDot2;
        private PictureBox uxDot1;
        private PictureBox uxServer;
        private PictureBox uxDot6;
        private PictureBox uxDot7;
        private PictureBox uxDot8;
        private PictureBox uxDot9;
        private PictureBox uxDot10;
        private PictureBox uxDot11;
        private PictureBox uxDot12;

        public PublishWorkflowDialog(string workflowName)
        {
            this.InitializeComponent();
            // A null or empty name keeps the caption from the resources; otherwise the name is
            // formatted into PublishWorkflowDialogText.
            if (!string.IsNullOrEmpty(workflowName))
                this.Text = string.Format(Resources.PublishWorkflowDialogText, workflowName);
            this.dotArray.Add(this.uxDot1);
            this.dotArray.Add(this.uxDot2);
            this.dotArray.Add(this.uxDot3);
            this.dotArray.Add(this.uxDot4);
            this.dotArray.Add(this.uxDot5);
            this.dotArray.Add(this.uxDot6);
            this.dotArray.Add(this.uxDot7);
            this.dotArray.Add(this.uxDot8);
            this.dotArray.Add(this.uxDot9);
            this.dotArray.Add(this.uxDot10);
            this.dotArray.Add(this.uxDot11);
            this.dotArray.Add(this.uxDot12);
            // Each icon is read at 32 by 32 and turned into a new bitmap; the using block disposes
            // only the icon, and the bitmap is later released by the property setter or by
            // Dispose.
            using (Icon icon = new Icon(Resources.Workflow, 32, 32))
                this.StartImage = icon.ToBitmap();
            using (Icon icon = new Icon(Resources.Publish, 32, 32))
                this.EndImage = icon.ToBitmap();
        }

        public Image StartImage
        {
            get
            {
                return this.uxWorkflow.Image;
            }
            set
            {
                // The dialog owns whatever image is assigned, and the image it replaces is
                // disposed and becomes unusable.
                if (this.uxWorkflow.Image != null)
                {
                    this.uxWorkflow.Image.Dispose();
                    this.uxWorkflow.Image = null;
                }
                this.uxWorkflow.Image = value;
            }
        }

        public Image EndImage
        {
            get
            {
                return this.uxServer.Image;
            }
            set
            {
                // Same ownership rule as StartImage, applied to the end picture.
                if (this.uxServer.Image != null)
                {
                    this.uxServer.Image.Dispose();
                    this.uxServer.Image = null;
                }
                this.uxServer.Image = value;
            }
        }

        public Color ActivatedDotColor
        {
            get
            {
                return this.activatedDotColor;
            }
            // A change shows from the next tick on, since dots are recolored only there.
            set
            {
                this.activatedDotColor = value;
            }
        }

        public Color DotColor
        {
            get
            {
                return this.dotColor;
            }
            // A change reaches the dots outside the trail the next time SetDotTrail runs, which is
            // every tick after the first.
            set
            {
                this.dotColor = value;
            }
        }

        private void PublishWorkflowDialog_Load(object sender, EventArgs e)
        {
            // The designer paints uxDot1 in the active color, so all dots are first reset to the
            // idle color.
            this.SetDotColor();
            // The Forms timer raises Tick on the UI thread, so no tick can run before this handler
            // sets currentDot to -1 below.
            this.dotTimer = new Timer();
            this.dotTimer.Interval = this.delay;
            this.dotTimer.Enabled = true;
            this.dotTimer.Tick += new EventHandler(this.dotTimer_Tick);
            this.currentDot = -1;
        }

        private void dotTimer_Tick(object sender, EventArgs e)
        {
            // First tick: only dot 0 lights; there is no trail yet, so the other dots keep the
            // idle color set on Load.
            if (this.currentDot == -1)
            {
                this.dotArray[0].BackColor = this.activatedDotColor;
                this.currentDot = 0;
            }
            else if (this.currentDot == this.dotArray.Count - 1)
            {
                // After the last dot the head wraps to 0, and SetDotTrail lights the dots at the
                // end of the list as its trail.
                this.currentDot = 0;
                this.SetDotTrail(0);
                this.dotArray[0].BackColor = this.activatedDotColor;
            }
            else
            {
                int nextDot = this.currentDot + 1;
                this.currentDot = nextDot;
                // SetDotTrail paints the head in the idle color because IsInDotTrail leaves it
                // out, so the head must be colored after that call.
                this.SetDotTrail(nextDot);
                this.dotArray[this.currentDot].BackColor = this.activatedDotColor;
            }
            // With dotTrail 3 this becomes true when the head reaches index 4.
            if (this.currentDot > this.dotTrail)
                this.initialTrailFinished = true;
            // Processes pending window messages inside the tick so the recolored panels get
            // painted.
            Application.DoEvents();
        }

        private void SetDotTrail(int index)
        {
            // Repaints every dot: trail dots in the active color, and all others, the head at
            // index included, in DotColor.
            for (int i = 0; i < this.dotArray.Count; ++i)
            {
                if (this.IsInDotTrail(i, index))
                    this.dotArray[i].BackColor = this.activatedDotColor;
                else
                    this.dotArray[i].BackColor = this.DotColor;
            }
        }

        /// <summary>
        /// With 12 dots and dotTrail 3: head 5 gives trailStart 2 and lights 3 and 4. Head 1 gives trailStart 10
        /// and lights 11 and 0, or only 0 on the first pass.
        /// </summary>
        private bool IsInDotTrail(int i, int index)
        {
            // trailStart is the last dot behind the head that stays unlit; the trail is the dots
            // strictly between it and the head, wrapping to the end of the list when the
            // subtraction goes below 0.
            int trailStart = index - this.dotTrail;
            if (trailStart < 0)
                trailStart += this.dotArray.Count;
            // The head is never part of its own trail; the tick colors it separately.
            if (i == index)
                return false;
            // trailStart > index means the trail wraps past the end of the list.
            if (trailStart <= index || !this.initialTrailFinished)
            {
                // On the first pass a wrapped trail would reach dots not yet visited, so only dots
                // before the head light; head 2 lights dots 0 and 1.
                if (trailStart > index && !this.initialTrailFinished)
                    return i < index;
                // Unwrapped trail: a dot is lit only when strictly between trailStart and the
                // head.
                if (i > trailStart)
                    return i < index;
                return false;
            }
            // Wrapped trail after the first pass: dots up to trailStart light only if they come
            // before the head, and every dot after trailStart lights; head 0 gives trailStart 9
            // and lights 10 and 11.
            if (i <= trailStart)
                return i < index;
            return true;
        }

        /// <summary>
        /// Called from Load to put every dot in the idle color before the animation starts.
        /// </summary>
        private void SetDotColor()
        {
            foreach (PictureBox pictureBox in this.dotArray)
                pictureBox.BackColor = this.dotColor;
        }

        protected override void Dispose(bool disposing)
        {
          // Any exception from the teardown, including from Invoke, is swallowed here.
          try
          {
            // Off the UI thread, the public Dispose runs on the owning thread through Invoke and
            // comes back here with disposing true; nothing is released on the calling thread.
            if (this.InvokeRequired)
            {
              this.Invoke((Delegate) new VoidDelegate(((Control)this).Dispose));
            }
            else
            {
              if (disposing && this.components != null)
                this.components.Dispose();
              try
              {
                // The timer is not in components, so it is disabled first to stop further ticks
                // and then disposed on its own; an error there is reported and the teardown goes
                // on.
                if (this.dotTimer != null)
                {
                  this.dotTimer.Enabled = false;
                  this.dotTimer.Dispose();
                }
              }
              catch (Exception ex)
              {
                ExceptionHandler.DiagnosticException(ex);
              }
              // Releases the bitmaps made in the constructor or assigned through StartImage and
              // EndImage.
              if (this.uxWorkflow != null && this.uxWorkflow.Image != null)
              {
                this.uxWorkflow.Image.Dispose();
                this.uxWorkflow.Image = null;
              }
              if (this.uxServer != null && this.uxServer.Image != null)
              {
                this.uxServer.Image.Dispose();
                this.uxServer.Image = null;
              }
              // Each dot panel is disposed along with any image it holds, before the base form
              // disposes what remains.
              if (this.uxDot1 != null)
              {
                if (this.uxDot1.Image != null)
                {
                  this.uxDot1.Image.Dispose();
                  this.uxDot1.Image = null;
                }
                this.uxDot1.Dispose();
              }
              if (this.uxDot2 != null)
              {
                if (this.uxDot2.Image != null)
                {
                  this.uxDot2.Image.Dispose();
                  this.uxDot2.Image = null;
                }
                this.uxDot2.Dispose();
              }
              if (this.uxDot3 != null)
              {
                if (this.uxDot3.Image != null)
                {
                  this.uxDot3.Image.Dispose();
                  this.uxDot3.Image = null;
                }
                this.uxDot3.Dispose();
              }
              if (this.uxDot4 != null)
              {
                if (this.uxDot4.Image != null)
                {
                  this.uxDot4.Image.Dispose();
                  this.uxDot4.Image = null;
                }
                this.uxDot4.Dispose();
              }
              if (this.uxDot5 != null)
              {
                if (this.uxDot5.Image != null)
                {
                  this.uxDot5.Image.Dispose();
                  this.uxDot5.Image = null;
                }
                this.uxDot5.Dispose();
              }
              if (this.uxDot6 != null)
              {
                if (this.uxDot6.Image != null)
                {
                  this.uxDot6.Image.Dispose();
                  this.uxDot6.Image = null;
                }
                this.uxDot6.Dispose();
              }
              if (this.uxDot7 != null)
              {
                if (this.uxDot7.Image != null)
                {
                  this.uxDot7.Image.Dispose();
                  this.uxDot7.Image = null;
                }
                this.uxDot7.Dispose();
              }
              if (this.uxDot8 != null)
              {
                if (this.uxDot8.Image != null)
                {
                  this.uxDot8.Image.Dispose();
                  this.uxDot8.Image = null;
                }
                this.uxDot8.Dispose();
              }
              if (this.uxDot9 != null)
              {
                if (this.uxDot9.Image != null)
                {
                  this.uxDot9.Image.Dispose();
                  this.uxDot9.Image = null;
                }
                this.uxDot9.Dispose();
              }
              if (this.uxDot10 != null)
              {
                if (this.uxDot10.Image != null)
                {
                  this.uxDot10.Image.Dispose();
                  this.uxDot10.Image = null;
                }
                this.uxDot10.Dispose();
              }
              if (this.uxDot11 != null)
              {
                if (this.uxDot11.Image != null)
                {
                  this.uxDot11.Image.Dispose();
                  this.uxDot11.Image = null;
                }
                this.uxDot11.Dispose();
              }
              if (this.uxDot12 != null)
              {
                if (this.uxDot12.Image != null)
                {
                  this.uxDot12.Image.Dispose();
                  this.uxDot12.Image = null;
                }
                this.uxDot12.Dispose();
              }
              // Base teardown runs last, after the pictures and panels have been released.
              base.Dispose(disposing);
            }
          }
          catch
          {
          }
        }

        /// <summary>
        /// Designer layout: the border is fixed and the control box, minimize and maximize buttons
        /// are off, so the dialog has no close button and must be closed in code. Load is wired
        /// here, and it starts the animation.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(PublishWorkflowDialog));
            this.uxWorkflow = new PictureBox();
            this.uxDot5 = new PictureBox();
            this.uxDot4 = new PictureBox();
            this.uxDot3 = new PictureBox();
            this.uxDot2 = new PictureBox();
            this.uxDot1 = new PictureBox();
            this.uxServer = new PictureBox();
            this.uxDot6 = new PictureBox();
            this.uxDot7 = new PictureBox();
            this.uxDot8 = new PictureBox();
            this.uxDot9 = new PictureBox();
            this.uxDot10 = new PictureBox();
            this.uxDot11 = new PictureBox();
            this.uxDot12 = new PictureBox();
            ((ISupportInitialize) this.uxWorkflow).BeginInit();
            ((ISupportInitialize) this.uxDot5).BeginInit();
            ((ISupportInitialize) this.uxDot4).BeginInit();
            ((ISupportInitialize) this.uxDot3).BeginInit();
            ((ISupportInitialize) this.uxDot2).BeginInit();
            ((ISupportInitialize) this.uxDot1).BeginInit();
            ((ISupportInitialize) this.uxServer).BeginInit();
            ((ISupportInitialize) this.uxDot6).BeginInit();
            ((ISupportInitialize) this.uxDot7).BeginInit();
            ((ISupportInitialize) this.uxDot8).BeginInit();
            ((ISupportInitialize) this.uxDot9).BeginInit();
            ((ISupportInitialize) this.uxDot10).BeginInit();
            ((ISupportInitialize) this.uxDot11).BeginInit();
            ((ISupportInitialize) this.uxDot12).BeginInit();
            this.SuspendLayout();
            resources.ApplyResources((object) this.uxWorkflow, "uxWorkflow");
            this.uxWorkflow.Name = "uxWorkflow";
            this.uxWorkflow.TabStop = false;
            this.uxDot5.BackColor = SystemColors.Control;
            this.uxDot5.BorderStyle = BorderStyle.FixedSingle;
            resources.ApplyResources((object) this.uxDot5, "uxDot5");
            this.uxDot5.Name = "uxDot5";
            this.uxDot5.TabStop = false;
            this.uxDot4.BackColor = SystemColors.Control;
            this.uxDot4.BorderStyle = BorderStyle.FixedSingle;
            resources.ApplyResources((object) this.uxDot4, "uxDot4");
            this.uxDot4.Name = "uxDot4";
            this.uxDot4.TabStop = false;
            this.uxDot3.BackColor = SystemColors.Control;
            this.uxDot3.BorderStyle = BorderStyle.FixedSingle;
            resources.ApplyResources((object) this.uxDot3, "uxDot3");
            this.uxDot3.Name = "uxDot3";
            this.uxDot3.TabStop = false;
            this.uxDot2.BackColor = SystemColors.Control;
            this.uxDot2.BorderStyle = BorderStyle.FixedSingle;
            resources.ApplyResources((object) this.uxDot2, "uxDot2");
            this.uxDot2.Name = "uxDot2";
            this.uxDot2.TabStop = false;
            this.uxDot1.BackColor = SystemColors.HotTrack;
            this.uxDot1.BorderStyle = BorderStyle.FixedSingle;
            resources.ApplyResources((object) this.uxDot1, "uxDot1");
            this.uxDot1.Name = "uxDot1";
            this.uxDot1.TabStop = false;
            resources.ApplyResources((object) this.uxServer, "uxServer");
            this.uxServer.Name = "uxServer";
            this.uxServer.TabStop = false;
            this.uxDot6.BackColor = SystemColors.Control;
            this.uxDot6.BorderStyle = BorderStyle.FixedSingle;
            resources.ApplyResources((object) this.uxDot6, "uxDot6");
            this.uxDot6.Name = "uxDot6";
            this.uxDot6.TabStop = false;
            this.uxDot7.BackColor = SystemColors.Control;
            this.uxDot7.BorderStyle = BorderStyle.FixedSingle;
            resources.ApplyResources((object) this.uxDot7, "uxDot7");
            this.uxDot7.Name = "uxDot7";
            this.uxDot7.TabStop = false;
            this.uxDot8.BackColor = SystemColors.Control;
            this.uxDot8.BorderStyle = BorderStyle.FixedSingle;
            resources.ApplyResources((object) this.uxDot8, "uxDot8");
            this.uxDot8.Name = "uxDot8";
            this.uxDot8.TabStop = false;
            this.uxDot9.BackColor = SystemColors.Control;
            this.uxDot9.BorderStyle = BorderStyle.FixedSingle;
            resources.ApplyResources((object) this.uxDot9, "uxDot9");
            this.uxDot9.Name = "uxDot9";
            this.uxDot9.TabStop = false;
            this.uxDot10.BackColor = SystemColors.Control;
            this.uxDot10.BorderStyle = BorderStyle.FixedSingle;
            resources.ApplyResources((object) this.uxDot10, "uxDot10");
            this.uxDot10.Name = "uxDot10";
            this.uxDot10.TabStop = false;
            this.uxDot11.BackColor = SystemColors.Control;
            this.uxDot11.BorderStyle = BorderStyle.FixedSingle;
            resources.ApplyResources((object) this.uxDot11, "uxDot11");
            this.uxDot11.Name = "uxDot11";
            this.uxDot11.TabStop = false;
            this.uxDot12.BackColor = SystemColors.Control;
            this.uxDot12.BorderStyle = BorderStyle.FixedSingle;
            resources.ApplyResources((object) this.uxDot12, "uxDot12");
            this.uxDot12.Name = "uxDot12";
            this.uxDot12.TabStop = false;
            resources.ApplyResources((object) this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ControlBox = false;
            this.Controls.Add((Control) this.uxDot12);
            this.Controls.Add((Control) this.uxDot11);
            this.Controls.Add((Control) this.uxDot10);
            this.Controls.Add((Control) this.uxDot9);
            this.Controls.Add((Control) this.uxDot8);
            this.Controls.Add((Control) this.uxDot7);
            this.Controls.Add((Control) this.uxDot6);
            this.Controls.Add((Control) this.uxServer);
            this.Controls.Add((Control) this.uxDot1);
            this.Controls.Add((Control) this.uxDot2);
            this.Controls.Add((Control) this.uxDot3);
            this.Controls.Add((Control) this.uxDot4);
            this.Controls.Add((Control) this.uxDot5);
            this.Controls.Add((Control) this.uxWorkflow);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PublishWorkflowDialog";
            this.ShowInTaskbar = false;
            this.Load += new EventHandler(this.PublishWorkflowDialog_Load);
            ((ISupportInitialize) this.uxWorkflow).EndInit();
            ((ISupportInitialize) this.uxDot5).EndInit();
            ((ISupportInitialize) this.uxDot4).EndInit();
            ((ISupportInitialize) this.uxDot3).EndInit();
            ((ISupportInitialize) this.uxDot2).EndInit();
            ((ISupportInitialize) this.uxDot1).EndInit();
            ((ISupportInitialize) this.uxServer).EndInit();
            ((ISupportInitialize) this.uxDot6).EndInit();
            ((ISupportInitialize) this.uxDot7).EndInit();
            ((ISupportInitialize) this.uxDot8).EndInit();
            ((ISupportInitialize) this.uxDot9).EndInit();
            ((ISupportInitialize) this.uxDot10).EndInit();
            ((ISupportInitialize) this.uxDot11).EndInit();
            ((ISupportInitialize) this.uxDot12).EndInit();
            this.ResumeLayout(false);
        }
    }
}
