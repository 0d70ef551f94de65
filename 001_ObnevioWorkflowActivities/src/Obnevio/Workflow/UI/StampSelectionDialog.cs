/*
 * A dialog that opens a repository connection for a connection profile and lists the names of that
 * repository's public stamps that are not custom. It preselects the stamp passed in by exact name
 * and previews the selected stamp as a bitmap. The OK button is enabled only while an item is
 * selected. Before display, the stamp's raw data is wrapped in a BMP file header. The connection
 * is opened in the constructor and stays open for image lookups until the dialog is disposed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Obnevio.Connection.Lfso;
using Obnevio.Project;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Connection;
using Obnevio.UI;

namespace Obnevio.Workflow.UI
{
    public class StampSelectionDialog : AbstractDialogForm
    {
        private IConnectionProfile profile;
        private LFConnection connection;
        List<string> stampNames = new List<string>();

        #region Constructors (1)
        /// <summary>
        /// The connection must be opened before GetStamps runs, and InitializeComponent must run
        /// before StampNames is set, because the setter fills uxListBox. Setting SelectedIndex
        /// raises SelectedIndexChanged, which enables OK and loads the preview. Only the first
        /// case-sensitive name match is selected.
        /// </summary>
        public StampSelectionDialog(IConnectionProfile profile, string selectedStamp)
        {
            this.profile = profile;
            OpenConnection(profile.ConnectionProfile);
            InitializeComponent();
            this.OKButton.Enabled = false;
            this.StampNames = GetStamps(profile.ConnectionProfile);
            if (!string.IsNullOrEmpty(selectedStamp))
            {
                for (int i = 0; i < this.uxListBox.Items.Count; i++)
                {
                    if (string.Compare(this.uxListBox.Items[i].ToString(), selectedStamp) == 0)
                    {
                        this.uxListBox.SelectedIndex = i;
                        break;
                    }
                }
            }
            // The "no value" label stays visible over the list only when the repository gave no
            // stamps.
            if (this.uxListBox.Items.Count > 0)
            {
                this.uxNoValueLabel.Visible = false;
            }
        }
        #endregion Constructors

        #region Public Properties (2)

        public List<string> StampNames
        {
            get { return this.stampNames; }
            set
            {
                this.stampNames = value;
                this.PopulateList();
            }
        }

        /// <summary>
        /// Returns null when the list is empty. Convert.ToString turns a missing selection into an
        /// empty string.
        /// </summary>
        public string SelectedItem
        {
            get
            {
                if (this.uxListBox.Items.Count == 0)
                {
                    return null;
                }
                object selectedItem = this.uxListBox.SelectedItem;
                return Convert.ToString(selectedItem);
            }
        }

        #endregion

        #region Public Methods (1)

        public void PopulateList()
        {
            this.uxListBox.Items.Clear();
            foreach (string pubKey in StampNames)
            {
                this.uxListBox.Items.Add(pubKey);
            }
        }

        #endregion

        #region Private Methods (2)

        /// <summary>
        /// Handles a double-click on the list. It closes with OK only when an item is actually
        /// selected.
        /// </summary>
        private void HandleItemAccept(object sender, EventArgs e)
        {
            if (this.uxListBox.Items.Count > 0 &&
                this.uxListBox.SelectedItem != null)
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }
        #endregion

        private void uxListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            SetImage();
            this.OKButton.Enabled = this.uxListBox.SelectedItems.Count != 0;
        }

        /// <summary>
        /// Fetches the stamp again by its displayed name on each selection. If no stamp is found,
        /// the previous preview stays.
        /// </summary>
        private void SetImage()
        {
            if (this.uxListBox.SelectedItems.Count != 0)
            {
                LFDatabase repository = this.connection.Repository;
                LFCommonStamp stamp = repository.GetPublicStampByName(this.uxListBox.SelectedItem.ToString());
                if (stamp != null)
                {
                    this.uxImageBox.Image = this.GetStampImage(stamp);
                }
            }
        }

        protected override void OnResizeEnd(EventArgs e)
        {
            base.OnResizeEnd(e);
            // Keeps the label over the list box, one pixel inside its border on each side.
            this.uxNoValueLabel.Location = new Point(this.uxListBox.Left + 1, this.uxListBox.Top + 1);
            this.uxNoValueLabel.Size = new Size(this.uxListBox.Width - 2, this.uxListBox.Height - 2);
        }

        private List<string> GetStamps(ConnectionProfile profile)
        {
            List<string> stamps = new List<string>();
            // A null profile gives an empty list.
            if (profile == null)
            {
                return stamps;
            }
            LFDatabase repository = this.connection.Repository;
            LFCollection<LFCommonStamp> allStamps = repository.GetAllPublicStamps();
            foreach (LFCommonStamp stamp in allStamps)
            {
                if (!stamp.IsCustom)
                {
                    stamps.Add(stamp.Name);
                }
            }
            return stamps;
        }

        private void OpenConnection(ConnectionProfile profile)
        {
            ConnectionInfo info = profile.ToConnectionInfo();

            // Background and thread-pool threads set a fixed instance id on the connection info
            // before it is opened.
            if (System.Threading.Thread.CurrentThread.IsBackground || 
                System.Threading.Thread.CurrentThread.IsThreadPoolThread)
            {
                info.SetInstanceId("{CD440D0A-C966-4B7B-9743-EAFF788CC900}");
            }
            
            this.connection = LFConnection.OpenConnection(info);
        }

        private void CloseConnection()
        {
            this.connection.Dispose();
        }



        /// <summary>
        /// The stamp data is treated as a BMP without its 14-byte file header: width at offset 4
        /// and height at offset 8. Each row is padded to 4-byte units for 1 bit per pixel. The
        /// header size is 62 bytes: the 14-byte file header, the 40-byte info header and two 4-byte
        /// palette entries. For example, width 100 and height 50 give 16 bytes per row and 800
        /// image bytes, for a total of 862 bytes.
        /// </summary>
        private Bitmap GetStampImage(LFCommonStamp stamp)
        {
            byte[] stampData = (byte[])stamp.Data;
            int ixWidth = BitConverter.ToInt32(stampData, 4);
            int ixHeight = BitConverter.ToInt32(stampData, 8);
            int ixScanline = ((ixWidth + 31) / 032) * 4;
            int ixImageLen = ixHeight * ixScanline;
            int ixHeaderSize = 14 + 40 + 2 * 4;
            int ixBitmapSize = ixHeaderSize + ixImageLen;
            byte[] bitmapData = new byte[ixBitmapSize];
            // The stamp bytes go in after the 14-byte file header and are cut off if they are
            // longer than the computed size.
            Array.Copy(stampData, 0, bitmapData, 14, Math.Min(stampData.Length, ixBitmapSize - 14));
            bitmapData[0] = (byte)'B';
            bitmapData[1] = (byte)'M';
            // This sets the BMP file size at offset 2, the pixel-data offset at 10, and the image
            // size at 34, which is the info header's image-size field.
            Array.Copy(BitConverter.GetBytes(ixBitmapSize), 0, bitmapData, 2, 4);
            Array.Copy(BitConverter.GetBytes(ixHeaderSize), 0, bitmapData, 10, 4);
            Array.Copy(BitConverter.GetBytes(ixImageLen), 0, bitmapData, 34, 4);
            MemoryStream ms = new MemoryStream(bitmapData);
            return new Bitmap(ms);
        }


        #region Dispose
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Help registration is removed on every call, even when disposing is false.
            LfHelpProvider.UnregisterControl(this);
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The connection is closed only on an explicit dispose, and the field is then cleared.
            if (disposing && this.connection != null)
            {
                CloseConnection();
                this.connection = null;
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StampSelectionDialog));
            this.OKButton = new System.Windows.Forms.Button();
            this.Cancel = new System.Windows.Forms.Button();
            this.uxHelp = new System.Windows.Forms.Button();
            this.uxListBox = new System.Windows.Forms.ListBox();
            this.uxInstructionLabel = new System.Windows.Forms.Label();
            this.uxImageBox = new System.Windows.Forms.PictureBox();
            this.uxNoValueLabel = new System.Windows.Forms.Label();
            this.uxContainer = new System.Windows.Forms.SplitContainer();
            ((System.ComponentModel.ISupportInitialize)(this.uxImageBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.uxContainer)).BeginInit();
            this.uxContainer.Panel1.SuspendLayout();
            this.uxContainer.Panel2.SuspendLayout();
            this.uxContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // OKButton
            // 
            resources.ApplyResources(this.OKButton, "OKButton");
            this.OKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OKButton.Name = "OKButton";
            this.OKButton.UseVisualStyleBackColor = true;
            // 
            // Cancel
            // 
            resources.ApplyResources(this.Cancel, "Cancel");
            this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Cancel.Name = "Cancel";
            this.Cancel.UseVisualStyleBackColor = true;
            // 
            // uxHelp
            // 
            resources.ApplyResources(this.uxHelp, "uxHelp");
            this.uxHelp.Name = "uxHelp";
            this.uxHelp.UseVisualStyleBackColor = true;
            // 
            // uxListBox
            // 
            resources.ApplyResources(this.uxListBox, "uxListBox");
            this.uxListBox.FormattingEnabled = true;
            this.uxListBox.Name = "uxListBox";
            this.uxListBox.SelectedIndexChanged += new System.EventHandler(this.uxListBox_SelectedIndexChanged);
            this.uxListBox.DoubleClick += new System.EventHandler(this.HandleItemAccept);
            // 
            // uxInstructionLabel
            // 
            resources.ApplyResources(this.uxInstructionLabel, "uxInstructionLabel");
            this.uxInstructionLabel.Name = "uxInstructionLabel";
            // 
            // uxImageBox
            // 
            this.uxImageBox.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this.uxImageBox, "uxImageBox");
            this.uxImageBox.Name = "uxImageBox";
            this.uxImageBox.TabStop = false;
            // 
            // uxNoValueLabel
            // 
            resources.ApplyResources(this.uxNoValueLabel, "uxNoValueLabel");
            this.uxNoValueLabel.BackColor = System.Drawing.SystemColors.Window;
            this.uxNoValueLabel.Name = "uxNoValueLabel";
            // 
            // uxContainer
            // 
            resources.ApplyResources(this.uxContainer, "uxContainer");
            this.uxContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.uxContainer.Name = "uxContainer";
            // 
            // uxContainer.Panel1
            // 
            this.uxContainer.Panel1.Controls.Add(this.uxNoValueLabel);
            this.uxContainer.Panel1.Controls.Add(this.uxListBox);
            // 
            // uxContainer.Panel2
            // 
            this.uxContainer.Panel2.Controls.Add(this.uxImageBox);
            // 
            // StampSelectionDialog
            // 
            this.AcceptButton = this.OKButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.Cancel;
            this.Controls.Add(this.uxInstructionLabel);
            this.Controls.Add(this.uxHelp);
            this.Controls.Add(this.Cancel);
            this.Controls.Add(this.OKButton);
            this.Controls.Add(this.uxContainer);
            this.HelpButton = this.uxHelp;
            this.HelpTopic = "Apply Stamp";
            this.Name = "StampSelectionDialog";
            ((System.ComponentModel.ISupportInitialize)(this.uxImageBox)).EndInit();
            this.uxContainer.Panel1.ResumeLayout(false);
            this.uxContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.uxContainer)).EndInit();
            this.uxContainer.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        #region Control Members
        IContainer components = null;
        Button OKButton;
        Button Cancel;
        Button uxHelp;
        ListBox uxListBox;
        Label uxInstructionLabel;
        PictureBox uxImageBox;
        Label uxNoValueLabel;
        SplitContainer uxContainer;
        #endregion
    }
}
