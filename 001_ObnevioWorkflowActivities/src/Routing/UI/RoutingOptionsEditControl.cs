/*
 * Edit-panel control that shows routing options as a list of buttons under Required and Optional
 * headers, followed by a wait-conditions viewer. Each button opens the options dialog on a tab.
 * Load rebuilds the buttons when the routing mode changes and refreshes their descriptions and the
 * condition text. ShowEditor edits a clone and assigns Value only on OK when not read-only, which
 * raises OnValueChanged and so Load. In user or group mode, the tab indices passed by the handlers
 * are one higher than in destination mode, because tab 0 is the user or group tab and the
 * destination moves to tab 1.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Workflow.ComponentModel;
using Obnevio.UI.EditPanel;
using Obnevio.Workflow.ComponentModel;
using System.Collections.ObjectModel;
using Obnevio.Workflow.UI.Conditions;

namespace Obnevio.Workflow.Activities.Routing.UI
{
	public class RoutingOptionsEditControl : EditPanelControlBase
	{
		private Label requiredLabel;
		private Label optionalLabel;
		private Label conditionsLabel;
        private RoutingConditionViewer conditionViewer;
        private Panel conditionViewerContainer;
        /// <summary>
        /// Along with prevRouteToGroup, records the routing mode seen at the last Load so Load can
        /// tell when the button set must be rebuilt.
        /// </summary>
        private bool prevRouteToUserOnly;
		private bool prevRouteToGroup;
		private System.Windows.Forms.ImageList largeImages;
		private System.ComponentModel.IContainer components;
		private Obnevio.UI.ButtonListBox buttonListBox1;

		public RoutingOptionsEditControl()
		{
			InitializeComponent();

			// Set after InitializeComponent, so the ButtonPadding of (3,3,6,3) overrides the
			// designer's (1,1,3,1).
			this.buttonListBox1.Margin = new Padding(0, 0, 0, 0);
			this.buttonListBox1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.buttonListBox1.ButtonPadding = new Padding(3, 3, 6, 3);
			// The control's height follows the list's preferred height; see
			// buttonListBox1_PreferredHeightChanged.
			this.buttonListBox1.PreferredHeightChanged += new EventHandler(buttonListBox1_PreferredHeightChanged);
			this.buttonListBox1.Location = new Point(0, 0);

			requiredLabel = new Label();
			requiredLabel.Font = new Font(this.Font, FontStyle.Bold);
			requiredLabel.Text = Resources.RoutingOptionsEditor_Required;
            requiredLabel.Margin = new Padding(0, 0, 0, 3);
			requiredLabel.AutoSize = false;
			// AutoSize is off and the height is fixed; the optional and conditions labels reuse
			// requiredLabel's PreferredHeight.
			requiredLabel.Height = requiredLabel.PreferredHeight;

			optionalLabel = new Label();
			optionalLabel.Font = new Font(this.Font, FontStyle.Bold);
			optionalLabel.Text = Resources.RoutingOptionsEditor_Optional;
            optionalLabel.Margin = new Padding(0, 3, 0, 3);
			optionalLabel.AutoSize = false;
			optionalLabel.Height = requiredLabel.PreferredHeight;
            
            conditionsLabel = new Label();
            conditionsLabel.Font = new Font(this.Font, FontStyle.Bold);
            conditionsLabel.Text = Resources.RoutingOptionsEditor_WaitConditions;
            conditionsLabel.Margin = new Padding(0, 3, 0, 3);
            conditionsLabel.AutoSize = false;
            conditionsLabel.Height = requiredLabel.PreferredHeight;

           
            // A fixed 200-pixel bordered panel that the viewer fills; CreateButtons adds it as the
            // last entry of the button list.
            conditionViewerContainer = new Panel();
            conditionViewerContainer.Height = 200;
            conditionViewerContainer.Margin = new Padding(3, 0, 3, 3);
            conditionViewerContainer.BorderStyle = BorderStyle.Fixed3D;
            
            conditionViewer = new RoutingConditionViewer();
            conditionViewer.HotTracking = true;
            conditionViewer.Dock = DockStyle.Fill;
            conditionViewer.NullConditionText = Resources.RoutingOptionsSummaryConditionsNone;
            // Clicking the viewer opens the dialog on the wait-conditions tab.
            conditionViewer.ViewerClicked += new MouseEventHandler(ConditionViewer_ViewerClicked);
            
            conditionViewerContainer.Controls.Add(conditionViewer);
		}
		
		public override void Load()
		{
			base.Load();
			RoutingActivityOptions options = (RoutingActivityOptions)Value;
			// Rebuild when the list is empty or the mode flags differ from the last Load. For
			// example, switching from destination routing to group routing replaces the required
			// button.
			if (options != null && (this.buttonListBox1.Controls.Count == 0 || prevRouteToGroup != options.RouteToGroup || prevRouteToUserOnly != options.RouteToUser))
				CreateButtons();
			// Descriptions are refreshed on every Load, even when the buttons are kept.
			UpdateButtonDescriptions();
			if (options != null)
			{
				prevRouteToUserOnly = options.RouteToUser;
				prevRouteToGroup = options.RouteToGroup;
			}

			// Update wait conditions 
			if (options != null)
				conditionViewer.Condition = options.ConditionEx;
			else
				conditionViewer.Condition = null;
            conditionViewer.UpdateConditionText(this.Context);

			
		}

		/// <summary>
		/// Intentionally empty: changes reach Value in ShowEditor when the dialog returns OK.
		/// </summary>
		public override void Save()
		{
		}

		protected override void OnValueChanged(Obnevio.ComponentModel.PropertyValueChangedEventArgs e)
		{
			base.OnValueChanged(e);
			// Reloading here makes an accepted dialog rebuild or refresh the buttons and the
			// condition text.
			Load();
		}

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);

            // Scrolling is turned off on a parent edit panel; this control instead resizes to the
            // list's preferred height.
            if (this.Parent is Obnevio.UI.EditPanel.EditPanel)
            {
                ((Obnevio.UI.EditPanel.EditPanel)this.Parent).IsScrollablePanel = false;
            }
        }

        private void ConditionViewer_ViewerClicked(object sender, MouseEventArgs e)
        {
            RoutingActivityOptions options = (RoutingActivityOptions)Value;
            // The conditions tab is 6 in user or group mode and 5 in destination mode.
            if (options.RouteToUser || options.RouteToGroup)
                this.ShowEditor(6);
            else
                this.ShowEditor(5);            
        }

        /// <summary>
        /// Opens the dialog on its first tab.
        /// </summary>
        public override void EditProperty()
		{
			this.ShowEditor(0);
		}

		public override void EditValue()
		{
			// The conditions panel is a child of the button list, so focus inside it also
			// satisfies this outer check. The panel maps to tab buttons.Count: with six buttons in
			// user or group mode that is 6, and with five in destination mode it is 5, matching
			// ConditionViewer_ViewerClicked. Otherwise, the position of the focused button is the
			// tab. If nothing inside matches, no dialog opens, but focus still moves on.
			if (this.buttonListBox1.ContainsFocus)
			{
				ReadOnlyCollection<UserControl> buttons = this.buttonListBox1.Buttons;
				if (this.conditionViewerContainer.ContainsFocus)
					ShowEditor(buttons.Count);
				else
				{
					for (int i = 0; i < buttons.Count; i++)
					{
						if (buttons[i].ContainsFocus)
						{
							ShowEditor(i);
							break;
						}
					}
				}
			}
			else
				this.ShowEditor(0);
			this.SelectNextProperty();
		}

		public override void RefreshValue()
		{
			base.RefreshValue();
            // Refreshes the condition text and button descriptions without rebuilding the buttons.
            conditionViewer.UpdateConditionText(Context);
			this.UpdateButtonDescriptions();
		}

        private void Workflow_ActivityPropertyChanged(object sender, Obnevio.Workflow.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only display-name changes of an activity refresh the condition text, which is given
            // the changed proxy.
            if (e.PropertyName == "DisplayName")
            {
                conditionViewer.UpdateConditionText(Context, (IActivityProxyEx)sender);
            }
        }

        /// <summary>
        /// Intentionally empty: right-to-left layout changes trigger no work here.
        /// </summary>
        protected override void OnRightToLeftLayoutChanged()
        {
        }

        public override ITypeDescriptorContext Context
        {
            get
            {
                return base.Context;
            }
            set
            {
                // The handler is detached from the old context's workflow before the swap and
                // attached to the new one, so one control never listens to two workflows. Removal
                // with a fresh delegate works because delegates compare equal by target and
                // method.
                if (Context != value)
                {
                    if (base.Context != null)
                    {
                        IWorkflow workflow = (IWorkflow)base.Context.GetService(typeof(IWorkflow));
                        if (workflow != null)
                            workflow.ActivityPropertyChanged -= new EventHandler<Obnevio.Workflow.ComponentModel.PropertyChangedEventArgs>(Workflow_ActivityPropertyChanged);
                    }

                    base.Context = value;

                    if (base.Context != null)
                    {
                        conditionViewer.UpdateConditionText(value);
                        IWorkflow workflow = (IWorkflow)base.Context.GetService(typeof(IWorkflow));
                        if (workflow != null)
                            workflow.ActivityPropertyChanged += new EventHandler<Obnevio.Workflow.ComponentModel.PropertyChangedEventArgs>(Workflow_ActivityPropertyChanged);
                    }
                }
            }
        }

        protected virtual IActivityProxyEx ContextActivity
        {
            get
            {
                // Null when there is no context or its instance is not an IActivityProxyEx.
                if (Context != null && Context.Instance is IActivityProxyEx)
                    return Context.Instance as IActivityProxyEx;
                return null;
            }
        }

        protected virtual RoutingActivityProxy RoutingActivity
        {
            get
            {
                // Null unless the context instance is a RoutingActivityProxy.
                return ContextActivity as RoutingActivityProxy;
            }
        }

        protected override bool RightToLeftAutoLayout
        {
            get
            {
                // Automatic right-to-left mirroring is off for this control.
                return false;
            }
        }

        #region Private Methods

        private void CreateButtons()
		{
			this.buttonListBox1.Controls.Clear();
			// Icons are drawn at 32x32, and subPadding indents every button 12 pixels under its
			// header.
			Size bsize = new Size(32, 32);
			Padding subPadding = new Padding(12, 0, 0, 0);
			this.buttonListBox1.Controls.Add(this.requiredLabel);
			RoutingActivityOptions options = (RoutingActivityOptions)Value;
            // If both flags are set, group wins. The list order is: Required label, one required
            // button, Optional label, Destination (user or group mode only), Action, Fields, Tags,
            // Email, conditions label, viewer panel.
            if (options.RouteToGroup)
            {
                // ToBitmap makes a separate bitmap, so the Icon can be disposed once the button is
                // added.
                using (Icon groupIcon = new Icon(Resources.userGroup, bsize))
                    this.buttonListBox1.AddButton("Group", Resources.RoutingActivity_Group, groupIcon.ToBitmap(), new MouseEventHandler(EditGroupButton_Click), subPadding);
            }
            else if (options.RouteToUser)
            {
                using (Icon lookupUserIcon = new Icon(Resources.lookupUser, bsize))
                    this.buttonListBox1.AddButton("User", Resources.RoutingActivity_User, lookupUserIcon.ToBitmap(), new MouseEventHandler(EditUserButton_Click), subPadding);
            }
            else
            {
                using (Icon destinationIcon = new Icon(Resources.FolderAttachment, bsize))
                    this.buttonListBox1.AddButton("Destination", Resources.RoutingActivity_Destination, destinationIcon.ToBitmap(), new MouseEventHandler(EditDestinationButton_Click), subPadding);
            }
			this.buttonListBox1.Controls.Add(this.optionalLabel);
			// In user or group mode, the destination is optional instead of required.
			if (options.RouteToUser || options.RouteToGroup)
			{
				using (Icon destinationIcon = new Icon(Resources.FolderAttachment, bsize))
					this.buttonListBox1.AddButton("Destination", Resources.RoutingActivity_Destination, destinationIcon.ToBitmap(), new MouseEventHandler(EditDestinationButton_Click), subPadding);
			}
			using (Icon actionIcon = new Icon(Resources.routing, bsize))
				this.buttonListBox1.AddButton("Action", Resources.RoutingActivity_Action, actionIcon.ToBitmap(), new MouseEventHandler(EditActionButton_Click), subPadding);
			using (Icon templateIcon = new Icon(Resources.Template, bsize))
				this.buttonListBox1.AddButton("Fields", Resources.RoutingActivity_Metadata, templateIcon.ToBitmap(), new MouseEventHandler(EditFieldsButton_Click), subPadding);
			using (Icon tagsIcon = new Icon(Resources.assignTag, bsize))
				this.buttonListBox1.AddButton("Tags", Resources.RoutingActivity_Tags, tagsIcon.ToBitmap(), new MouseEventHandler(EditTagsButton_Click), subPadding);
			using (Icon emailIcon = new Icon(Resources.Email, bsize))
				this.buttonListBox1.AddButton("Email", Resources.RoutingActivity_Email, emailIcon.ToBitmap(), new MouseEventHandler(EditEmailButton_Click), subPadding);
			this.buttonListBox1.Controls.Add(this.conditionsLabel);
			this.buttonListBox1.Controls.Add(conditionViewerContainer);
		}

		private void UpdateButtonDescriptions()
		{
			RoutingActivityOptions options = (RoutingActivityOptions)Value;
			//If options is not null, there are buttons to update
			if (options != null)
			{
				// All seven keys are supplied whichever buttons exist; the literal keys are
				// distinct, so Add never throws for duplicates.
				Dictionary<string, string> descriptions = new Dictionary<string, string>();
				descriptions.Add("User", options.UserSummary);
				descriptions.Add("Action", options.ActionSummary);
				descriptions.Add("Group", options.GroupSummary);
				descriptions.Add("Destination", options.DestinationSummary);
				descriptions.Add("Fields", options.FieldsSummary);
				descriptions.Add("Tags", options.TagsSummary);
				descriptions.Add("Email", options.EmailsSummary);

				this.buttonListBox1.SetButtonDescriptions(descriptions);
			}
		}

		private DialogResult ShowEditor(int selectedTab)
		{
			// The wait cursor is reset in the inner finally once the dialog has been created.
			Cursor.Current = Cursors.WaitCursor;
			//Clone the Options so that changes can be verified before being stored in property.
			RoutingActivityOptions options = ((RoutingActivityOptions)Value).Clone();

			try
			{
                using (RoutingActivityOptionsDialog editor = new RoutingActivityOptionsDialog(false, Context, Provider, options))
                {
                    RoutingActivityProxy proxy = RoutingActivity;
                    // The proxy flag marks that the dialog is open; the finally clears it even if
                    // ShowDialogRtl throws.
                    if (proxy != null)
                        proxy.IsRoutingDialogIsBeingShown = true;
                    try
                    {
                        editor.SelectedTab = selectedTab;
                        editor.ReadOnly = ReadOnly;
                        DialogResult result = editor.ShowDialogRtl(this);
                        // Check if the user clicked OK to assign the linkvalue.                    
                        if (result == DialogResult.OK && !ReadOnly)
                        {
                            //Assign the property value.
                            Value = editor.Options;
                        }

                        // OK in read-only mode is still returned, but Value is left unchanged.
                        return result;
                    }
                    finally
                    {
                        if (proxy != null)
                            proxy.IsRoutingDialogIsBeingShown = false;
                        Cursor.Current = Cursors.Default;
                    }
                }
            }
			catch (Exception ex)
			{
				// Errors from creating or showing the dialog are reported to the user, and Cancel
				// is returned.
				ShortErrorDialog.ShowDialog(ex, this);
			}
			return DialogResult.Cancel;
		}

		private void EditDestinationButton_Click(object sender, MouseEventArgs e)
		{
			RoutingActivityOptions options = (RoutingActivityOptions)Value;
			// Destination is tab 1 in user or group mode, otherwise tab 0.
			if (options.RouteToUser || options.RouteToGroup)
				ShowEditor(1);
			else
				ShowEditor(0);
		}

		private void EditActionButton_Click(object sender, MouseEventArgs e)
		{
			RoutingActivityOptions options = (RoutingActivityOptions)Value;
			// Action is tab 2 in user or group mode, otherwise tab 1.
			if (options.RouteToUser || options.RouteToGroup)
				ShowEditor(2);
			else
				ShowEditor(1);
		}

		private void EditUserButton_Click(object sender, MouseEventArgs e)
		{
			// The user button exists only in user mode, where the user tab is 0.
			ShowEditor(0);
		}

		private void EditGroupButton_Click(object sender, MouseEventArgs e)
		{
			// The group button exists only in group mode, where the group tab is 0.
			ShowEditor(0);
		}

		private void EditFieldsButton_Click(object sender, MouseEventArgs e)
		{
			RoutingActivityOptions options = (RoutingActivityOptions)Value;
			// Fields is tab 3 in user or group mode, otherwise tab 2.
			if (options.RouteToUser || options.RouteToGroup)
				ShowEditor(3);
			else
				ShowEditor(2);
		}

		private void EditEmailButton_Click(object sender, MouseEventArgs e)
		{
			RoutingActivityOptions options = (RoutingActivityOptions)Value;
			// Email is tab 5 in user or group mode, otherwise tab 4.
			if (options.RouteToUser || options.RouteToGroup)
				ShowEditor(5);
			else
				ShowEditor(4);
		}

		private void EditTagsButton_Click(object sender, MouseEventArgs e)
		{
			RoutingActivityOptions options = (RoutingActivityOptions)Value;
			// Tags is tab 4 in user or group mode, otherwise tab 3.
			if (options.RouteToUser || options.RouteToGroup)
				ShowEditor(4);
			else
				ShowEditor(3);
		}

		private void buttonListBox1_PreferredHeightChanged(object sender, EventArgs e)
		{
			// The control grows or shrinks with the list, so its entries show without scrolling.
			Height = this.buttonListBox1.PreferredHeight;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// components holds the designer-created image list.
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

        #endregion

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RoutingOptionsEditControl));
            this.buttonListBox1 = new Obnevio.UI.ButtonListBox();
            this.largeImages = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // buttonListBox1
            // 
            resources.ApplyResources(this.buttonListBox1, "buttonListBox1");
            this.buttonListBox1.BackColor = System.Drawing.Color.Transparent;
            this.buttonListBox1.HighlightColor = System.Drawing.Color.CornflowerBlue;
            this.buttonListBox1.Name = "buttonListBox1";
            this.buttonListBox1.PreferredHeight = 100;
            this.buttonListBox1.ButtonPadding = new System.Windows.Forms.Padding(1, 1, 3, 1);
            this.buttonListBox1.SelectedItem = null;
            // 
            // largeImages
            // 
            this.largeImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("largeImages.ImageStream")));
            this.largeImages.TransparentColor = System.Drawing.Color.Transparent;
            this.largeImages.Images.SetKeyName(0, "WorkDistribution.ico");
            this.largeImages.Images.SetKeyName(1, "Template.ico");
            // 
            // RoutingOptionsEditControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.buttonListBox1);
            this.Name = "RoutingOptionsEditControl2";
            this.ResumeLayout(false);

		}
		#endregion
    }
}
