/*
 * Dialog for entering a connection profile's name and repository details. It creates a new
 * profile, or edits one assigned to Profile before the form loads. For an existing profile, the
 * name box is locked and the RepositoryInfo control is filled from it. OK is enabled only while a
 * name is present and the control reports enough information. Pressing OK checks a new name
 * against the manager, validates the repository details, names a new profile and copies the
 * control's values into it, closing with OK only when that copy succeeds.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Obnevio.Connection;
using Obnevio.ComponentModel;
using Obnevio.Workflow.Common;
using Obnevio.Project;
using WER = Obnevio.Workflow.WER;
using Obnevio.UI;

namespace Obnevio.Workflow.UI
{
    [HelpTopic("Common and User Connection Profiles")]
    public class ConnectionProfileEditor : AbstractDialogForm
    {
        private string helpKeyword = string.Empty;

        private ConnectionProfileManager connectionProfileManager;
        /// <summary>
        /// Chooses which manager name check and which naming rule btnOK_Click applies.
        /// </summary>
        private bool isSystemProfile;
        private ConnectionProfile m_Profile;
        private System.ComponentModel.IContainer components;
        private Label uxProfileNameLabel;
        private LfTextBox tbProfileName;
        private Button btnOK;
        private Button btnCancel;
        private Button btnHelp;
        private RepositoryInfo repInfo;
        private Label label2;
        private FlowPanelWithLabels uxTopLayoutPanel;


        public ConnectionProfileEditor(ConnectionProfileManager mgr, bool system)
            : base()
        {
            InitializeComponent();
            // OK's enabled state is refreshed only when focus leaves the name box or the
            // repository control reports a change, not on each keystroke.
            tbProfileName.LostFocus += new EventHandler(tbProfileName_Leave);
            repInfo.ValidateOnPressingEnter = false;
            repInfo.HasNecessaryInfoChanged += new EventHandler(repInfo_HasNecessaryInfoChanged);
          
            connectionProfileManager = mgr;
            isSystemProfile = system;
            LfHelpProvider.RegisterControl(this);
        }

        protected override void OnLoad(System.EventArgs e)
        {
            // Runs before base.OnLoad raises Load, so an existing profile's repository control is
            // marked validated before ConnectionProfileEditor_Load fills it.
            if (m_Profile != null)
            {
                repInfo.Loading = true;
                repInfo.HasBeenValidated = true;
                repInfo.Loading = false;
            }
            
            base.OnLoad(e);
        }

        /// <summary>
        /// The selected profile. Null if cancel is pressed
        /// </summary>
        public ConnectionProfile Profile
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return m_Profile;
            }
            [System.Diagnostics.DebuggerStepThrough]
            set
            {
                m_Profile = value;                
            }

        }

        private void tbProfileName_Leave(object sender, EventArgs e)
        {
            if (tbProfileName.ReadOnly)
                return;
            IsValid();
        
        }

        private void IsValid()
        {
            btnOK.Enabled = (!String.IsNullOrEmpty(tbProfileName.Text)) && (repInfo.HasNecessaryInfo);

        }


        private void ConnectionProfileEditor_Load(object sender, EventArgs e)
        {
            // A null or unnamed profile is treated as new and its name stays editable. An existing
            // profile shows SimpleProfileName read-only, and focus moves to the repository
            // control.
            if ((m_Profile == null) || (String.IsNullOrEmpty(m_Profile.ProfileName)))
            {
                m_Profile = new ConnectionProfile();
            }
            else
            {
                tbProfileName.Text = m_Profile.SimpleProfileName;
                tbProfileName.ReadOnly = true;
                repInfo.Select();
            }
            // After the branch above, m_Profile is never null, so the second argument is true
            // exactly for a new, unnamed profile.
            repInfo.LoadFromProfile(m_Profile, ((m_Profile == null) || string.IsNullOrEmpty(m_Profile.ProfileName)));
            IsValid();
        }

        private void repInfo_HasBeenValidatedChanged(object sender, EventArgs e)
        {
            IsValid();
            if (((this.DialogResult == DialogResult.None)) && btnOK.Enabled && repInfo.ValidateOnPressingEnter) 
            {
                if (repInfo.SetConnectionProfile(m_Profile))
                {
                    DialogResult = System.Windows.Forms.DialogResult.OK;
                    this.Close();
                }
            }
        }

        private void repInfo_HasNecessaryInfoChanged(object sender, EventArgs e)
        {
          IsValid();  
        }



        #region AUTO GENERATED CODE

        protected override void Dispose(bool disposing)
        {
            // Undoes the RegisterControl call made in the constructor.
            LfHelpProvider.UnregisterControl(this);
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            bool invalidname = false;
            // Names are checked only for a new profile (a read-only name means editing) and only
            // when a manager was passed in.
            if (!tbProfileName.ReadOnly && connectionProfileManager != null)
            {
                if (isSystemProfile)
                {
                    invalidname = !connectionProfileManager.ValidateSystemName(tbProfileName.Text);
                }
                else
                {
                    invalidname = !connectionProfileManager.ValidateUserName(tbProfileName.Text);
                }
                if (invalidname)
                {

                    // The duplicate-name error is shown both in a message box and through
                    // ShowErrorMessage, and the dialog stays open.
                    Exception x = WER.NewException(WFErr.ProfileNameDuplication, null, tbProfileName.Text);                  
                        RtlMessageBox.ShowError(this, x.Message, "Obnevio Workflow");                   
                    BaseProject.ShowErrorMessage(x, true);
                    return;
                }
            }

            repInfo.ValidateInfo();
           
            if (repInfo.HasBeenValidated == false)
            {
                // btnOK has no DialogResult of its own, so setting None here keeps the dialog open
                // after failed validation.
                this.DialogResult = DialogResult.None;
                return;
            }

            if (m_Profile == null)
                m_Profile = new ConnectionProfile();

            // A name is set only on a profile that has none, so editing never renames. A user
            // profile typed as Prod is stored as the Windows user name followed by __@Prod.
            if (String.IsNullOrEmpty(m_Profile.ProfileName))
            {
                if (isSystemProfile)
                    m_Profile.ProfileName = tbProfileName.Text;
                else
                    m_Profile.ProfileName = Environment.UserName + "__@" + tbProfileName.Text;
            }

            // If SetConnectionProfile fails, DialogResult is left unset and the dialog stays open.
            if (repInfo.SetConnectionProfile(m_Profile))
                this.DialogResult = DialogResult.OK;



        }

        public string HelpKeyword
        {
            get
            {
                return helpKeyword;
            }
            set
            {
                // Changing the keyword re-registers the form with the help provider; an empty
                // keyword leaves it unregistered.
                if (helpKeyword != value)
                {
                    if (LfHelpProvider.IsControlRegistered(this))
                    {
                        LfHelpProvider.UnregisterControl(this);
                    }
                    helpKeyword = value;
                    if (value != string.Empty)
                    {
                        LfHelpProvider.RegisterControl(this, helpKeyword);
                    }
                }
            }
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ConnectionProfileEditor));
            this.uxProfileNameLabel = new Label();
            this.tbProfileName = new LfTextBox();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.btnHelp = new Button();
            this.repInfo = new RepositoryInfo();
            this.label2 = new Label();
            this.uxTopLayoutPanel = new FlowPanelWithLabels();
            this.uxTopLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxProfileNameLabel
            // 
            resources.ApplyResources(this.uxProfileNameLabel, "uxProfileNameLabel");
            this.uxProfileNameLabel.Name = "uxProfileNameLabel";
            // 
            // tbProfileName
            // 
            resources.ApplyResources(this.tbProfileName, "tbProfileName");
            this.tbProfileName.Name = "tbProfileName";
            this.tbProfileName.UseInternalContextMenu = true;
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnHelp
            // 
            resources.ApplyResources(this.btnHelp, "btnHelp");
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.UseVisualStyleBackColor = true;
            // 
            // repInfo
            // 
            this.repInfo.AllowWindowsAuthentication = false;
            resources.ApplyResources(this.repInfo, "repInfo");
            this.repInfo.HasBeenValidated = false;
            this.repInfo.HasNecessaryInfo = false;
            this.repInfo.Loading = false;
            this.repInfo.MinimumSize = new Size(165, 200);
            this.repInfo.Name = "repInfo";
            this.repInfo.RightToLeftLayout = false;
            this.repInfo.ValidateOnPressingEnter = false;
            // 
            // label2
            //             
            resources.ApplyResources(this.label2, "label2");
            this.label2.ForeColor = SystemColors.InfoText;
            this.label2.Name = "label2";
            // 
            // uxTopLayoutPanel
            // 
            resources.ApplyResources(this.uxTopLayoutPanel, "uxTopLayoutPanel");
            this.uxTopLayoutPanel.Control1 = (Control)tbProfileName;
            this.uxTopLayoutPanel.Controls.Add(this.tbProfileName);
            this.uxTopLayoutPanel.Controls.Add(this.uxProfileNameLabel);
            this.uxTopLayoutPanel.Label1 = (Control)uxProfileNameLabel;
            this.uxTopLayoutPanel.Name = "uxTopLayoutPanel";
            // 
            // ConnectionProfileEditor
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.uxTopLayoutPanel);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.repInfo);
            this.Controls.Add(this.btnHelp);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.HelpButton = this.btnHelp;
            this.Name = "ConnectionProfileEditor";
            this.Load += new EventHandler(this.ConnectionProfileEditor_Load);
            this.uxTopLayoutPanel.ResumeLayout(false);
            this.uxTopLayoutPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion


        #endregion
    }
}
