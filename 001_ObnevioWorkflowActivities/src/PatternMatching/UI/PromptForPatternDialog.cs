using System;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms;
using Obnevio.UI;
using Obnevio.Workflow;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.PatternMatching.UI
{
	/// <summary>
	/// Prompts the user for a regular expression pattern.
	/// </summary>
	public partial class PromptForPatternDialog : AbstractDialogForm
	{
		#region Constructor

		/// <summary>
		/// Initializes a new instance of the PromptForPatternDialog class.
		/// </summary>
		public PromptForPatternDialog()
		{
			InitializeComponent();
			// This is how delimiters are displayed to the user in this 
			// control.
			this.uxRegExpContainer.UseDelimiters = false;
			// Both this line and the one above override designer values of true, so they must stay
			// after InitializeComponent.
			this.uxRegExpContainer.ShowRegexTest = false;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the text of the pattern being prompted for.
		/// </summary>
		public string NewPattern
		{
			get { return this.uxPattern.Text; }
			set { this.uxPattern.Text = value; }
		}

		/// <summary>
		/// Gets or sets the instruction text shown above the pattern.
		/// </summary>
		public string Caption
		{
			get { return this.uxInstructions.Text; }
			set { this.uxInstructions.Text = value; }
		}
		#endregion
		#region Methods


		#region Overridden Methods

		/// <summary>
		/// Overriden to select all of the text in the pattern box when the dialog appears.
		/// </summary>
		/// <param name="e">Arguments for the handler.</param>
		protected override void OnShown(EventArgs e)
		{
			// Selecting everything means typing replaces a pattern preset through NewPattern.
			base.OnShown(e);

			// Select all text.
			this.uxPattern.SelectAll();
		}


		#endregion

		#endregion

		#region Event Handlers

		/// <summary>
		/// Called when the text of the pattern has been changed.
		/// </summary>
		/// <param name="sender">Event sender.</param>
		/// <param name="e">Event arguments.</param>
		private void HandlePatternChanged(object sender, EventArgs e)
		{
			// Runs on every text change, including one made by setting NewPattern. Whitespace-only
			// text counts as non-empty and enables OK.
			this.uxOK.Enabled = !string.IsNullOrEmpty(this.uxPattern.Text);
		}

		#endregion
	}
}
