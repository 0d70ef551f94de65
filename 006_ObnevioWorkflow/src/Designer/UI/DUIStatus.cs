/*
 * Builds and manages the single, application-wide status strip of the designer window.
 * ConstructStatusBar creates an LfStatusBar with a message item, a hidden progress item and a
 * workflow-server item, and registers the bar with the toolbar system. It then turns the bar into
 * a WinForms StatusStrip docked at the bottom of the form and subscribes to project status-message
 * changes. All state lives in static fields, so only one status bar exists at a time, and Dispose
 * undoes the construction. The IO methods drive the progress item through the open and save
 * sequence Start, SetOpenSaveCount, IncrementIOCount, CloseWorkflowIO.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Obnevio.Project;
using Obnevio.Workflow.UI;


namespace Obnevio.Workflow.Designer.UI
{
	public static class DUIStatus
	{
		#region Private Instance Variables ---------------------------------------
		static private LfStatusBar _StatusBar = null;
		static private StatusStrip _StatusStrip = null;
		static private LfToolbarStatusItem _Text = null;
		static private LfToolbarStatusItem statusBarWorkflowServer;
		static private LfToolbarProgressItem statusProgressbar;

		/// <summary>
		/// Makes a second Dispose call do nothing; ConstructStatusBar resets it to false.
		/// </summary>
		static private bool _Disposed = false;
		#endregion

		#region Public Methods -------------------------------------------------
		public static StatusStrip ConstructStatusBar(Form form)
		{
			BaseProject.DefaultStatusMessage = Resources.DefaultStatusMessage;
			BaseProject.ApplicationStatusMessageChanged += new StringEventHandler(ApplicationStatusMessageChanged);

			InitializeStatusBar();
			BaseProject.ToolbarSystem.AddFrameToolbar(_StatusBar.ResourceName.ID, _StatusBar);

			// The three items are in the bar before GenerateStatusStrip receives it.
			_StatusBar.Items.Add(_Text);
			_StatusBar.Items.Add(statusProgressbar);
			_StatusBar.Items.Add(statusBarWorkflowServer);
			GenerateStatusStrip();

			ConnectStatusBarToStatusStrip();
			form.Controls.Add(_StatusStrip);

			_Disposed = false;

			return _StatusStrip;
		}

		public static void Dispose()
		{
			// Does nothing if Dispose already ran or ConstructStatusBar never did.
			if (!_Disposed && _StatusStrip != null)
			{
				Control parentControl = _StatusStrip.Parent;
				if (parentControl != null)
				{
					parentControl.Controls.Remove(_StatusStrip);
				}

				DisconnectStatusStripFromStatusBar();
				DisposeStatusStrip();

				// Unregisters with the same ID that ConstructStatusBar used to register the bar.
				BaseProject.ToolbarSystem.RemoveFrameToolbar(_StatusBar.ResourceName.ID);
				_StatusBar.Dispose();

				_StatusBar = null;
				_Disposed = true;
			}
		}
		#endregion

		#region Private Hidden Methods ------------------------------------------
		private static void ConnectStatusBarToStatusStrip()
		{
			_StatusBar.VisibleChanged += new EventHandler(m_StatusBar_VisibleChanged);
		}

		private static void DisconnectStatusStripFromStatusBar()
		{
			_StatusBar.VisibleChanged -= new EventHandler(m_StatusBar_VisibleChanged);
		}


		/// <summary>
		/// Copies the bar's visibility onto the generated strip, so hiding the bar hides the strip.
		/// Senders that are not an LfStatusBar are ignored.
		/// </summary>
		static private void m_StatusBar_VisibleChanged(object sender, EventArgs e)
		{
			LfStatusBar statusBar = sender as LfStatusBar;
			if (statusBar != null)
			{
				_StatusStrip.Visible = statusBar.Visible;
			}
		}

		private static void GenerateStatusStrip()
		{
			_StatusStrip = LfStatusBar.GenerateStatusStrip(_StatusBar);
			_StatusStrip.Dock = DockStyle.Bottom;
			_StatusStrip.Stretch = true;
			// In safe-colour mode this uses the system control background; otherwise it uses
			// opaque white (alpha and RGB all 255).
			_StatusStrip.BackColor = Obnevio.UI.Theme.UseSafeWindowsColors
				? Control.DefaultBackColor
				: Color.FromArgb(255, 255, 255, 255);
			_StatusStrip.ForeColor = Control.DefaultForeColor;
			_StatusStrip.Renderer = WorkflowToolStripRenderer.Default;
		}

		private static void DisposeStatusStrip()
		{
			_StatusStrip.Dispose();
			_StatusStrip = null;
		}

		private static void InitializeStatusBar()
		{
			_StatusBar = new LfStatusBar();
			_StatusBar.Name = "StatusBar";

			BaseProject.DefaultStatusMessage = Resources.DefaultStatusMessage;

			_Text = new LfToolbarStatusItem();
			_Text.Text = BaseProject.DefaultStatusMessage;
			_Text.Spring = true;
			_Text.TextAlignment = ContentAlignment.MiddleLeft;

			statusBarWorkflowServer = new LfToolbarStatusItem();
			statusBarWorkflowServer.Alignment = ToolStripItemAlignment.Right;
			statusBarWorkflowServer.Text = String.Format(Resources.WorkflowServerStatusMessage, DesignerApplication.Designer.WorkflowServerMachine);
			statusBarWorkflowServer.IdleUpdate += new EventHandler(statusBarWorkflowServer_IdleUpdate);
			statusBarWorkflowServer.Clicked += new EventHandler(statusBarWorkflowServer_Clicked);

			statusProgressbar = new LfToolbarProgressItem();
			statusProgressbar.Alignment = ToolStripItemAlignment.Right;
			statusProgressbar.Visible = false;
			// SetOpenSaveCount later replaces Max with the item count, so with a count of 40 the
			// range becomes 0 to 40.
			statusProgressbar.Max = 100;
			statusProgressbar.Min = 0;
			statusProgressbar.Step = 1;

		}

		private static void statusBarWorkflowServer_Clicked(object sender, EventArgs e)
		{
			DesignerApplication.Designer.ShowChooseWorkflowServerDialog();
		}

		private static void statusBarWorkflowServer_IdleUpdate(object sender, EventArgs e)
		{
			string statusText = String.Format(Resources.WorkflowServerStatusMessage, DesignerApplication.Designer.WorkflowServerMachine);
			// Assigns only when the computed text differs, so unchanged idle ticks leave the label
			// alone.
			if (statusBarWorkflowServer != null && statusBarWorkflowServer.Text != statusText)
			{
				statusBarWorkflowServer.Text = statusText;
			}
		}

		private static void ApplicationStatusMessageChanged(object source, StringArgs e)
		{
			// Shows whatever message the project raises, replacing the current text.
			_Text.Text = e.StringData;
		}
		#endregion

		#region Public Methods: IO Status -------------------------------------------
		/// <summary>
		/// Unlike StartOpenWorkflow, this does not check statusProgressbar for null, so
		/// ConstructStatusBar must have run first.
		/// </summary>
		static public void StartSaveWorkflow()
		{
			statusProgressbar.Position = 0;
			statusProgressbar.Visible = true;
			statusProgressbar.Text = Resources.SavingWorkflowPB;
			// Dirty is cleared and then set, so it ends true through a change even when it was
			// already true.
			statusProgressbar.Dirty = false;
			statusProgressbar.Dirty = true;
			BaseProject.SetStatusMessage(DUIManager.Instance, Resources.SavingWorkflow);
			// Processes pending window messages so the progress item and message can paint before
			// the save work continues.
			Application.DoEvents();
		}

		static public void StartOpenWorkflow()
		{
			if (statusProgressbar != null)
			{
				statusProgressbar.Position = 0;
				statusProgressbar.Visible = true;
				statusProgressbar.Text = Resources.OpeningWorkflowPB;
				statusProgressbar.Dirty = false;
				statusProgressbar.Dirty = true;
			}
			BaseProject.SetStatusMessage(DUIManager.Instance, Resources.OpeningWorkflow);

			Application.DoEvents();
		}

		/// <summary>
		/// The count becomes the progress maximum, and Update is called right after the change.
		/// </summary>
		static public void SetOpenSaveCount(int count)
		{
			if (statusProgressbar != null)
			{
				statusProgressbar.Max = count;
				statusProgressbar.Update();
			}
		}

		static public void IncrementIOCount()
		{
			if (statusProgressbar != null)
			{
				statusProgressbar.Increment();
			}
		}

		/// <summary>
		/// Ends an open or save sequence: it resets the status message and then hides the progress
		/// item.
		/// </summary>
		static public void CloseWorkflowIO()
		{
			BaseProject.SetStatusMessage();
			if (statusProgressbar != null)
			{
				statusProgressbar.Visible = false;
				statusProgressbar.Dirty = false;
				statusProgressbar.Dirty = true;
			}
		}

		/// <summary>
		/// Throws a NullReferenceException if used before ConstructStatusBar or after Dispose,
		/// because _StatusStrip is null then.
		/// </summary>
		public static bool Visible
		{
			get
			{
				return _StatusStrip.Visible;
			}
			set
			{
				_StatusStrip.Visible = value;
			}
		}
		#endregion
	}
}
