/*
 * Property-panel editor for a LanguageSet<IScriptFolder>: a tree shows the script folders and
 * documents for the activity's current language, and a read-only box previews the code of the
 * selected document. Load rebuilds the tree when the value, the service provider or the proxy's
 * language changes, and selecting a document node fills the preview. Clicking the preview or
 * double-clicking a document node opens the script editor through IWFScriptingService. Afterwards
 * the value is reassigned and any build errors are recorded on the activity. The Context setter
 * moves the language-changed subscription from the old proxy to the new one.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using Obnevio.ComponentModel;
using Obnevio.Project.Script;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Designer.Scripting;
using Obnevio.Workflow.UI;
using Obnevio.UI;
using Obnevio.UI.EditPanel;
using Obnevio.Project.Script.Runtime;

namespace Obnevio.Workflow.Activities.Scripting.UI
{
    public class WFScriptEditControl : EditPanelControlBase
    {
        public WFScriptEditControl()
        {
            InitializeComponent();
        }

        #region Properties

        public override Type ExpectedValueType
        {
            get
            {
                // The value holds one script folder root per language, looked up with the
                // activity's Language.
                return typeof(LanguageSet<IScriptFolder>);
            }
        }

        public override System.ComponentModel.ITypeDescriptorContext Context
        {
            get
            {
                return base.Context;
            }
            set
            {
                ScriptingActivityProxy proxy;
                // The handler is removed from the old proxy before the context is replaced, so a
                // proxy that is no longer shown stops calling Load on this control.
                if (this.Context != null && this.Context.Instance is ScriptingActivityProxy)
                {
                    proxy = (ScriptingActivityProxy)this.Context.Instance;
                    proxy.LanguageChanged -= new EventHandler<Obnevio.ChangedEventArgs<ScriptLanguage>>(this.WFScriptEditControl_LanguageChanged);
                }
                base.Context = value;
                if (this.Context != null && this.Context.Instance is ScriptingActivityProxy)
                {
                    proxy = (ScriptingActivityProxy)this.Context.Instance;
                    proxy.LanguageChanged += new EventHandler<Obnevio.ChangedEventArgs<ScriptLanguage>>(this.WFScriptEditControl_LanguageChanged);
                }
            }
        }

        /// <summary>
        /// Hover state of the preview; the setter only restyles it when the state actually changes.
        /// </summary>
        private bool IsHot
        {
            get { return this.isHot; }
            set
            {
                if (this.isHot != value)
                {
                    this.isHot = value;
                    if (value)
                    {
                        // While hot, the preview is tinted by blending the control's back color
                        // with CornflowerBlue, and it shows a hand cursor.
                        uxPreview.BackColor = DrawingUtil.BlendColors(this.BackColor, Color.CornflowerBlue, 75);
                        uxPreview.Cursor = Cursors.Hand;
                    }
                    else
                    {
                        uxPreview.BackColor = Color.White;
                        uxPreview.Cursor = Cursors.Default;
                    }
                }
            }
        }

        #endregion

        #region Methods

        public override void Save()
        {
            base.Save();
            // set value to itself to trigger value changed event
            LanguageSet<IScriptFolder> value = (LanguageSet<IScriptFolder>)this.Value;
            // Building a new LanguageSet from the current CSharp and VB entries makes the assigned
            // value a different object from the current one.
            this.Value = new LanguageSet<IScriptFolder>(value.CSharp, value.VB);
        }

        public override void Load()
        {
            base.Load();
            // Tree and preview are cleared first, so a context that is not a script activity, or a
            // null value, leaves both empty.
            uxFileStructure.Nodes.Clear();
            uxPreview.Clear();
            IWFScriptActivity scriptActivity = this.Context != null ? this.Context.Instance as IWFScriptActivity : null;
            if (scriptActivity != null && this.Value != null)
            {
                LanguageSet<IScriptFolder> value = (LanguageSet<IScriptFolder>)this.Value;
                // Only the root for the activity's current language is shown; a null root adds
                // nothing.
                IScriptFolder root = value[scriptActivity.Language];
                this.AddFolderNodes(uxFileStructure.Nodes, root);
            }
        }

        public override void EditProperty()
        {
            if (this.ReadOnly == false)
            {
                // A null key lets ShowEditor open the root's first document.
                this.ShowEditor(null);
            }
        }

        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();
            // A hand cursor marks the control as clickable only while it is editable.
            this.Cursor = this.ReadOnly ? Cursors.Default : Cursors.Hand;
            uxPreview.Cursor = this.Cursor;
        }

        protected override void OnProviderChanged()
        {
            base.OnProviderChanged();
            // A new provider may supply different services, so the tree is rebuilt.
            this.Load();
        }

        protected override void OnValueChanged(Obnevio.ComponentModel.PropertyValueChangedEventArgs e)
        {
            base.OnValueChanged(e);
            // Each value change rebuilds the tree, so edits saved after the editor closes show up
            // here.
            this.Load();
        }

        /// <summary>
        /// Builds the tree depth first: the folder node, then its subfolders, then its documents.
        /// Document nodes carry their Key in Tag, and folder nodes have no Tag. The first node that
        /// finds nothing selected becomes the selection. Example: a root with an empty subfolder A
        /// and a document d selects A, because A is visited before d.
        /// </summary>
        private void AddFolderNodes(TreeNodeCollection parent, IScriptFolder folder)
        {
            if (folder != null)
            {
                TreeNode node = new TreeNode(folder.Name);
                this.SetNodeImage(node, folder);
                parent.Add(node);
                foreach (IScriptFolder sub in folder.Folders)
                {
                    this.AddFolderNodes(node.Nodes, sub);
                }
                foreach (IScriptDocument document in folder.Documents)
                {
                    TreeNode sub = new TreeNode(document.Name);
                    sub.Tag = document.Key;
                    this.SetNodeImage(sub, document);
                    node.Nodes.Add(sub);
                    if (uxFileStructure.SelectedNode == null)
                    {
                        // Setting SelectedNode raises AfterSelect, which fills the preview.
                        uxFileStructure.SelectedNode = sub;
                    }
                }
                if (uxFileStructure.SelectedNode == null)
                {
                    uxFileStructure.SelectedNode = node;
                }
            }
        }

        /// <summary>
        /// Images are added to the list under fixed keys the first time each kind of item appears;
        /// other item types get no image key.
        /// </summary>
        private void SetNodeImage(TreeNode node, IScriptItem item)
        {
            if (item is IScriptFolder)
            {
                string key = "Folder";
                if (uxImageList.Images.ContainsKey(key) == false) { uxImageList.Images.Add(key, Resources.WFScriptFolder); }
                node.ImageKey = key;
                node.SelectedImageKey = key;
                node.StateImageKey = key;
            }
            else if (item is WFCSharpScript)
            {
                string key = "C#";
                if (uxImageList.Images.ContainsKey(key) == false) { uxImageList.Images.Add(key, Resources.WFCSharpScript); }
                node.ImageKey = key;
                node.SelectedImageKey = key;
                node.StateImageKey = key;
            }
            else if (item is WFVBScript)
            {
                string key = "VB";
                if (uxImageList.Images.ContainsKey(key) == false) { uxImageList.Images.Add(key, Resources.WFVBScript); }
                node.ImageKey = key;
                node.SelectedImageKey = key;
                node.StateImageKey = key;
            }
        }

        private void ShowEditor(string documentToOpenKey)
        {
            IWFScriptingService service = this.Provider.GetService(typeof(IWFScriptingService)) as IWFScriptingService;
            IWFScriptActivity scriptActivity = this.Context.Instance as IWFScriptActivity;
            if (service != null && scriptActivity != null)
            {
                if (documentToOpenKey == null)
                {
                    LanguageSet<IScriptFolder> value = (LanguageSet<IScriptFolder>)this.Value;
                    IScriptFolder root = value[scriptActivity.Language];
                    // With no key given, the root's first document is opened if the root has any
                    // documents; otherwise the key stays null.
                    if (root != null && root.Documents.Count > 0) { documentToOpenKey = root.Documents[0].Key; }
                }
                ScriptCompilerMessage[] errors;
                service.ShowEditor(scriptActivity, documentToOpenKey, out errors);
                // Save runs after the editor returns, and it reassigns Value so the tree reloads
                // with any edits.
                this.Save();
                if (errors != null && errors.Length > 0)
                {
                    System.Collections.Generic.List<ScriptCompilerMessage> buildErrors = new System.Collections.Generic.List<ScriptCompilerMessage>();
                    foreach (ScriptCompilerMessage error in errors)
                    {
                        // Only Error-severity messages whose Source matches the build source are
                        // kept. Example: three messages with one build error record an array of
                        // one.
                        if (error.Severity == ScriptErrorSeverity.Error && error.Source == Resources.ScriptEditor_ErrorSource_Build)
                        {
                            buildErrors.Add(error);
                        }
                    }
                    scriptActivity.RecordCompilerValidationErrors(buildErrors.ToArray());
                }
                else
                {
                    // When the editor reports no messages, null is recorded instead of an array.
                    scriptActivity.RecordCompilerValidationErrors(null);
                }
            }
        }

        #endregion

        #region Event Handling
        private void Preview_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // A selected folder has a null Tag, so clicking the preview then opens the root's
            // first document.
            if (this.ReadOnly == false && uxFileStructure.SelectedNode != null)
            {
                this.ShowEditor(uxFileStructure.SelectedNode.Tag as string);
            }
        }

        private void Preview_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (this.ReadOnly == false && uxFileStructure.SelectedNode != null)
            {
                this.ShowEditor(uxFileStructure.SelectedNode.Tag as string);
            }
        }

        private void FileStructure_NodeMouseDoubleClick(object sender, System.Windows.Forms.TreeNodeMouseClickEventArgs e)
        {
            // Folder nodes have a null Tag, so double-clicking them does nothing, unlike a click
            // on the preview.
            if (this.ReadOnly == false && e.Node.Tag != null)
            {
                this.ShowEditor(e.Node.Tag as string);
            }
        }
        private void FileStructure_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
            // Only document nodes, whose Tag is a string, fill the preview; every other case
            // clears it.
            if (e.Node.Tag is string && this.Value is LanguageSet<IScriptFolder> && this.Context != null && this.Context.Instance is IWFScriptActivity)
            {
                IWFScriptActivity scriptActivity = this.Context.Instance as IWFScriptActivity;
                LanguageSet<IScriptFolder> value = (LanguageSet<IScriptFolder>)this.Value;
                IScriptFolder root = value[scriptActivity.Language];
                if (root != null)
                {
                    // The node's key is looked up from the language root; a key that does not
                    // resolve to a document clears the preview.
                    IScriptDocument document = root.FindItem(e.Node.Tag as string) as IScriptDocument;
                    uxPreview.Text = document != null ? document.Code : string.Empty;
                }
                else
                {
                    uxPreview.Text = string.Empty;
                }
            }
            else { uxPreview.Text = string.Empty; }
        }

        private void WFScriptEditControl_LanguageChanged(object sender, ChangedEventArgs<ScriptLanguage> e)
        {
            // A language switch reloads the tree so it shows the other language's root.
            this.Load();
        }

        private void TextBox_MouseEnter(object sender, EventArgs e)
        {
            this.IsHot = true;
        }

        private void TextBox_MouseLeave(object sender, EventArgs e)
        {
            this.IsHot = false;
        }
        #endregion

        #region Representation
        #region Component Designer generated code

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

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WFScriptEditControl));
            this.uxPreview = new LfTextBox();
            this.uxFileStructure = new System.Windows.Forms.TreeView();
            this.uxImageList = new System.Windows.Forms.ImageList(this.components);
            this.uxContainer = new System.Windows.Forms.SplitContainer();
            ((System.ComponentModel.ISupportInitialize)(this.uxContainer)).BeginInit();
            this.uxContainer.Panel1.SuspendLayout();
            this.uxContainer.Panel2.SuspendLayout();
            this.uxContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxPreview
            // 
            this.uxPreview.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.uxPreview, "uxPreview");
            this.uxPreview.Name = "uxPreview";
            this.uxPreview.ReadOnly = true;
            this.uxPreview.TabStop = false;
            this.uxPreview.UseInternalContextMenu = true;
            this.uxPreview.MouseClick += new System.Windows.Forms.MouseEventHandler(this.Preview_MouseClick);
            this.uxPreview.MouseEnter += new System.EventHandler(this.TextBox_MouseEnter);
            this.uxPreview.MouseLeave += new System.EventHandler(this.TextBox_MouseLeave);
            this.uxPreview.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.Preview_MouseDoubleClick);
            // 
            // uxFileStructure
            // 
            resources.ApplyResources(this.uxFileStructure, "uxFileStructure");
            this.uxFileStructure.HideSelection = false;
            this.uxFileStructure.ImageList = this.uxImageList;
            this.uxFileStructure.Name = "uxFileStructure";
            this.uxFileStructure.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.FileStructure_AfterSelect);
            this.uxFileStructure.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.FileStructure_NodeMouseDoubleClick);
            // 
            // uxImageList
            // 
            this.uxImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            resources.ApplyResources(this.uxImageList, "uxImageList");
            this.uxImageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // uxContainer
            // 
            resources.ApplyResources(this.uxContainer, "uxContainer");
            this.uxContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.uxContainer.Name = "uxContainer";
            // 
            // uxContainer.Panel1
            // 
            this.uxContainer.Panel1.Controls.Add(this.uxFileStructure);
            // 
            // uxContainer.Panel2
            // 
            this.uxContainer.Panel2.Controls.Add(this.uxPreview);
            // 
            // WFScriptEditControl
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.uxContainer);
            this.Name = "WFScriptEditControl";
            this.uxContainer.Panel1.ResumeLayout(false);
            this.uxContainer.Panel2.ResumeLayout(false);
            this.uxContainer.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uxContainer)).EndInit();
            this.uxContainer.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TreeView uxFileStructure;
        private System.Windows.Forms.ImageList uxImageList;
        private System.Windows.Forms.SplitContainer uxContainer;
        private LfTextBox uxPreview;
        /// <summary>
        /// Backing field for IsHot.
        /// </summary>
        private bool isHot;
        #endregion
    }
}
