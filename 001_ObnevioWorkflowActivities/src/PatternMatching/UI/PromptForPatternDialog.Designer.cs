using Obnevio.UI;

namespace Obnevio.Workflow.Activities.PatternMatching.UI
{
	partial class PromptForPatternDialog
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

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
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PromptForPatternDialog));
			this.uxCancel = new System.Windows.Forms.Button();
			this.uxOK = new System.Windows.Forms.Button();
			this.uxPattern = new LfTextBox();
			this.uxInstructions = new System.Windows.Forms.Label();
			this.uxRegExpContainer = new ControlWithRegularExpressions();
			this.uxRegExpContainer.SuspendLayout();
			this.SuspendLayout();
			// 
			// uxCancel
			// 
			resources.ApplyResources(this.uxCancel, "uxCancel");
			this.uxCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.uxCancel.Name = "uxCancel";
			this.uxCancel.UseVisualStyleBackColor = true;
			// 
			// uxOK
			// 
			resources.ApplyResources(this.uxOK, "uxOK");
			this.uxOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.uxOK.Name = "uxOK";
			this.uxOK.UseVisualStyleBackColor = true;
			// 
			// uxPattern
			// 
			resources.ApplyResources(this.uxPattern, "uxPattern");
			this.uxPattern.Name = "uxPattern";
			this.uxPattern.UseInternalContextMenu = true;
			this.uxPattern.TextChanged += new System.EventHandler(this.HandlePatternChanged);
			// 
			// uxInstructions
			// 
			resources.ApplyResources(this.uxInstructions, "uxInstructions");
			this.uxInstructions.AutoEllipsis = true;
			this.uxInstructions.Name = "uxInstructions";
			// 
			// uxRegExpContainer
			// 
			resources.ApplyResources(this.uxRegExpContainer, "uxRegExpContainer");
			this.uxRegExpContainer.BackColor = System.Drawing.Color.Transparent;
			this.uxRegExpContainer.Controls.Add(this.uxPattern);
			this.uxRegExpContainer.EnableRegexButton = true;
			this.uxRegExpContainer.ForeColor = System.Drawing.SystemColors.ControlText;
			this.uxRegExpContainer.InputControl = this.uxPattern;
			this.uxRegExpContainer.Name = "uxRegExpContainer";
			this.uxRegExpContainer.ReadOnly = false;
			this.uxRegExpContainer.RegexTestDisplaysAllGroups = false;
			this.uxRegExpContainer.RegexTestDisplaysAllMatches = false;
			this.uxRegExpContainer.RegexTestDisplaysMultiValued = false;
			this.uxRegExpContainer.RegexTestIsCaseSensitive = true;
			this.uxRegExpContainer.RightToLeftLayout = false;
			this.uxRegExpContainer.ShowMatchGroupsInTestResult = false;
			this.uxRegExpContainer.ShowRegexTest = true;
			this.uxRegExpContainer.TextBoxButtonSpacing = 6;
			this.uxRegExpContainer.UseDelimiters = true;
			// 
			// PromptForPatternDialog
			// 
			this.AcceptButton = this.uxOK;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.uxCancel;
			this.Controls.Add(this.uxRegExpContainer);
			this.Controls.Add(this.uxInstructions);
			this.Controls.Add(this.uxCancel);
			this.Controls.Add(this.uxOK);
			this.Name = "PromptForPatternDialog";
			this.uxRegExpContainer.ResumeLayout(false);
			this.uxRegExpContainer.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.Button uxCancel;
		private System.Windows.Forms.Button uxOK;
		private LfTextBox uxPattern;
		private System.Windows.Forms.Label uxInstructions;
		private ControlWithRegularExpressions uxRegExpContainer;
	}
}
