/*
 * Shows and edits the properties of the activity focused in the workflow designer that the manager
 * currently has selected. It hosts a PropertyEditPanelContainer, with an action-link panel below
 * it. It follows the selected workflow UI control, that control's workflow UI, the UI's selection
 * focus and the workflow's notifications, and each change re-reads the selection through
 * UpdateSelectedObject. Workflow notifications refresh single value editors, validation markers or
 * editor contexts, and switch to the UI thread first when needed. Edit-menu commands go to the
 * selected property's editor, the focused control or the workflow UI, and nested Suspend/Resume
 * calls hold back selection updates until the last Resume.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Obnevio.Project;
using Obnevio.Project.Feedback;
using Obnevio.UI;
using Obnevio.UI.EditPanel;
using Obnevio.ComponentModel;
using Obnevio.UI.Properties;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.UI;
using System.Collections.ObjectModel;
using PropertyChangedEventArgs = Obnevio.Workflow.ComponentModel.PropertyChangedEventArgs;
using PropertyValueChangedEventArgs = Obnevio.ComponentModel.PropertyValueChangedEventArgs;

namespace Obnevio.Workflow.Designer.UI
{
	/// <summary>
	/// Acts as the designer's properties tool window: most IPropertiesViewer and IPropertySelector
	/// members pass straight through to the hosted container, and the rest add window activation,
	/// category handling or null guards.
	/// </summary>
	public class DUIPropertiesViewer : BackendUserControl, IWorkflowNotifyTarget, IPropertiesViewer, IBackendItem, ISupportEditMenu, IPropertySelector, ISuggestBoxContainer
	{
		#region Private fields
		/// <summary>
		/// The edit-panel container that fills the control above the action panel; replace it only
		/// through the PropertiesContainer setter, which adds, anchors and sizes it.
		/// </summary>
		private PropertyEditPanelContainer propertiesContainer;
		/// <summary>
		/// Set when UpdateSelectedObject runs while updates are suspended;
		/// ResumePropertyValueUpdates checks it once the counter falls back to zero.
		/// </summary>
		private bool selectedObjectNeedsUpdate = false;
		/// <summary>
		/// Nesting depth of SuspendPropertyValueUpdates calls; each Suspend must be matched by one
		/// Resume.
		/// </summary>
		private int suspendSelectedObjectUpdates = 0;
		private LfLinkLabel uxAction;
		/// <summary>
		/// Starts true so the constructor's ShowActionLink = false is a real change and hides the
		/// panel, because the setter does nothing when the value is unchanged.
		/// </summary>
		private bool actionLinkVisible = true;
		/// <summary>
		/// Root activity UI that supplies the action link; only its first entry in Links is used.
		/// </summary>
		private ISupportActionLinks actionLinkSupporter;
		private Label uxActionsLabel;
		private FlowPanel uxActionPanel;
		private LfLinkLabel uxAction2;
		/// <summary>
		/// One-shot name set by NotifyActivatingNewActivity and consumed by
		/// HandlePropertiesContainerSelectingCategoryEvent.
		/// </summary>
		private string expectedActivitySafeName = null;
		/// <summary>
		/// Delegate created on first cross-thread call and reused by later calls to marshal
		/// OnActivityUpdated.
		/// </summary>
		private OnActivityUpdatedCallback onActivityUpdatedCallback;
		private SuggestBox tokenSuggestionBox = null;
		/// <summary>
		/// Combined with the root's profile count to decide whether the ProfileId property is
		/// shown.
		/// </summary>
		private bool showConnectionProfiles = false;
		#endregion

		#region Initialization
		public DUIPropertiesViewer()
		{
			// Must run first, because the PropertiesContainer setter and ShowActionLink both read
			// uxActionPanel.
			InitializeComponent();
			this.Key = "Properties";
			this.BackColor = PropertiesTheme.PanelBackground;

			// Its Parent is later set to the current workflow UI by SubscribeWorkflowUI, which
			// lets PropertiesContainer_QueryPropertyReadOnly reach the activity UIs.
			ServiceContainer propertiesContainerServices = new ServiceContainer();

			// Assigned through the property setter so the container is anchored, sized and added
			// to Controls; at this point the link is still marked visible, so the action panel's
			// height is taken off.
			this.PropertiesContainer = new PropertyEditPanelContainer(
				(IPropertyEditPanelTheme)Theme.GetTheme("Properties")
				);
			// Must be set before SubscribeWorkflowUIControl, which casts ServiceProvider to
			// ServiceContainer to set its Parent.
			this.PropertiesContainer.ServiceProvider = propertiesContainerServices;
			this.PropertiesContainer.DefaultHeaderOptions = new EditPanelHeaderAttribute(EditPanelHeaderStyle.Category, false);

			// Hooks whatever control is already selected, then follows later changes of the
			// selection.
			SubscribeWorkflowUIControl(DUIManager.Instance.SelectedWorkflowUIControl);
			DUIManager.Instance.SelectedWorkflowUIControlChanged += new EventHandler<ChangedEventArgs<IWorkflowUIControl>>(DUIManager_SelectedWorkflowUIControlChanged);
			// Hides the action panel and stretches the container to the full height;
			// UpdateSelectedObject shows it again only if the root activity UI supplies action
			// links.
			this.ShowActionLink = false;
			UpdateSelectedObject();

			this.propertiesContainer.MenuControlRenderer = PropertyPanelTitleBarRenderer.Instance;
			this.propertiesContainer.QueryPropertyReadOnly += new EventHandler<PropertyEditPanelContainer.QueryPropertyReadOnlyEventArgs>(PropertiesContainer_QueryPropertyReadOnly);
			this.propertiesContainer.SelectedPropertyChanged += new EventHandler<ChangedEventArgs<PropertyEditPanel>>(HandleSelectedContainerPropertyChanged);
			this.propertiesContainer.PropertyValueChanged += new EventHandler<PropertyValueChangedEventArgs>(HandleContainerPropertyValueChanged);

			this.propertiesContainer.SelectingCategory +=new EventHandler<PropertyEditPanelContainer.SelectingCategoryArgs>(HandlePropertiesContainerSelectingCategoryEvent);

			//This way, the left/right borders will remain the same as before, only the top/bottom borders will get larger.
			this.propertiesContainer.ApplySpacingVerticallyOnly = true;

			// cache the selected category across containers
			this.propertiesContainer.StaticallyCacheSelectedCategory = true;

			// Applies to panels that declare no display options of their own: 7-pixel side and top
			// margins, a larger bottom margin and no border.
			this.propertiesContainer.DefaultDisplayOptions = new EditPanelDisplayOptionsAttribute()
			{
				Border = 0,
				MarginLeft = 7,
				MarginRight = 7,
				MarginTop = 7,
				MarginBottom = 12,
				SelectionStyle = SelectionStyle.LeftBorderLabelBackground,
				TitleBarRenderer = PropertyPanelTitleBarRenderer.Instance
			};
		}

		/// <summary>
		/// Changing the value recomputes ProfileId visibility right away for the current root; a
		/// root that is not LfSequentialWorkflowProxyBase becomes null through "as", which removes
		/// the override entry.
		/// </summary>
		public bool ShowConnectionProfileProperties
		{
			get
			{
				return showConnectionProfiles;
			}
			set
			{
				if (showConnectionProfiles != value)
				{
					showConnectionProfiles = value;
					IWorkflowUIControl control = DUIManager.Instance.SelectedWorkflowUIControl;
					if (control != null && control.Workflow != null)
					{
						UpdateProfileIdPropertyVisibility(control.Workflow.RootActivity as LfSequentialWorkflowProxyBase, true);
					}
				}
			}
		}

		public SuggestBox SuggestBox
		{
			get { return this.tokenSuggestionBox; }
		}
		#endregion

		#region IPropertiesViewer Members
		public IPropertySelector PropertySelector
		{
			get { return this.propertiesContainer; }
		}

		public Dictionary<string, bool> PropertyVisibleOverrides
		{
			get { return this.propertiesContainer.PropertyVisibleOverrides; }
		}

		public int MaxLineLengthForValidationMessages
		{
			get { return this.propertiesContainer.MaxLineLengthForValidationMessages; }
		}
		#endregion

		#region Protected properties
		/// <summary>
		/// The setter does nothing when given the same instance; otherwise it removes the old
		/// container from Controls before adding the new one.
		/// </summary>
		protected PropertyEditPanelContainer PropertiesContainer
		{
			[DebuggerStepThrough]
			get { return this.propertiesContainer; }
			set
			{
				if (this.propertiesContainer != value)
				{
					// remove the old container
					if (this.propertiesContainer != null)
						this.Controls.Remove(this.propertiesContainer);

					// replace the container
					this.propertiesContainer = value;

					// prepare the new container
					if (this.propertiesContainer != null)
					{
						this.propertiesContainer.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
						// Height leaves room for the action panel only while the link is shown,
						// e.g. a 400-pixel control with a 40-pixel panel gives a 360-pixel
						// container.
						this.propertiesContainer.Bounds = new Rectangle(0, 0, this.Width, this.Height - (ShowActionLink ? this.uxActionPanel.Height : 0));

						// add the container as a control
						this.Controls.Add(this.propertiesContainer);
					}
				}
			}
		}

		bool IPropertiesViewer.ContainsFocus
		{
			get { return this.ContainsFocus; }
		}
		#endregion

		#region Private properties
		/// <summary>
		/// Toggling resizes the container so it and the action panel always share the control's
		/// height.
		/// </summary>
		private bool ShowActionLink
		{
			get
			{
				return this.actionLinkVisible;
			}
			set
			{
				if (this.actionLinkVisible != value)
				{
					this.actionLinkVisible = value;
					this.uxActionPanel.Visible = this.actionLinkVisible;
					this.PropertiesContainer.Height = this.Height - (this.actionLinkVisible ? this.uxActionPanel.Height : 0);
				}
			}
		}

		/// <summary>
		/// The setter detaches the old supporter's handlers before swapping, so a stale supporter
		/// cannot change the link afterwards; setting null hides the panel.
		/// </summary>
		private ISupportActionLinks ActionLinkSupporter
		{
			get
			{
				return this.actionLinkSupporter;
			}
			set
			{
				if (this.actionLinkSupporter != value)
				{
					if (this.actionLinkSupporter != null)
					{
						this.uxAction.Image = null;

						this.uxAction.Enabled = false;
						this.actionLinkSupporter.LinkTextChanged -= new EventHandler<EventArgs<string>>(ActionLinkSupporter_LinkTextChanged);
						this.actionLinkSupporter.EnableLinkChanged -= new EventHandler<EventArgs<string>>(ActionLinkSupporter_EnableLinkChanged);
						this.actionLinkSupporter.ShowLinkChanged -= new EventHandler<EventArgs<string>>(ActionLinkSupporter_ShowLinkChanged);
					}

					this.actionLinkSupporter = value;

					if (this.ActionLinkSupporter != null)
					{
						// Reads Links[0], so a supporter must provide at least one link.
						this.uxAction.Text = this.actionLinkSupporter.GetLinkText(this.actionLinkSupporter.Links[0]);
						this.uxAction.Image = this.actionLinkSupporter.GetLinkImage(this.actionLinkSupporter.Links[0]);
						this.uxAction.Enabled = this.actionLinkSupporter.ShouldEnableLink(this.actionLinkSupporter.Links[0]);
						this.ShowActionLink = this.actionLinkSupporter.ShouldShowLink(this.actionLinkSupporter.Links[0]);

						this.actionLinkSupporter.LinkTextChanged += new EventHandler<EventArgs<string>>(ActionLinkSupporter_LinkTextChanged);
						this.actionLinkSupporter.EnableLinkChanged += new EventHandler<EventArgs<string>>(ActionLinkSupporter_EnableLinkChanged);
						this.actionLinkSupporter.ShowLinkChanged += new EventHandler<EventArgs<string>>(ActionLinkSupporter_ShowLinkChanged);
					}
					else
					{
						this.ShowActionLink = false;
					}
				}
			}
		}
		#endregion

		#region IPropertiesViewer Members
		/// <summary>
		/// The next category selection for an activity with this SafeName is cancelled once; see
		/// HandlePropertiesContainerSelectingCategoryEvent.
		/// </summary>
		public void NotifyActivatingNewActivity(string activityName)
		{
			this.expectedActivitySafeName = activityName;
		}

        public void SelectNextProperty()
        {
            if (this.propertiesContainer != null)
            {
                this.propertiesContainer.SelectNextProperty();
            }
        }

        public void SelectProperty(string propertyName)
        {
            // Brings the tool window forward if it is not active or is hidden, so the selected
            // property becomes visible.
            if(!DUIManager.Instance.Form.IsActive(this) || DUIManager.Instance.Form.GetToolWindowState(this) == ToolWindowState.Hidden)
                DUIManager.Instance.Form.Activate(this);

            if (this.propertiesContainer != null)
            {
                this.propertiesContainer.SelectProperty(propertyName);
            }
        }

        /// <summary>
        /// Does nothing for a property without a panel, and calls ShowPanel or HidePanel only when
        /// the visibility actually changes.
        /// </summary>
        public void ShowProperty(string propertyName, bool show)
        {
            PropertyEditPanel panel = this.propertiesContainer.GetProperty(propertyName);
            if (panel != null)
            {
                bool currentlyVisible = this.propertiesContainer.IsPanelVisible(panel);
                if (show)
                {
                    if (!currentlyVisible)
                    {
                        this.propertiesContainer.ShowPanel(panel);
                    }
                }
                else
                {
                    if (currentlyVisible)
                    {
                        this.propertiesContainer.HidePanel(panel);
                    }
                }
            }
        }

        public void SaveCurrentValue()
        {
            this.propertiesContainer.SaveCurrentValue();
        }
		public void SaveProperty(string propertyName)
		{
			this.propertiesContainer.Save(propertyName);
		}
        /// <summary>
        /// Both persistence calls hand the XML stream to the container and do nothing while no
        /// container is set.
        /// </summary>
        public void Save(XmlWriter writer)
        {
            if (this.propertiesContainer != null)
            {
                this.propertiesContainer.Save(writer);
            }
        }

        public void Load(XmlReader reader)
        {
            if (this.propertiesContainer != null)
            {
                this.propertiesContainer.Load(reader);
            }
        }

		/// <summary>
		/// Works only when the default property's editor exists and is enabled. Order: activate the
		/// window, switch to the panel's category when categorized, show and select the panel,
		/// focus it, then start editing.
		/// </summary>
		public void EditDefaultProperty()
		{
			if (this.propertiesContainer.SelectedObject != null)
			{
				PropertyEditPanel panel = this.propertiesContainer.GetDefaultProperty();

                if (panel != null && panel.EditControl != null && panel.EditControl.Control.Enabled)
				{
					DUIManager.Instance.Form.Activate(this);

					if (CategorizeProperties)
					{
						this.propertiesContainer.ActiveCategory = panel.Category;
					}

					((EditPanelContainer)this.propertiesContainer).ShowPanel(panel);
					this.propertiesContainer.SelectedProperty = panel;
					this.propertiesContainer.SelectedProperty.Focus();

					panel.EditControl.EditProperty();
				}
			}
		}

		/// <summary>
		/// Unlike EditDefaultProperty, this activates the manager's PropertiesViewer only when it
		/// is not already active, and it does not change category.
		/// </summary>
		public void EditSelectedProperty()
		{
			if (this.propertiesContainer.SelectedObject != null)
			{
				PropertyEditPanel panel = this.propertiesContainer.SelectedProperty;

				if (panel != null && panel.EditControl != null && panel.EditControl.Control.Enabled)
				{
					if (!DUIManager.Instance.Form.IsActive(DUIManager.Instance.PropertiesViewer))
						DUIManager.Instance.Form.Activate(DUIManager.Instance.PropertiesViewer);

					this.propertiesContainer.SelectedProperty.Focus();

					panel.EditControl.EditProperty();
				}
			}
		}

		/// <summary>
		/// Works in three cases: no workflow control (a message depending on open documents and the
		/// flowchart setting), no focused activity (a message and an empty selection), or a focused
		/// activity (shown, with its remembered category and validation markers).
		/// </summary>
		public void UpdateSelectedObject()
		{
			bool showActionLink = false;

			// While suspended, only the flag is set, yet the action-link supporter is still
			// cleared below, so the panel stays hidden until the deferred update runs.
			if (this.suspendSelectedObjectUpdates > 0)
			{
				this.selectedObjectNeedsUpdate = true;
			}
			else
			{
				IWorkflowUIControl control = DUIManager.Instance.SelectedWorkflowUIControl;

				if (control == null)
				{
					if (DUIManager.Instance.WorkflowDocuments.Count > 0)
						this.propertiesContainer.DefaultMessage = WFSettings.Current.EnableFlowcharts ? Resources.Properties_NoWorkflowSelected2 : Resources.Properties_NoWorkflowSelected;
					else
						this.propertiesContainer.DefaultMessage = WFSettings.Current.EnableFlowcharts ? Resources.Properties_NoWorkflowOpen2 : Resources.Properties_NoWorkflowOpen;

					this.propertiesContainer.SelectedObject = null;
				}
				else if (control.WorkflowUI != null && control.WorkflowUI.SelectionManager != null)
				{
					if (control.WorkflowUI.SelectionManager.SelectionFocus == null)
					{
						this.propertiesContainer.DefaultMessage = Resources.Properties_NoActivitySelected;
						this.propertiesContainer.SelectedObject = null;
						this.propertiesContainer.SelectedObjectName = string.Empty;
					}
					else
					{
						IActivityUI selectionFocus = control.WorkflowUI.SelectionManager.SelectionFocus;

						this.propertiesContainer.SelectedObject = selectionFocus.Activity;
						this.propertiesContainer.SelectedObjectName = selectionFocus.Activity.DisplayName;
						// Restores the category this activity UI last recorded as selected.
						if (selectionFocus is IActivityUI902)
						{
							this.propertiesContainer.SelectedCategory = ((IActivityUI902)selectionFocus).SelectedPropertyCategory;
						}

						UpdatePropertyValidationIndicators();
					}

					// The action link comes from the root activity UI whichever activity has
					// focus, so it is reassigned on every update.
					if (control.WorkflowUI.RootActivityUI is ISupportActionLinks)
					{
						showActionLink = true;
						this.ActionLinkSupporter = (ISupportActionLinks)control.WorkflowUI.RootActivityUI;
					}
				}
			}

			if (showActionLink == false)
				this.ActionLinkSupporter = null;
		}

		/// <summary>
		/// Calls nest: with Suspend twice, any update request only sets the flag; the first Resume
		/// leaves the counter at 1, and the second brings it to 0 and runs UpdateSelectedObject.
		/// </summary>
		public void SuspendPropertyValueUpdates()
		{
			this.propertiesContainer.SuspendPropertyValueUpdates();
			this.suspendSelectedObjectUpdates++;
		}

		public void ResumePropertyValueUpdates()
		{
			this.propertiesContainer.ResumePropertyValueUpdates();
			this.suspendSelectedObjectUpdates--;

			if (this.suspendSelectedObjectUpdates == 0 && this.selectedObjectNeedsUpdate == true)
				UpdateSelectedObject();
		}
		#endregion

		#region ISupportEditMenu Members
		/// <summary>
		/// Every edit-menu query and command looks up its target through GetEditMenuSupporter at
		/// call time; with no target, queries return false and commands do nothing.
		/// </summary>
		public bool CanUndo()
		{
			ISupportEditMenu supporter = GetEditMenuSupporter();

			return supporter != null ? supporter.CanUndo() : false;
		}
		public bool CanRedo()
		{
			ISupportEditMenu supporter = GetEditMenuSupporter();

			return supporter != null ? supporter.CanRedo() : false;
		}

		public bool CanCut()
		{
			ISupportEditMenu supporter = GetEditMenuSupporter();

			return supporter != null ? supporter.CanCut() : false;
		}
		public bool CanCopy()
		{
			ISupportEditMenu supporter = GetEditMenuSupporter();

			return supporter != null ? supporter.CanCopy() : false;
		}
		public bool CanPaste()
		{
			ISupportEditMenu supporter = GetEditMenuSupporter();

			return supporter != null ? supporter.CanPaste() : false;
		}
		public bool CanDelete()
		{
			ISupportEditMenu supporter = GetEditMenuSupporter();

			return supporter != null ? supporter.CanDelete() : false;
		}
		public bool CanSelectAll()
		{
			ISupportEditMenu supporter = GetEditMenuSupporter();

			return supporter != null ? supporter.CanSelectAll() : false;
		}

		public void Undo()
		{
			ISupportEditMenu supporter = GetEditMenuSupporter();

			if (supporter != null)
				supporter.Undo();
		}
		public void Redo()
		{
			ISupportEditMenu supporter = GetEditMenuSupporter();

			if (supporter != null)
				supporter.Redo();
		}

		public void Cut()
		{
			ISupportEditMenu supporter = GetEditMenuSupporter();

			if (supporter != null)
				supporter.Cut();
		}
		public void Copy()
		{
			ISupportEditMenu supporter = GetEditMenuSupporter();

			if (supporter != null)
				supporter.Copy();
		}
		public void Paste()
		{
			ISupportEditMenu supporter = GetEditMenuSupporter();

			if (supporter != null)
				supporter.Paste();
		}
		public void Delete()
		{
			ISupportEditMenu supporter = GetEditMenuSupporter();

			if (supporter != null)
				supporter.Delete();
		}
        public void SelectAll()
        {
            ISupportEditMenu supporter = GetEditMenuSupporter();

            if (supporter != null)
                supporter.SelectAll();
        }

        #endregion

        #region IWorkflowNotifyTarget Members
        /// <summary>
        /// Added, moved and removed activities all refresh every editor's context, but only while
        /// an object is shown.
        /// </summary>
        void IWorkflowNotifyTarget.OnActivityAdded(IWorkflow workflow, IActivityProxyEx activity)
		{
			if (this.PropertiesContainer.SelectedObject != null)
			{
				foreach (PropertyEditPanel panel in this.PropertiesContainer.GetProperties())
				{
					if (panel != null && panel.EditControl != null)
					{
						panel.EditControl.RefreshContext();
					}
				}
			}
		}

		void IWorkflowNotifyTarget.OnActivityMoved(IWorkflow workflow, IActivityProxyEx activity, ICompositeActivityProxyEx previousParent, int previousIndex)
		{
			if (this.PropertiesContainer.SelectedObject != null)
			{
				foreach (PropertyEditPanel panel in this.PropertiesContainer.GetProperties())
				{
					if (panel != null && panel.EditControl != null)
					{
						panel.EditControl.RefreshContext();
					}
				}
			}
		}

		void IWorkflowNotifyTarget.OnActivityRemoved(IWorkflow workflow, IActivityProxyEx activity, ICompositeActivityProxyEx previousParent, int previousIndex)
		{
			if (this.PropertiesContainer.SelectedObject != null)
			{
				foreach (PropertyEditPanel panel in this.PropertiesContainer.GetProperties())
				{
					if (panel != null && panel.EditControl != null)
					{
						panel.EditControl.RefreshContext();
					}
				}
			}
		}

		/// <summary>
		/// Copied activities cause no change to the view.
		/// </summary>
		void IWorkflowNotifyTarget.OnActivityCopied(IWorkflow workflow, IActivityProxyEx source, IActivityProxyEx copy)
		{
		}

		/// <summary>
		/// Notifications may arrive on another thread; Invoke runs this same method on the UI
		/// thread and blocks until it has finished there, and that call takes the else branch.
		/// </summary>
		void IWorkflowNotifyTarget.OnActivityUpdated(IWorkflow workflow, IActivityProxyEx activity, string reason)
		{
			if (this.InvokeRequired == true)
			{
				// the notification can happen on a different thread, switch to UI thread if necessary
				if (this.onActivityUpdatedCallback == null)
					this.onActivityUpdatedCallback = new OnActivityUpdatedCallback(((IWorkflowNotifyTarget)this).OnActivityUpdated);

				// execute the same code, but on the UI thread
				this.Invoke(this.onActivityUpdatedCallback, new object[] { workflow, activity, reason });
			}
			else
			{
				// check if the property view should be updated
				if (activity == this.PropertiesContainer.SelectedObject)
				{
					// The reason carries the property name after the prefix, e.g. "BindingChanged:
					// Url" gives Substring(15) = " Url", trimmed to "Url".
					if (reason.StartsWith("BindingChanged:"))
					{
						string propertyName = reason.Substring("BindingChanged:".Length).Trim();

						// update the value editor to reflect changes from outside the editor
						this.PropertiesContainer.UpdatePropertyValue(propertyName);
					}
					else if (reason == "ValidationErrorAdded" || reason == "ValidationErrorsAdded" || reason == "ValidationErrorRemoved")
					{
						UpdatePropertyValidationIndicators();
					}
					else if (this.ContainsProperty(activity, reason))
					{
						object value = activity.GetProperty(reason);

						// update the value editor to reflect changes from outside the editor
						this.PropertiesContainer.UpdatePropertyValue(reason, value);
					}

					// Runs in addition to the branches above, so a name change also updates the
					// header text.
					if (reason == "Name" || reason == "DisplayName")
					{
						this.PropertiesContainer.SelectedObjectName = activity.DisplayName;
					}
				}

				// These reasons count for any activity, not only the selected one, and refresh the
				// editor contexts of every shown property except DisplayName and Description.
				if (reason == "SafeName" || reason == "Enabled" || reason == "ProvidedTokensChanged")
				{
					if (this.PropertiesContainer.SelectedObject != null)
					{
						foreach (PropertyEditPanel panel in this.PropertiesContainer.GetProperties())
						{
							string propertyName = panel.PropertyInfo.Name;
							if (panel != null && panel.EditControl != null &&
								propertyName != "DisplayName" && propertyName != "Description")
							{
								panel.EditControl.RefreshContext();
							}
						}
					}
				}
			}
		}
		#endregion

		/// <summary>
		/// ActivityProxyBase answers directly; other proxies fall back to a linear search of
		/// GetPropertyNames. Derived viewers may override this.
		/// </summary>
		protected virtual bool ContainsProperty(IActivityProxyEx proxy, string property)
		{
			if (proxy is ActivityProxyBase)
				return ((ActivityProxyBase)proxy).ContainsProperty(property);
			else
			{
				return proxy.GetPropertyNames().Contains(property);
			}
		}

		/// <summary>
		/// Opens the "Properties Pane" topic and marks the request handled before the base class
		/// sees it.
		/// </summary>
		protected override void OnHelpRequested(HelpEventArgs hevent)
		{
			LfHelpProvider.ShowHelp(this, HelpNavigator.Topic, "Properties Pane", true, HelpEventSource.NormalHelp);
			hevent.Handled = true;

			base.OnHelpRequested(hevent);
		}

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);

            // With a parent and themed colors, the control undocks and is inset by one pixel per
            // side, e.g. a 300x500 client area gives bounds (1,1,298,498), anchored so it follows
            // resizing.
            if (Parent != null && !Obnevio.UI.Theme.UseSafeWindowsColors)
            {
                this.Dock = DockStyle.None;
                this.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                this.Bounds = new System.Drawing.Rectangle(1, 1, Parent.ClientSize.Width - 2, Parent.ClientSize.Height - 2);
            }
        }

		/// <summary>
		/// Order of preference: the selected property's editor, then the focused control (both only
		/// while a property is selected), then the workflow UI of the selected control.
		/// </summary>
		private ISupportEditMenu GetEditMenuSupporter()
		{
			if (this.PropertiesContainer.SelectedProperty != null)
			{
				if (this.PropertiesContainer.SelectedProperty.EditControl is ISupportEditMenu)
					return (ISupportEditMenu)this.PropertiesContainer.SelectedProperty.EditControl;
				
                Control focus = this.FindFocus();
                if (focus is ISupportEditMenu)
                    return (ISupportEditMenu)focus;
			}

			if (DUIManager.Instance.SelectedWorkflowUIControl != null)
				return DUIManager.Instance.SelectedWorkflowUIControl.WorkflowUI as ISupportEditMenu;

			return null;
		}

		/// <summary>
		/// For each panel, collects the activity's validation errors whose PropertyName matches the
		/// panel's property and keeps each one's warning flag; e.g. two errors for "Url" give the
		/// Url panel two entries. Read-only panels instead get their external errors cleared.
		/// </summary>
		private void UpdatePropertyValidationIndicators()
		{
			if (propertiesContainer.SelectedObject is IActivityProxyEx)
			{
				IActivityProxyEx activityProxy = (IActivityProxyEx)propertiesContainer.SelectedObject;
				foreach (PropertyEditPanel panel in propertiesContainer.GetProperties())
				{
					if (panel.EditControl.ReadOnly)
					{
						panel.ExternalErrors = string.Empty;
						continue;
					}

					List<LFValidationError> collectedErrors = new List<LFValidationError>();
					// loop through the errors and find matches between context property and the notification property
					foreach (System.Workflow.ComponentModel.Compiler.ValidationError error in activityProxy.ValidationErrors)
					{
						if (error.PropertyName == panel.PropertyInfo.Name)
						{
							collectedErrors.Add(new LFValidationError(error.ErrorText, error.IsWarning));
						}
					}

					panel.ExternalErrorsEx = collectedErrors;
				}
			}
		}

		private void ValidationErrors_ContentsChanged(object sender, EventArgs e)
		{
			// update isInvalid based on any validation errors for the property
			UpdatePropertyValidationIndicators();
		}

		#region Event handlers
		/// <summary>
		/// The old control is unhooked before the new one is hooked, and only then is the selection
		/// re-read.
		/// </summary>
		private void DUIManager_SelectedWorkflowUIControlChanged(object sender, ChangedEventArgs<IWorkflowUIControl> e)
		{
			UnsubscribeWorkflowUIControl(e.OldValue);
			SubscribeWorkflowUIControl(e.NewValue);

			UpdateSelectedObject();
		}

		/// <summary>
		/// Same order as above, for a workflow UI swapped inside the same control.
		/// </summary>
		private void SelectedWorkflowUIControl_WorkflowUIChanged(object sender, ChangedEventArgs<IWorkflowUI> e)
		{
			UnsubscribeWorkflowUI(e.OldValue);
			SubscribeWorkflowUI(e.NewValue);

			UpdateSelectedObject();
		}

		private void WorkflowUI_SelectionFocusChanged(object sender, EventArgs e)
		{
			UpdateSelectedObject();
		}

		/// <summary>
		/// Applies only to activity proxies; when the workflow UI has no activity UI for the
		/// object, e.IsReadOnly keeps the container's value.
		/// </summary>
		private void PropertiesContainer_QueryPropertyReadOnly(object sender, PropertyEditPanelContainer.QueryPropertyReadOnlyEventArgs e)
		{
			if (!(this.PropertiesContainer.SelectedObject is IActivityProxyEx))
				return;

			ServiceContainer propertyContainerServices = (ServiceContainer)this.PropertiesContainer.ServiceProvider;
			if (propertyContainerServices.Parent is IWorkflowUI)
			{
				IActivityUI proxyUi = ((IWorkflowUI)propertyContainerServices.Parent).GetActivityUI((IActivityProxyEx)this.PropertiesContainer.SelectedObject);
				if (proxyUi != null)
				{
					e.IsReadOnly = proxyUi.ReadOnly;
				}
			}
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Also watches the root's PropertyChanged for ProfileCollection changes and applies
		/// ProfileId visibility at once.
		/// </summary>
		private void SubscribeWorkflowUIControl(IWorkflowUIControl control)
		{
			if (control != null)
			{
				control.WorkflowUIChanged += new EventHandler<ChangedEventArgs<IWorkflowUI>>(SelectedWorkflowUIControl_WorkflowUIChanged);
				SubscribeWorkflowUI(control.WorkflowUI);
				if (control.Workflow != null &&
					control.Workflow.RootActivity is LfSequentialWorkflowProxyBase)
				{
					control.Workflow.RootActivity.PropertyChanged += new EventHandler<PropertyChangedEventArgs>(RootActivity_PropertyChanged);
					UpdateProfileIdPropertyVisibility((LfSequentialWorkflowProxyBase)control.Workflow.RootActivity, true);
				}
			}
		}

		/// <summary>
		/// Passing null to UpdateProfileIdPropertyVisibility removes the ProfileId override, so it
		/// does not carry over to the next workflow.
		/// </summary>
		private void UnsubscribeWorkflowUIControl(IWorkflowUIControl control)
		{
			if (control != null)
			{
				control.WorkflowUIChanged -= new EventHandler<ChangedEventArgs<IWorkflowUI>>(SelectedWorkflowUIControl_WorkflowUIChanged);
				UnsubscribeWorkflowUI(control.WorkflowUI);
				if (control.Workflow != null &&
					control.Workflow.RootActivity is LfSequentialWorkflowProxyBase)
				{
					control.Workflow.RootActivity.PropertyChanged -= new EventHandler<PropertyChangedEventArgs>(RootActivity_PropertyChanged);
					UpdateProfileIdPropertyVisibility(null, true);
				}
			}
		}

		/// <summary>
		/// Registers this viewer as an IWorkflowNotifyTarget of the workflow. The service Parent is
		/// set even when workflowUI is null, so read-only lookups always follow the current UI.
		/// </summary>
		private void SubscribeWorkflowUI(IWorkflowUI workflowUI)
		{
			if (workflowUI != null)
			{
				workflowUI.Workflow.SubscribeToNotifications(this);

				if (workflowUI.SelectionManager != null)
				{
					workflowUI.SelectionManager.SelectionFocusChanged += new EventHandler(WorkflowUI_SelectionFocusChanged);
				}
			}

			((ServiceContainer)this.PropertiesContainer.ServiceProvider).Parent = workflowUI;
		}

		/// <summary>
		/// Clears the service Parent; the handlers above subscribe the new UI right after, so
		/// Parent ends up as the new UI.
		/// </summary>
		private void UnsubscribeWorkflowUI(IWorkflowUI workflowUI)
		{
			if (workflowUI != null)
			{
				workflowUI.Workflow.UnsubscribeFromNotifications(this);

				if (workflowUI.SelectionManager != null)
				{
					workflowUI.SelectionManager.SelectionFocusChanged -= new EventHandler(WorkflowUI_SelectionFocusChanged);
				}
			}

			((ServiceContainer)this.PropertiesContainer.ServiceProvider).Parent = null;
		}

		/// <summary>
		/// ProfileId is hidden only when there is exactly one profile and the flag is off; counts
		/// of 0 or 2 show it. Without updateCurrentPropertyState, only the override entry changes
		/// and the shown panel is left as is.
		/// </summary>
		private void UpdateProfileIdPropertyVisibility(LfSequentialWorkflowProxyBase rootActivity, bool updateCurrentPropertyState)
		{
			if (rootActivity != null &&
				rootActivity.ProfileCollection != null)
			{
				bool showProfileId = rootActivity.ProfileCollection.Count != 1 || this.ShowConnectionProfileProperties;
				this.PropertyVisibleOverrides["ProfileId"] = showProfileId;
				if (updateCurrentPropertyState)
				{
					ShowProperty("ProfileId", showProfileId);
				}
			}
			else
			{
				this.PropertyVisibleOverrides.Remove("ProfileId");
			}
		}

		/// <summary>
		/// The sender is cast directly, since this handler is attached only to
		/// LfSequentialWorkflowProxyBase roots.
		/// </summary>
		private void RootActivity_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "ProfileCollection")
			{
				UpdateProfileIdPropertyVisibility((LfSequentialWorkflowProxyBase)sender, false);
			}
		}

		/// <summary>
		/// Clicks go to the supporter's first link.
		/// </summary>
		private void uxAction_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			if (this.ActionLinkSupporter != null)
			{
				this.ActionLinkSupporter.HandleLinkClicked(this.ActionLinkSupporter.Links[0]);
			}
		}

		/// <summary>
		/// The three supporter handlers ignore the event data and re-read Links[0]'s state.
		/// </summary>
		private void ActionLinkSupporter_ShowLinkChanged(object sender, EventArgs<string> e)
		{
			if (this.ActionLinkSupporter != null)
			{
				this.ShowActionLink = this.ActionLinkSupporter.ShouldShowLink(this.ActionLinkSupporter.Links[0]);
			}
		}

		private void ActionLinkSupporter_LinkTextChanged(object sender, EventArgs<string> e)
		{
			if (this.ActionLinkSupporter != null)
			{
				this.uxAction.Text = this.ActionLinkSupporter.GetLinkText(this.ActionLinkSupporter.Links[0]);
			}
		}

		private void ActionLinkSupporter_EnableLinkChanged(object sender, EventArgs<string> e)
		{
			if (this.ActionLinkSupporter != null)
			{
				this.uxAction.Enabled = this.ActionLinkSupporter.ShouldEnableLink(this.ActionLinkSupporter.Links[0]);
			}
		}

		/// <summary>
		/// Hook into the control's PropertyValueChanged event so we can record the property change as a tracked command
		/// </summary>
		private void HandleContainerPropertyValueChanged(object sender, PropertyValueChangedEventArgs e)
		{
			// Any exception while recording is caught and discarded, so it does not propagate into
			// the container's value-change event.
			try
			{
				// get access to the control in a safe manner
				IWorkflowUIControl workflowUIControl = DUIManager.Instance.SelectedWorkflowUIControl;

				// The command type gets a ".ReadOnly" suffix for read-only controls, e.g.
				// "WorkflowUI.PropertyChanged.ReadOnly".
				if (workflowUIControl != null)
				{
					// set the command type
					string commandType = string.Format("WorkflowUI.PropertyChanged{0}", workflowUIControl.ReadOnly ? ".ReadOnly" : string.Empty);

					// set the activity type (the name of the activity - also used as category
					if (PropertiesContainer.SelectedObject is IActivityProxyEx)
					{
						IActivityProxyEx proxy = (IActivityProxyEx)PropertiesContainer.SelectedObject;
						Type proxyType = proxy.GetType();
						// The category is the proxy type's display name, falling back to the type
						// name.
						string commandCategory = Obnevio.AttributeHelper.GetDisplayName(proxyType, proxyType.Name);

						// The sub-id is the selected panel's title, or empty when no panel is
						// selected.
						string commandSubId = PropertiesContainer.SelectedProperty != null ? PropertiesContainer.SelectedProperty.Title : string.Empty;

						// record the command
						CommandTracker.RecordCommand(commandType, commandCategory, commandSubId);
					}
				}
			}
			catch
			{
				// eat it
			}
		}

		private void HandleSelectedContainerPropertyChanged(object sender, ChangedEventArgs<PropertyEditPanel> e)
		{
		}
		#endregion

		#region private classes
		#region PropertyPanelTitleBarRenderer
		/// <summary>
		/// Single shared renderer for the container's title bars. It caches gradient brushes keyed
		/// by bounds, colors and mode, and pens keyed by color and width, so repeated paints reuse
		/// the GDI objects.
		/// </summary>
		private class PropertyPanelTitleBarRenderer : WorkflowToolStripRenderer
		{
			private Dictionary<TitleBarRenderer.CachedBrush, Brush> cachedBrushes = new Dictionary<TitleBarRenderer.CachedBrush, Brush>();
			private Dictionary<TitleBarRenderer.CachedPen, Pen> cachedPens = new Dictionary<TitleBarRenderer.CachedPen, Pen>();

			/// <summary>
			/// Created on first access to Instance.
			/// </summary>
			private static PropertyPanelTitleBarRenderer instance = null;

		    private static ToolStripProfessionalRenderer renderer = new ToolStripProfessionalRenderer();

            private PropertyPanelTitleBarRenderer()
				: base()
			{
				// Title bars are drawn with square corners.
				this.RoundedEdges = false;
			}

			public static PropertyPanelTitleBarRenderer Instance
			{
				get
				{
					if (instance == null)
						instance = new PropertyPanelTitleBarRenderer();

					return instance;
				}
			}

			/// <summary>
			/// Releases every cached brush and pen.
			/// </summary>
			public void Dispose()
			{
				// clean up brushes
				foreach (Brush brush in cachedBrushes.Values)
					brush.Dispose();

				// clean up pens
				foreach (Pen pen in cachedPens.Values)
					pen.Dispose();
			}

			protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
			{
				// Requires the tool strip's Tag to be an ITitleBarRendererSupportable; the direct
				// cast throws otherwise.
				ITitleBarRendererSupportable supportable = (ITitleBarRendererSupportable)e.ToolStrip.Tag;
				Color realBackColor = supportable.BackColor;
				Color realGradientColor = supportable.GradientColor;
				LinearGradientMode realGradientMode = supportable.GradientMode;

				// Mirrors the gradient for right-to-left layout: horizontal gradients swap their
				// colors, diagonal ones swap direction, and vertical ones stay unchanged.
				if (e.ToolStrip.RightToLeft == System.Windows.Forms.RightToLeft.Yes)
				{
					// ignore cases where no gradient is showing
					switch (supportable.GradientMode)
					{
						case LinearGradientMode.Horizontal:
							realBackColor = supportable.GradientColor;
							realGradientColor = supportable.BackColor;
							break;
						case LinearGradientMode.ForwardDiagonal:
							realGradientMode = LinearGradientMode.BackwardDiagonal;
							break;
						case LinearGradientMode.BackwardDiagonal:
							realGradientMode = LinearGradientMode.ForwardDiagonal;
							break;
					}
				}

				// cache brushes
				TitleBarRenderer.CachedBrush cachedBrush = new TitleBarRenderer.CachedBrush(e.AffectedBounds, realBackColor, realGradientColor, realGradientMode);
				// Bounds are part of the key because a LinearGradientBrush is fixed to the
				// rectangle it was built for.
				if (!cachedBrushes.ContainsKey(cachedBrush))
				{
					cachedBrushes.Add(
						cachedBrush,
						new LinearGradientBrush(e.AffectedBounds, realBackColor, realGradientColor, realGradientMode));
				}

				e.Graphics.FillRectangle(cachedBrushes[cachedBrush], e.AffectedBounds);
			}

			protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
			{
				if (e.ToolStrip.Tag is ITitleBarRendererSupportable)
				{
					ITitleBarRendererSupportable supportable = (ITitleBarRendererSupportable)e.ToolStrip.Tag;

					if (supportable.BorderWidth > 0)
					{
						// Insets by half the pen width so the centred stroke stays inside the
						// bounds, e.g. width 2 on (0,0,100,20) draws (1,1,98,18).
						int x = e.AffectedBounds.X + supportable.BorderWidth / 2;
						int y = e.AffectedBounds.Y + supportable.BorderWidth / 2;
						int width = e.AffectedBounds.Width - supportable.BorderWidth;
						int height = e.AffectedBounds.Height - supportable.BorderWidth;

						TitleBarRenderer.CachedPen cachedPen = new TitleBarRenderer.CachedPen(supportable.BorderColor, supportable.BorderWidth);
						if (!cachedPens.ContainsKey(cachedPen))
						{
							cachedPens.Add(
								cachedPen,
								new Pen(supportable.BorderColor, supportable.BorderWidth));
						}

						e.Graphics.DrawRectangle(cachedPens[cachedPen], new Rectangle(x, y, width, height));
					}
				}
				else
				{
					base.OnRenderToolStripBorder(e);
				}
			}
		}
		#endregion

		/// <summary>
		/// Matches OnActivityUpdated's signature so it can be passed to Control.Invoke.
		/// </summary>
		private delegate void OnActivityUpdatedCallback(
			IWorkflow workflow,
			IActivityProxyEx activity,
			string reason
			);
		#endregion

		#region Windows Form Designer generated code

		/// <summary>
		/// Builds the action panel as a vertical, tab-ordered stack of uxActionsLabel, uxAction and
		/// uxAction2, taking layout from resources; only uxAction has a click handler.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DUIPropertiesViewer));
            this.uxAction = new Obnevio.UI.LfLinkLabel();
            this.uxActionsLabel = new System.Windows.Forms.Label();
            this.uxActionPanel = new Obnevio.UI.FlowPanel();
            this.uxAction2 = new Obnevio.UI.LfLinkLabel();
            this.uxActionPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxAction
            // 
            resources.ApplyResources(this.uxAction, "uxAction");
            this.uxAction.AutoEllipsis = true;
            this.uxAction.LookStupidLikeStandardLinkLabel = true;
            this.uxAction.Name = "uxAction";
            this.uxAction.SpaceClicksLink = false;
            this.uxAction.TabStop = true;
            this.uxAction.UseSystemPainting = true;
            this.uxAction.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.uxAction_LinkClicked);
            // 
            // uxActionsLabel
            // 
            resources.ApplyResources(this.uxActionsLabel, "uxActionsLabel");
            this.uxActionsLabel.AutoEllipsis = true;
            this.uxActionsLabel.Name = "uxActionsLabel";
            // 
            // uxActionPanel
            // 
            resources.ApplyResources(this.uxActionPanel, "uxActionPanel");
            this.uxActionPanel.ArrangeByTabOrder = true;
            this.uxActionPanel.AutoSizeHeight = true;
            this.uxActionPanel.Controls.Add(this.uxAction2);
            this.uxActionPanel.Controls.Add(this.uxAction);
            this.uxActionPanel.Controls.Add(this.uxActionsLabel);
            this.uxActionPanel.Name = "uxActionPanel";
            this.uxActionPanel.Orientation = System.Windows.Forms.Orientation.Vertical;
            // 
            // uxAction2
            // 
            resources.ApplyResources(this.uxAction2, "uxAction2");
            this.uxAction2.AutoEllipsis = true;
            this.uxAction2.LookStupidLikeStandardLinkLabel = true;
            this.uxAction2.Name = "uxAction2";
            this.uxAction2.SpaceClicksLink = false;
            this.uxAction2.TabStop = true;
            this.uxAction2.UseSystemPainting = true;
            // 
            // DUIPropertiesViewer
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.uxActionPanel);
            this.Name = "DUIPropertiesViewer";
            this.uxActionPanel.ResumeLayout(false);
            this.ResumeLayout(false);

		}
        #endregion


        /// <summary>
        /// The property pages currently displayed
        /// </summary>
        public ReadOnlyCollection<string> Categories
        {
            get
            {
                return this.PropertiesContainer.Categories;
            }
        }

        public string ActiveCategory
        {
            get
            {
                return this.PropertiesContainer.ActiveCategory;
            }
            set
            {
                this.propertiesContainer.ActiveCategory = value;
            }
        }

        /// <summary>
        /// Derived from the default header style; changing it swaps between category and continuous
        /// headers and forces the container to refresh its values.
        /// </summary>
        public bool CategorizeProperties
        {
            get
            {
                return this.PropertiesContainer.DefaultHeaderOptions.Style == EditPanelHeaderStyle.Category;
            }
            set
            {
                if (this.CategorizeProperties != value)
                {
                    this.PropertiesContainer.DefaultHeaderOptions =
                        new EditPanelHeaderAttribute(value ? EditPanelHeaderStyle.Category : EditPanelHeaderStyle.Continuous, false);

                    this.PropertiesContainer.UpdatePropertyValues(true);
                }
            }
        }


        /// <summary>
        /// Toggle categories based on the preferences set for the container
        /// </summary>
        public void ToggleCategory()
        {
            this.propertiesContainer.ToggleCategory();
        }
        /// <summary>
        /// Cancels a single category selection for the activity just activated, then clears the
        /// name so later selections proceed normally.
        /// </summary>
        private void HandlePropertiesContainerSelectingCategoryEvent(object sender, PropertyEditPanelContainer.SelectingCategoryArgs e)
        {
            if (!String.IsNullOrEmpty(this.expectedActivitySafeName) && e.SelectedObject is IActivityProxyEx)
            {
                if (((IActivityProxyEx)e.SelectedObject).SafeName == this.expectedActivitySafeName)
                {
                    e.Cancel = true;
                    this.expectedActivitySafeName = null;
                }
            }
        }
    }
}
