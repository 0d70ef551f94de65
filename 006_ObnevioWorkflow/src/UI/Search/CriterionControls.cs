using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Obnevio.Connection;
using Obnevio.UI;

namespace Obnevio.Workflow.UI.Search
{
    /// <summary>
    /// A criterion of the search pane typed in a box, with a browse button beside it whose click
    /// the pane answers (BrowseClicked).
    /// </summary>
    public abstract class BrowseCriterionControl : RtlUserControl
    {
        private readonly TextBox uxText = new TextBox { Dock = DockStyle.Fill };
        private readonly Button uxBrowse = new Button { Text = CommonWorkflowStrings.BrowseDDD, Dock = DockStyle.Right, Width = 75 };

        protected BrowseCriterionControl()
        {
            this.Height = this.uxText.PreferredHeight + 2;
            this.Controls.Add(this.uxText);
            this.Controls.Add(this.uxBrowse);
            this.uxText.TextChanged += (s, e) => this.TextChanged?.Invoke(this, EventArgs.Empty);
            this.uxBrowse.Click += (s, e) => this.BrowseClicked?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Raised when the user asks to browse for the value.</summary>
        public event EventHandler BrowseClicked;

        /// <summary>Raised when the value in the box changes.</summary>
        public new event EventHandler TextChanged;

        protected string Value
        {
            get { return this.uxText.Text; }
            set { this.uxText.Text = value ?? string.Empty; }
        }

        /// <summary>The box and the button, for their tool tips.</summary>
        internal IEnumerable<Control> Parts
        {
            get { return new Control[] { this.uxText, this.uxBrowse }; }
        }
    }

    /// <summary>The repository folder path the entries of the instances searched for are in.</summary>
    public class EntryPathCriterionControl : BrowseCriterionControl
    {
        public string PathText
        {
            get { return this.Value; }
            set { this.Value = value; }
        }
    }

    /// <summary>The user who started the instances searched for.</summary>
    public class InitiatorCriterionControl : BrowseCriterionControl
    {
        public string UserText
        {
            get { return this.Value; }
            set { this.Value = value; }
        }

        /// <summary>
        /// The connection profiles of this machine (the user's, then the system's) and the one among
        /// them that reaches the directory named (its repository or profile name, in lower case); null when none does.
        /// </summary>
        public void GetProfiles(string directoryName, out List<ConnectionProfile> profiles, out ConnectionProfile directoryProfile)
        {
            profiles = new List<ConnectionProfile>();
            using (ConnectionProfileManager manager = new ConnectionProfileManager())
            {
                profiles.AddRange(manager.UserProfiles);
                profiles.AddRange(manager.SystemProfiles);
            }
            directoryProfile = profiles.Find(profile =>
                string.Equals(profile.Repository, directoryName, StringComparison.OrdinalIgnoreCase) ||
                string.Equals(profile.ProfileName, directoryName, StringComparison.OrdinalIgnoreCase));
        }
    }
}
