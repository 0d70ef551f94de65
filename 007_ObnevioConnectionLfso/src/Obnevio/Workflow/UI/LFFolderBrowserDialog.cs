/*
 * Shows a repository tree from which one folder is picked, or any entry when documents are shown;
 * the chosen id is read back afterwards. ConfigureDialog has to be called with a database before
 * the dialog is shown, because it adds the tree root and decides whether documents appear. Each
 * tree selection records the node and enables OK only for a browsable node. The constructor
 * restores a saved layout for this form's Name, and Dispose saves it. Width and Height serialize
 * through ReadXml and WriteXml.
 */
using System;
using System.Windows.Forms;
using Obnevio.UI;
using Obnevio.Connection.Lfso;
using System.Xml;
using System.Drawing;
using Obnevio.Serialization;
using Obnevio.Project;

namespace Obnevio.Workflow.UI
{
    public class LfFolderBrowserDialog : Form, ILfSerializable
    {    
        private string helpTopic = "Browse Folders";

        private System.ComponentModel.IContainer components;
        private Button uxOK;
        private Button uxCancel;
        private Button uxHelp;
        private Label uxDescriptionLabel;
        private EntryTreeView uxFolderTree;
        private BrowsableTreeNode selectedNode;

        public LfFolderBrowserDialog()
        {
            this.InitializeComponent();
            // OK stays disabled until the tree reports that a browsable node is selected.
            this.uxOK.Enabled = false;
            if (BaseProject.LayoutManager.HasLayout(this.Name))
            {
                // A layout saved under this form's Name by Dispose is restored here for any
                // culture.
                BaseProject.LayoutManager.LoadLayout(this.Name, this, LayoutCultureRequirement.AnyCulture);
            }
        }

        public string HelpTopic
        {
            get
            {
                return this.helpTopic;
            }
            set
            {
                this.helpTopic = value;
            }
        }

        /// <summary>
        /// Reading this before any node has been selected fails; OK stays disabled until one has
        /// been.
        /// </summary>
        public int SelectedEntryId
        {
            get
            {
                // The node selected last, which OK needs: read once the dialog closed, where the tree
                // (under Mono) no longer holds a selection.
                return this.selectedNode.EntryId;
            }
        }

        public string InstructionText
        {
            get
            {
                return this.uxDescriptionLabel.Text;
            }
            set
            {
                uxDescriptionLabel.Text = value;
            }
        }

        /// <summary>
        /// startingEntryId chooses the tree's root entry and defaults to 1; initialPath is passed
        /// along with it to AddRootNode. Passing false for foldersOnly shows documents and switches
        /// the title and instructions to the entry-browser texts.
        /// </summary>
        public void ConfigureDialog(LFDatabase database, string initialPath = null, bool foldersOnly = true, int startingEntryId = 1)
        {
            this.uxFolderTree.ShowDocuments = !foldersOnly;

            if (!foldersOnly)
            {
                this.Text = CommonWorkflowStrings.EntryBrowser_Title;
                this.uxDescriptionLabel.Text = CommonWorkflowStrings.EntryBrowser_SelectAObnevioEntry;
            }

            uxFolderTree.AddRootNode(database, startingEntryId, initialPath);
        }

        private void HandleFolderItemSelected(object sender, TreeViewEventArgs e)
        {
            BrowsableTreeNode rootTreeNode = e.Node as BrowsableTreeNode;
            // Selecting a node of any other type disables OK and sets the recorded node to null.
            this.uxOK.Enabled = !(rootTreeNode == null);
            this.selectedNode = rootTreeNode;
        }

        #region ILfSerializable Members

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // Reads have to match WriteXml: an element named after the form, then Width, then
            // Height, in that order, with no namespace.
            reader.ReadStartElement(this.Name);

            int width = reader.ReadElementContentAsInt("Width", string.Empty);
            int height = reader.ReadElementContentAsInt("Height", string.Empty);

            reader.ReadEndElement();

            this.Size = new Size(width, height);
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(this.Name);

            XmlUtility.WriteElementString(writer, "Width", this.Width);
            XmlUtility.WriteElementString(writer, "Height", this.Height);
                        
            writer.WriteEndElement();
        }
        #endregion

        #region Dialogs

        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            // The event is marked handled, and help opens flagged as a help request rather than a
            // button click.
            hevent.Handled = true;

            this.ShowHelp(false);

            base.OnHelpRequested(hevent);
        }

        private void HandleHelpClicked(object sender, EventArgs e)
        {
            this.ShowHelp(true);
        }

        #endregion

        private void ShowHelp(bool fromButton)
        {
            LfHelpProvider.ShowHelp(this, HelpNavigator.Topic, HelpTopic, true, fromButton ? HelpEventSource.HelpButton : HelpEventSource.HelpRequest);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Stores the current layout under Name so that the next instance's constructor can
            // restore it.
            BaseProject.LayoutManager.SaveLayout(this.Name, this);
            base.Dispose(disposing);
        }

        private void uxFolderTree_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (uxFolderTree != null)
            {
                // Double-clicking closes the dialog only for nodes whose IsNotFolder is true while
                // documents are shown; in every other case it stays open.
                if (uxFolderTree.ShowDocuments && uxFolderTree.SelectedNode is BrowsableTreeNode && ((BrowsableTreeNode)uxFolderTree.SelectedNode).IsNotFolder)
                {
                    DialogResult = DialogResult.OK;
                    Close();
                }
            }
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LfFolderBrowserDialog));
            this.uxOK = new Button();
            this.uxCancel = new Button();
            this.uxHelp = new Button();
            this.uxDescriptionLabel = new Label();
            this.uxFolderTree = new EntryTreeView();
            this.SuspendLayout();
            // 
            // uxOK
            // 
            resources.ApplyResources(this.uxOK, "uxOK");
            this.uxOK.DialogResult = DialogResult.OK;
            this.uxOK.Name = "uxOK";
            this.uxOK.UseVisualStyleBackColor = true;
            // 
            // uxCancel
            // 
            resources.ApplyResources(this.uxCancel, "uxCancel");
            this.uxCancel.DialogResult = DialogResult.Cancel;
            this.uxCancel.Name = "uxCancel";
            this.uxCancel.UseVisualStyleBackColor = true;
            // 
            // uxHelp
            // 
            resources.ApplyResources(this.uxHelp, "uxHelp");
            this.uxHelp.Name = "uxHelp";
            this.uxHelp.UseVisualStyleBackColor = true;
            this.uxHelp.Click += new EventHandler(this.HandleHelpClicked);
            // 
            // uxDescriptionLabel
            // 
            resources.ApplyResources(this.uxDescriptionLabel, "uxDescriptionLabel");
            this.uxDescriptionLabel.Name = "uxDescriptionLabel";
            // 
            // uxFolderTree
            // 
            resources.ApplyResources(this.uxFolderTree, "uxFolderTree");
            this.uxFolderTree.HideSelection = false;
            this.uxFolderTree.Name = "uxFolderTree";
            this.uxFolderTree.AfterSelect += new TreeViewEventHandler(this.HandleFolderItemSelected);
            this.uxFolderTree.NodeMouseDoubleClick += new TreeNodeMouseClickEventHandler(this.uxFolderTree_NodeMouseDoubleClick);
            // 
            // LfFolderBrowserDialog
            // 
            this.AcceptButton = this.uxOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.uxCancel;
            this.Controls.Add(this.uxFolderTree);
            this.Controls.Add(this.uxDescriptionLabel);
            this.Controls.Add(this.uxHelp);
            this.Controls.Add(this.uxCancel);
            this.Controls.Add(this.uxOK);
            this.DoubleBuffered = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LfFolderBrowserDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
