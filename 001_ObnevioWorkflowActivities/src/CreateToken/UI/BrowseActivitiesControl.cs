/*
 * Shows a tree of workflow activities, limited to those that own at least one of the supplied
 * tokens plus their ancestors, and reports which node the user selects. InitActivitiesTree stores
 * the tokens, gets the binding tree from ActivityBindingUtil and builds nodes recursively through
 * MakeProxyNode. MakeProxyNode prunes token-less branches, adds category nodes under the root
 * activity and fetches icons into the shared image list through GetImageKey. SelectActivity and
 * FindNode locate a node by its text, Activity returns the selected node's name, and each
 * selection change is forwarded through ActivitySelectedChanged. A label covers the tree when
 * there is nothing to show.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Obnevio.Workflow;
using Obnevio.Workflow.UI;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.CreateToken.UI
{
    public class BrowseActivitiesControl : Obnevio.UI.RtlUserControl
    {
        /// <summary>
        /// Key under which the constructor stores the selected-indicator image in uxImageList.
        /// </summary>
        private static string propertyImageKey = "property";

        /// <summary>
        /// Set by InitActivitiesTree and read by MakeProxyNode, so it must be assigned before any
        /// node is built.
        /// </summary>
        private List<Token> availableTokens;

        private IContainer components;
        private ImageList uxImageList;
        private TreeView uxActivities;
        private Label uxNoBindingSitesLabel;

        public event EventHandler ActivitySelectedChanged;

        public BrowseActivitiesControl()
        {
            this.InitializeComponent();
            this.uxActivities.ShowRootLines = false;
            // Requests to collapse the first root node are cancelled in
            // HandleBindingSiteCollapsed, so the top level stays open.
            this.uxActivities.BeforeCollapse += new TreeViewCancelEventHandler(this.HandleBindingSiteCollapsed);
            // The icon is drawn at 16 by 16 pixels, turned into a bitmap and disposed; the image
            // list keeps only the bitmap.
            using (Icon icon = new Icon(Obnevio.Workflow.Resources.selectedIndicator, new System.Drawing.Size(16, 16)))
            {
                Image bitmap = icon.ToBitmap();
                this.uxImageList.Images.Add(BrowseActivitiesControl.propertyImageKey, bitmap);
            }
        }

        public bool IsValidActivitySelected
        {
            get
            {
                return this.uxActivities.SelectedNode != null;
            }
        }

        /// <summary>
        /// Reads SelectedNode without a null check, so callers test IsValidActivitySelected first.
        /// The result is the activity's display name for an activity node and the
        /// CommonWorkflowTokens label for a category node.
        /// </summary>
        public string Activity
        {
            get
            {
                return this.uxActivities.SelectedNode.Name;
            }
        }

        public string NoBindingsText
        {
            get
            {
                return this.uxNoBindingSitesLabel.Text;
            }
            set
            {
                // Null or empty values are ignored, so the current text stays in place.
                if (!string.IsNullOrEmpty(value))
                {
                    this.uxNoBindingSitesLabel.Text = value;
                }
            }
        }

        /// <summary>
        /// Falls back to the first root node when the name is empty or no node's text matches, so a
        /// non-empty tree always ends up with a selection.
        /// </summary>
        public void SelectActivity(string activityName)
        {
            if (!string.IsNullOrEmpty(activityName))
            {
                TreeNode node = this.FindNode(this.uxActivities.Nodes, activityName);
                if (node != null)
                {
                    this.uxActivities.SelectedNode = node;
                    return;
                }
            }

            if (this.uxActivities.Nodes.Count > 0)
            {
                this.uxActivities.SelectedNode = this.uxActivities.Nodes[0];
            }
        }
        /// <summary>
        /// Rebuilds the tree from scratch on each call and replaces the stored token list. Call it
        /// before SelectActivity so there are nodes to find.
        /// </summary>
        public void InitActivitiesTree(IActivityProxyEx proxy, List<Token> availableTokens)
        {
            this.availableTokens = availableTokens;
            ActivityBindingUtil.ActivityBindingNode bindingNode = ActivityBindingUtil.GetActivityBindingTree(proxy, null);
            this.uxActivities.Nodes.Clear();
            if (bindingNode != null)
            {
                this.uxActivities.SuspendLayout();
                TreeNode treeNode = this.MakeProxyNode(bindingNode);
                if (treeNode != null)
                {
                    this.uxActivities.Nodes.Add(treeNode);
                }
                this.uxActivities.ResumeLayout();
                // GetNodeCount(true) counts nodes at every depth, category nodes included. A tree
                // of 19 or more nodes starts collapsed; one of 18 or fewer starts fully expanded.
                if (this.uxActivities.GetNodeCount(true) > 18)
                {
                    this.uxActivities.CollapseAll();
                }
                else
                {
                    this.uxActivities.ExpandAll();
                }
            }
            // The tree is empty when the binding tree was null or MakeProxyNode pruned every node;
            // the label is then brought in front of the tree.
            if (this.uxActivities.Nodes.Count == 0)
            {
                this.uxNoBindingSitesLabel.Visible = true;
                this.uxNoBindingSitesLabel.BringToFront();
            }
            else
            {
                this.uxNoBindingSitesLabel.Visible = false;
            }
        }
        #region Private Methods
        /// <summary>
        /// Returns null when the activity owns no token and no descendant produced a node, which is
        /// how token-less branches are removed. A token belongs to an activity when
        /// Token.ActivityName equals the activity's SafeName.
        /// </summary>
        private TreeNode MakeProxyNode(ActivityBindingUtil.ActivityBindingNode activityNode)
        {
            IActivityProxyEx activity = activityNode.Activity;
            TreeNode treeNode = new TreeNode(activity.DisplayName);
            bool selectable = availableTokens.Exists(token => token.ActivityName == activity.SafeName);

            // Category nodes are added only to the root activity, and only for categories that at
            // least one of its tokens falls into.
            if (selectable && activity.RootActivity == activity)
            {
                List<Token> tokens = availableTokens.FindAll(token => token.ActivityName == activity.SafeName);
                string tokenItemName;
                
                // Global covers tokens that carry none of the InputParameter, OutputParameter and
                // BusinessProcess flags. A token with several flags appears under each matching
                // category.
                if (tokens.Exists(token => (!token.HasMetaFlag(TokenMetaFlags.InputParameter)
                                                && !token.HasMetaFlag(TokenMetaFlags.OutputParameter))
                                                && !token.HasMetaFlag(TokenMetaFlags.BusinessProcess)))
                {
                    // The same string serves as image key and category identifier. The node's Name
                    // is set to its label, so SelectActivity and Activity treat it like any other
                    // node.
                    tokenItemName = "Global";
                    using (Icon icon = new Icon(CommonWorkflowTokens.GlobalTokens, 16, 16))
                    {
                        uxImageList.Images.Add(tokenItemName, icon.ToBitmap());
                    }
                    TreeNode tokenItems = new TreeNode(CommonWorkflowTokens.GlobalTokenItems);
                    tokenItems.ImageKey = tokenItemName;
                    tokenItems.SelectedImageKey = tokenItemName;
                    tokenItems.Name = CommonWorkflowTokens.GlobalTokenItems;

                    treeNode.Nodes.Add(tokenItems);
                }

                if (tokens.Exists(token => token.HasMetaFlag(TokenMetaFlags.InputParameter)))
                {
                    tokenItemName = "InputParameter";
                    using (Icon icon = new Icon(CommonWorkflowTokens.InputParameterTokens, 16, 16))
                    {
                        uxImageList.Images.Add(tokenItemName, icon.ToBitmap());
                    }
                    TreeNode tokenItems = new TreeNode(CommonWorkflowTokens.InputParametersTokenItems);
                    tokenItems.ImageKey = tokenItemName;
                    tokenItems.SelectedImageKey = tokenItemName;
                    tokenItems.Name = CommonWorkflowTokens.InputParametersTokenItems;
                    treeNode.Nodes.Add(tokenItems);
                }
                if (tokens.Exists(token => token.HasMetaFlag(TokenMetaFlags.OutputParameter)))
                {
                    tokenItemName = "OutputParameter";
                    using (Icon icon = new Icon(CommonWorkflowTokens.OutputParameterTokens, 16, 16))
                    {
                        uxImageList.Images.Add(tokenItemName, icon.ToBitmap());
                    }
                    TreeNode tokenItems = new TreeNode(CommonWorkflowTokens.OutputParametersTokenItems);
                    tokenItems.ImageKey = tokenItemName;
                    tokenItems.SelectedImageKey = tokenItemName;
                    tokenItems.Name = CommonWorkflowTokens.OutputParametersTokenItems;
                    treeNode.Nodes.Add(tokenItems);
                }

                if (tokens.Exists(token => token.HasMetaFlag(TokenMetaFlags.BusinessProcess)))
                {
                    tokenItemName = "BusinessProcess";
                    using (Icon icon = new Icon(CommonWorkflowTokens.BusinessProcessTokens, 16, 16))
                    {
                        uxImageList.Images.Add(tokenItemName, icon.ToBitmap());
                    }
                    TreeNode tokenItems = new TreeNode(CommonWorkflowTokens.BusinessProcessTokenItems);
                    tokenItems.ImageKey = tokenItemName;
                    tokenItems.SelectedImageKey = tokenItemName;
                    tokenItems.Name = CommonWorkflowTokens.BusinessProcessTokenItems;
                    treeNode.Nodes.Add(tokenItems);
                }
            }

            // Children are built after the category nodes, so under the root the categories come
            // first.
            foreach (ActivityBindingUtil.ActivityBindingNode childNode in activityNode.Children)
            {
                TreeNode node = this.MakeProxyNode(childNode);
                if (node != null)
                {
                    treeNode.Nodes.Add(node);
                }
            }

            if (activity != null && (selectable || treeNode.Nodes.Count > 0))
            {
                // An activity counts as disabled when it or any ancestor is disabled, and it is
                // then drawn gray with the disabled image.
                bool isDisabled = !activity.Enabled || activity.IsAncestorDisabled;
                string tag = this.GetImageKey(activity, isDisabled);
                treeNode.ImageKey = tag;
                treeNode.SelectedImageKey = tag;
                treeNode.Name = activity.DisplayName;
                treeNode.ForeColor = isDisabled ? Color.Gray : this.uxActivities.ForeColor;
                return treeNode;
            }

            return null;
        }

        /// <summary>
        /// Caches one image per activity type and enabled state, keyed by the assembly-qualified
        /// type name, with a "[Disabled] " prefix for the disabled form. ActivityUIFactory is
        /// therefore asked once per key. Returns null, so no key is set, when the factory supplies
        /// no image.
        /// </summary>
        private string GetImageKey(IActivityProxyEx proxy, bool disabled)
        {
            Type type = proxy.GetType();
            string str = disabled ? "[Disabled] " + type.AssemblyQualifiedName : type.AssemblyQualifiedName;
            if (!this.uxImageList.Images.ContainsKey(str))
            {
                Image activityImage = ActivityUIFactory.GetActivityImage(proxy, 1.0m, disabled);
                if (activityImage != null)
                    this.uxImageList.Images.Add(str, activityImage);
                else
                    return null;
            }
            return str;
        }

        private void HandleBindingSiteCollapsed(object sender, TreeViewCancelEventArgs e)
        {
            // Only the first root node is protected; all other nodes collapse normally.
            e.Cancel = e.Node == this.uxActivities.Nodes[0];
        }

        private void HandleNodeSelected(object sender, TreeViewEventArgs e)
        {
            if (this.ActivitySelectedChanged != null)
            {
                // Sender is passed as null and the event carries no data, so the selection has to
                // be read back from this control.
                this.ActivitySelectedChanged(null, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Depth-first search in tree order that compares node text without regard to case. The
        /// first match wins, so with duplicate labels the earliest node is returned.
        /// </summary>
        private TreeNode FindNode(TreeNodeCollection nodes, string activity)
        {
            foreach (TreeNode node in nodes)
            {
                if (string.Equals(node.Text, activity, StringComparison.OrdinalIgnoreCase))
                {
                    return node;
                }
                else
                {
                    if (node.Nodes.Count > 0)
                    {
                        TreeNode foundTree = this.FindNode(node.Nodes, activity);
                        if (foundTree != null)
                        {
                            return foundTree;
                        }
                    }
                }
            }
            return null;

        }

        #endregion

        /// <summary>
        /// Disposing components also disposes uxImageList, which was created inside that container.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
                this.components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// The label is added before the tree, so it sits in front of it in the z-order.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(BrowseActivitiesControl));
            this.uxImageList = new ImageList(this.components);
            this.uxActivities = new TreeView();
            this.uxNoBindingSitesLabel = new Label();
            this.SuspendLayout();
            this.uxImageList.ColorDepth = ColorDepth.Depth32Bit;
            resources.ApplyResources(this.uxImageList, "uxImageList");
            this.uxImageList.TransparentColor = Color.Transparent;
            resources.ApplyResources(this.uxActivities, "uxActivities");
            this.uxActivities.HideSelection = false;
            this.uxActivities.ImageList = this.uxImageList;
            this.uxActivities.Name = "uxActivities";
            this.uxActivities.AfterSelect += new TreeViewEventHandler(this.HandleNodeSelected);
            resources.ApplyResources(this.uxNoBindingSitesLabel, "uxNoBindingSitesLabel");
            this.uxNoBindingSitesLabel.BackColor = SystemColors.Window;
            this.uxNoBindingSitesLabel.Name = "uxNoBindingSitesLabel";
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.uxNoBindingSitesLabel);
            this.Controls.Add(this.uxActivities);
            this.Name = "BrowseActivitiesControl";
            this.ResumeLayout(false);
        }
    }
}
