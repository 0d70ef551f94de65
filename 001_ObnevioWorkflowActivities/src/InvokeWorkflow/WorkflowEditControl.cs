using Obnevio.Collections;
using Obnevio.UI;
using Obnevio.UI.EditPanel;
using Obnevio.Workflow;
using Obnevio.Workflow.Actions;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Objects;
using Obnevio.Workflow.UI;
using Obnevio.Workflow.UI.Parameters;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Obnevio.Workflow.Activities.InvokeWorkflow
{
	public class WorkflowEditControl : EditPanelControlBase
	{
		private bool isLoading = false;
		private ParametersControl uxInputParameters;
		private ParametersControl uxOutputParameters;
		private BackgroundWorker parameterLoader;
		private LoaderInfo parameterLoaderInfo;
		private bool ignoreCurrentLoadResults;
		private bool contextHasChangedSinceLoadRequest;
		private string workflowServerAtTimeOfDataLoad;
		private System.ComponentModel.IContainer components = null;
		private Obnevio.UI.LfLinkLabel uxView;
		private Obnevio.UI.ComboBoxEx uxWorkflows;
		private System.Windows.Forms.Panel uxOutputContainer;
		private System.Windows.Forms.Label uxOutputLabel;
		private System.Windows.Forms.Label uxInputLabel;
		private Obnevio.UI.LfLinkLabel uxSynchronize;
		private System.Windows.Forms.SplitContainer uxContainer;
		private System.Windows.Forms.Panel uxInputContainer;
		private System.Windows.Forms.Label uxNoOutputParameters;
		private System.Windows.Forms.Label uxNoInputParameters;
	
		public WorkflowEditControl()
		{
			InitializeComponent();

			this.uxView.TabStop = true;

			//Fix display issue with Activity Limits functionality (Bug #203636 - SCR #149144)
			this.uxWorkflows.UseSCR149144Fix = true;

			this.uxInputParameters = new global::Obnevio.Workflow.UI.Parameters.ParametersControl();
			this.uxInputParameters.Dock = global::System.Windows.Forms.DockStyle.Fill;
			this.uxInputParameters.Purpose = ParametersControl.ConfigureWhat.InputArguments;
			this.uxInputParameters.ValueChanged += new System.EventHandler<ParametersControl.ValueChangedEventArgs>(this.InputParameters_ValueChanged);
			this.uxInputContainer.Controls.Add(this.uxInputParameters);

			this.uxOutputParameters = new global::Obnevio.Workflow.UI.Parameters.ParametersControl();
			this.uxOutputParameters.Dock = global::System.Windows.Forms.DockStyle.Fill;
			this.uxOutputParameters.Purpose = ParametersControl.ConfigureWhat.OutputArguments;
			this.uxOutputParameters.ValueChanged += new System.EventHandler<ParametersControl.ValueChangedEventArgs>(this.OutputParameters_ValueChanged);
			this.uxOutputParameters.ValidateName += OutputParameters_ValidateName;
			this.uxOutputContainer.Controls.Add(this.uxOutputParameters);

			this.parameterLoader = new global::System.ComponentModel.BackgroundWorker();
			this.parameterLoader.DoWork += new DoWorkEventHandler(this.ParameterLoader_DoWork);
			this.parameterLoader.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.ParameterLoader_RunWorkerCompleted);

			// The placeholder labels were added before the grids, so they are raised to stay
			// visible above the grid when shown.
			this.uxNoInputParameters.BringToFront();
			this.uxNoOutputParameters.BringToFront();
		}

		#region Properties

		public override ITypeDescriptorContext Context
		{
			get
			{
				return base.Context;
			}
			set
			{
				// The PropertyChanged handler moves from the old activity to the new one so only
				// the current activity can collapse the output panel.
				if (this.Context != value)
				{
					if (this.ContextActivity != null)
					{
						this.ContextActivity.PropertyChanged -= new EventHandler<Obnevio.Workflow.ComponentModel.PropertyChangedEventArgs>(this.SetParameterValuesEditControl_PropertyChanged);
					}
					base.Context = value;
					if (this.ContextActivity != null)
					{
						this.ContextActivity.PropertyChanged += new EventHandler<Obnevio.Workflow.ComponentModel.PropertyChangedEventArgs>(this.SetParameterValuesEditControl_PropertyChanged);
					}
				}
			}
		}

		private void SetParameterValuesEditControl_PropertyChanged(object sender, Obnevio.Workflow.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "IsSynchronous")
			{
				// Outputs are hidden for asynchronous invocation.
				this.uxContainer.Panel2Collapsed = this.ContextActivity.SyncMode == SyncModeOptions.Asynchronous;
			}
		}

		#endregion Properties

		public override void RefreshContext()
		{
			base.RefreshContext();

			InvokeServerOptions workflowServerName = this.Context != null ? this.ContextActivity.WorkflowServerName : null;
			string workflowServerAtTimeOfPanelLoad = workflowServerName != null
				? (workflowServerName.UseCurrentServer)
					? this.ContextActivity.CurrentWorkflowServer
					: workflowServerName.SpecificServerName
				: null;

			// An empty recorded server or a different current server marks the list as not loaded,
			// so the combo fetches it again the next time it opens.
			if (string.IsNullOrEmpty(this.workflowServerAtTimeOfDataLoad) || this.workflowServerAtTimeOfDataLoad != workflowServerAtTimeOfPanelLoad)
			{
				this.uxWorkflows.IsDataLoaded = false;
			}

			this.uxInputParameters.ContextActivity = this.ContextActivity;
		}

		private InvokeWorkflowActivityProxy ContextActivity
		{
			get
			{
				return (this.Context != null && this.Context.Instance is Obnevio.Workflow.ComponentModel.IActivityProxyEx)
					? ((InvokeWorkflowActivityProxy)this.Context.Instance)
					: null;
			}
		}

		/// <summary>
		/// Unhooks the combo handler while selecting the item so the selection does not trigger a
		/// server reload. A workflow missing from the list is appended so the stored value still
		/// shows.
		/// </summary>
		public override void Load()
		{
			// Don't call Save in here because it will cause extraneous "ValueChanged" notifications to the model.
			this.isLoading = true;
			this.uxWorkflows.ValueChanged -= this.HandleSelectedWorkflowIndexChanged;
			try
			{
				InvokeWorkflowReference workflow = (InvokeWorkflowReference)this.Value;

				// Update display
				uxView.Enabled = workflow != null;

				if (workflow == null)
				{
					this.uxWorkflows.SelectedItem = null;
				}
				else
				{
					bool found = false;
					foreach (InvokeWorkflowReference item in uxWorkflows.Items)
					{
						if (workflow.WorkflowName == item.WorkflowName)
						{
							found = true;
							this.uxWorkflows.SelectedItem = item;
							break;
						}
					}
					if (!found)
					{
						this.uxWorkflows.SelectedIndex = uxWorkflows.Items.Add(workflow);
					}
				}

				LoadParameters(workflow != null ? workflow.Parameters : null);
			}
			finally
			{
				this.isLoading = false;
				this.uxWorkflows.ValueChanged += this.HandleSelectedWorkflowIndexChanged;
			}
		}

		/// <summary>
		/// Parameters compare through IEquatable when the first one implements it, otherwise
		/// through Equals. Two nulls are equal; exactly one null is not.
		/// </summary>
		private static bool ParameterEquals(IWorkflowParameter first, IWorkflowParameter second)
		{
			// Saving and then loading the parameters from the server causes
			// the parameter.SourceNames collection to be changed which means that
			// the parameters could compare as not equals when comparing them before and after
			if (first == null && second == null)
			{
				return true;
			}
			if (first is IEquatable<IWorkflowParameter> && second != null)
			{
				return ((IEquatable<IWorkflowParameter>)first).Equals(second);
			}
			if (first != null && second != null)
			{
				return first.Equals(second);
			}
			return false;
		}

		/// <summary>
		/// Writes a new reference only when the workflow name or argument list actually differs, so
		/// repeated saves with unchanged fields leave the stored object untouched. Selecting
		/// nothing stores null.
		/// </summary>
		public override void Save()
		{
			if (this.isLoading)
			{
				// Side effect operations performed in HandleSelectedWorkflowIndexChanged during load
				// don't lead to notifications back to the model.
				return;
			}

			//SCR #98928. During a Load() operation, selecting a new workflow causes a "save" to be called and replaces
			//the published workflow object with a saved copy. This freezes the internal PublishedWorkflow
			//object in memory witih that information.  When the server object inspector later uses IsLatestPublishedWork flow
			//to find out if the cached proce def has the latest version of the workflow, it gets an old version and recaches
			//the PublishedWorkflow object with the old version, effectively reverting to the old version of the Workflow.
			//so only save if the fields have actually changed.

			var originalValue = (InvokeWorkflowReference)this.Value;
			var currentSelection = (InvokeWorkflowReference)uxWorkflows.SelectedItem;

			var arguments = new System.Collections.Generic.List<IWorkflowParameter>();

			arguments.AddRange(uxInputParameters.Parameters);
			arguments.AddRange(uxOutputParameters.Parameters);
		
			bool sameWorkflowName = (originalValue == null && currentSelection == null)
					|| (originalValue != null && currentSelection != null && originalValue.WorkflowName == currentSelection.WorkflowName);

			// When the original is null but something is selected, this is false, so the first
			// selection is always saved.
			bool sameArgumentList = (originalValue == null && currentSelection == null)
				|| (originalValue != null && arguments.HasSameContents(originalValue.Parameters, false, ParameterEquals));

			bool sameReference = sameWorkflowName && sameArgumentList;

			if (!sameReference)
			{
				InvokeWorkflowReference newInvokeWorkflowReference = null;

				if (currentSelection != null)
				{
					// Changing from new value or an existing workflow to a different item in the combo box drop-down
					newInvokeWorkflowReference = new InvokeWorkflowReference();
					newInvokeWorkflowReference.WorkflowName = currentSelection.WorkflowName;
					newInvokeWorkflowReference.WorkflowId = currentSelection.WorkflowId;
					// A new reference is created rather than the selected combo item being stored,
					// so the list item and the model never share an instance.
					newInvokeWorkflowReference.Parameters = arguments.AsReadOnly();
				}

				this.Value = newInvokeWorkflowReference;
			}
		}

		public override void EditProperty()
		{
			this.uxWorkflows.Focus();

			if (!this.ReadOnly)
			{
				this.uxWorkflows.DroppedDown = true;
			}
		}

		/// <summary>
		/// Cycles focus from the combo to the View link when it is enabled, then on to the next
		/// property.
		/// </summary>
		public override void EditValue()
		{
			// We'll forward the selected node along.
			if (this.uxWorkflows.ContainsFocus)
			{
				if (this.uxView.Enabled)
				{
					this.uxView.Focus();
				}
				else
				{
					this.SelectNextProperty();
				}
			}
			else if (this.uxView.ContainsFocus)
			{
				this.SelectNextProperty();
			}
			else
			{
				this.uxWorkflows.Focus();
			}
		}

		private void HandleViewClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			try
			{
				InvokeServerOptions serverOptions = this.ContextActivity.WorkflowServerName;
				string server = serverOptions.SpecificServerName;
				// An empty specific server name falls back to the current server just like
				// UseCurrentServer does; with neither set, the error is shown in the dialog.
				if (serverOptions.UseCurrentServer || string.IsNullOrEmpty(serverOptions.SpecificServerName))
				{
					server = this.ContextActivity.CurrentWorkflowServer;
					if (string.IsNullOrEmpty(server))
					{
						throw new System.InvalidOperationException(string.Format(ActivityWarnings.Validation_MustBeSpecified, Obnevio.Workflow.Resources.InvokeWorkflowActivity_WorkflowServer_Name.ToLowerInvariant()));
					}
				}
				
				using (WorkflowConnection connection = WorkflowConnection.CreateConnection(server, "Obnevio Workflow Designer 10.4"))
				{
					// Note: 
					// Due to the two user model, Owners can see workflows that are "secured" under Administration.  However, if they click the "view" button the
					// designer, they will get a message denying them permission to view it.
					// Since "View" is a read-only function, we've decided to allow it so that Administrators can edit workflows without giving Owner's additional rights.
					OpenWorkflowAction openWorkflow = new OpenWorkflowAction(ActivityActions.GetPublishedWorkflow(((InvokeWorkflowReference)this.Value).WorkflowName, connection));
					openWorkflow.Invoke();
				}
			}
			catch (Exception ex)
			{
				ShortErrorDialog.ShowDialog(ex, this);
			}
		}

		/// <summary>
		/// Values are kept only when the same workflow name is reselected; a different name, or a
		/// null on either side, reloads the parameters fresh. The load here is synchronous so Save
		/// below sees the new parameters.
		/// </summary>
		private void HandleSelectedWorkflowIndexChanged(object sender, System.EventArgs e)
		{
			if (!this.isLoading)
			{
				InvokeWorkflowReference workflow = (InvokeWorkflowReference)this.Value;
				InvokeWorkflowReference newWorkflow = (InvokeWorkflowReference)this.uxWorkflows.SelectedItem;

				bool doNotKeepValues = workflow == null // loading a "null" is like a fresh new load
					|| newWorkflow == null // we selected a "null" workflow from the list
					|| workflow.WorkflowName != newWorkflow.WorkflowName; //#98928 workflows are only the same if they have the same name, not Id

				this.LoadParametersFromServer(!doNotKeepValues, newWorkflow != null ? newWorkflow.WorkflowName : null, false);
			}

			this.Save();
		}

		private void HandleDelayLoadWorkflows(object sender, Obnevio.UI.ComboBoxEx.DelayLoadEventArgs e)
		{
			if (this.Context != null)
			{
				try
				{
					string server = this.ContextActivity.WorkflowServerName.SpecificServerName;

					if (this.ContextActivity.WorkflowServerName.UseCurrentServer || string.IsNullOrEmpty(server))
					{
						server = this.ContextActivity.CurrentWorkflowServer;
						if (string.IsNullOrEmpty(server))
						{
							throw new System.InvalidOperationException(string.Format(ActivityWarnings.Validation_MustBeSpecified, Obnevio.Workflow.Resources.InvokeWorkflowActivity_WorkflowServer_Name.ToLowerInvariant()));
						}
					}

					// Get the list of workflows.
					using (WorkflowConnection connection = WorkflowConnection.CreateConnection(server, null))
					{
						foreach (PublishedWorkflow item in connection.Database.GetPublishedWorkflows())
						{
							var invokeReference = new InvokeWorkflowReference(item);
							e.Add(invokeReference);

							// Set the selected item.
							if (this.Value is InvokeWorkflowReference && ((InvokeWorkflowReference)this.Value).WorkflowName == invokeReference.WorkflowName)
							{
								e.SelectedItem = invokeReference;
							}
						}
					}

					// Recorded only after a successful fetch; on failure the list is cleared and
					// the error rethrown to the combo, which shows it.
					this.workflowServerAtTimeOfDataLoad = server;
				}
				catch (Exception)
				{
					this.uxWorkflows.Items.Clear();
					throw;
				}
			}
		}
		
		#region Display State Code

		protected override void OnContextChanged()
		{
			base.OnContextChanged();

			// Index is preserved only while an activity is attached.
			this.uxInputParameters.PreserveIndex = ContextActivity != null;
			this.uxOutputParameters.PreserveIndex = ContextActivity != null;

			if (ContextActivity != null)
			{
				this.uxContainer.Panel2Collapsed = ContextActivity.SyncMode == SyncModeOptions.Asynchronous;
			}

			contextHasChangedSinceLoadRequest = true;
			this.RefreshContext();

			// #SCR103853 - If the object model needs to update the DataGridView contents, it will cause a
			// DataError event if an edit control is currently in edit mode. By calling CancelEditMenus prior to updating,
			// the DataGridView will not be in edit mode when it needs to update.
			this.uxInputParameters.CancelEditMenus();
			this.uxOutputParameters.CancelEditMenus();
		}

		protected override void OnReadOnlyChanged()
		{
			base.OnReadOnlyChanged();

			this.uxWorkflows.Enabled = !this.ReadOnly;
			this.uxSynchronize.Enabled = !this.ReadOnly;

			this.uxInputParameters.ReadOnly = this.ReadOnly;
			this.uxOutputParameters.ReadOnly = this.ReadOnly;
		}

		protected override void OnValueChanged(global::Obnevio.ComponentModel.PropertyValueChangedEventArgs e)
		{
			base.OnValueChanged(e);

			this.Load();
		}

		#endregion Display State Code

		#region Parameters

		private void LoadParameters(System.Collections.ObjectModel.ReadOnlyCollection<IWorkflowParameter> parameters)
		{
			if (parameters != null)
			{
				this.uxInputParameters.Parameters = parameters.ExtractInputParameters(includePlaceholders: true, includeEdgeCasePlaceholders: false);
				this.uxOutputParameters.Parameters = parameters.ExtractOutputParameters();

				// Don't reset the index when loading because that will lose your position within the grid if you click save and reload.
				this.uxInputParameters.PreserveIndex = true;
				this.uxOutputParameters.PreserveIndex = true;
			}
			else
			{
				// Both grids share one empty read-only collection, which cannot be modified
				// through either.
				var empty = new System.Collections.ObjectModel.ReadOnlyCollection<IWorkflowParameter>(new System.Collections.Generic.List<IWorkflowParameter>());
				this.uxInputParameters.Parameters = empty;
				this.uxOutputParameters.Parameters = empty;
			}

			// The placeholder labels sit in front of the grids, so they are shown only when a grid
			// has no visible rows.
			this.uxNoInputParameters.Visible = this.uxInputParameters.VisibleRowCount == 0;
			this.uxNoOutputParameters.Visible = this.uxOutputParameters.VisibleRowCount == 0;
		}

		/// <summary>
		/// Keeps entered values and runs in the background so the designer stays responsive.
		/// </summary>
		private void uxSynchronize_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			LoadParametersFromServer(true, null, true);
		}

		private void LoadParametersFromServer(bool keepValues, string workflowName = null, bool async = true)
		{
			var activity = this.ContextActivity; 
			if (activity != null)
			{
				// The server from which to retrieve the workflow:
				string server = activity.WorkflowServerName.SpecificServerName;
				// Unlike viewing, a missing server quietly skips the load.
				if (string.IsNullOrEmpty(server) ||
					activity.WorkflowServerName.UseCurrentServer)
				{
					server = activity.CurrentWorkflowServer;
					if (string.IsNullOrEmpty(server))
					{
						return;
					}
				}

				// A null name means the activity's stored workflow is refreshed; with none stored,
				// nothing is loaded.
				if (string.IsNullOrEmpty(workflowName))
				{
					var invokeReference = activity.Workflow;
					if (invokeReference == null)
					{
						return;
					}

					// The workflow name from which to retrieve the parameters.
					workflowName = invokeReference.WorkflowName;
				}

				if (async)
				{
					if (!this.parameterLoader.IsBusy)
					{
						// Both flags are cleared only when a new job actually starts;
						// OnContextChanged sets contextHasChangedSinceLoadRequest again if the
						// context moves while the job runs.
						this.contextHasChangedSinceLoadRequest = false;
						this.ignoreCurrentLoadResults = false;
						this.parameterLoaderInfo = new LoaderInfo(server, workflowName, keepValues);
						this.parameterLoader.RunWorkerAsync(this.parameterLoaderInfo);
					}
					else
					{
						// The worker cannot take a second job, so the running one is flagged
						// stale; its completion handler reissues the load instead of applying the
						// old result.
						this.ignoreCurrentLoadResults = true;
					}
				}
				else
				{
					try
					{
						this.Cursor = Cursors.WaitCursor;
						object result = GetParameters(server, workflowName);
						ProcessGetParametersResult(result, keepValues);
					}
					finally
					{
						this.Cursor = Cursors.Default;
					}
				}
			}
		}

		private void ParameterLoader_DoWork(object sender, DoWorkEventArgs e)
		{
			string server = ((LoaderInfo)e.Argument).Server;
			string workflowName = ((LoaderInfo)e.Argument).WorkflowName;

			e.Result = GetParameters(server, workflowName);
		}

		/// <summary>
		/// Returns either the parameter list or the caught exception, so the same result can travel
		/// through the BackgroundWorker and the synchronous path alike. A failure is never thrown
		/// to the caller.
		/// </summary>
		private object GetParameters(string server, string workflowName)
		{
			try
			{
				using (var connection = WorkflowConnection.CreateConnection(server, "Obnevio Workflow Designer 10.4"))
				{
					// Note: 
					// Due to the two user model, Owners can see workflows that are "secured" under Administration.  However, they will get
					// an error trying to get the parameter list of such workflows.  Since getting the parameter list of a workflow is read only,
					// we've decided to allow it so that Administrators can edit workflows without giving Owner's additional rights.
					PublishedWorkflow workflow = ActivityActions.GetPublishedWorkflow(workflowName, connection);
					return workflow.GetAllParameters();
				}
			}
			catch (Exception ex)
			{
				return ex;
			}
		}

		private class LoaderInfo
		{
			public LoaderInfo(string server, string workflowName, bool keepValues)
			{
				this.Server = server;
				this.WorkflowName = workflowName;
				this.KeepValues = keepValues;
			}

			public string Server { get; private set;}
			public string WorkflowName { get; private set; }
			public bool KeepValues { get; private set; }
		}

		/// <summary>
		/// Async loads are dropped when the context changed after the request, since the results
		/// belong to another activity. If a second request arrived while busy, the stale result is
		/// discarded and a fresh load starts with the first request's keepValues, picking up the
		/// current server and workflow.
		/// </summary>
		private void ParameterLoader_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			if (this.ContextActivity != null && !this.contextHasChangedSinceLoadRequest)
			{
				if (!this.ignoreCurrentLoadResults)
				{
					ProcessGetParametersResult(e.Result, this.parameterLoaderInfo.KeepValues);
				}
				else
				{
					LoadParametersFromServer(this.parameterLoaderInfo.KeepValues);
				}
			}
		}

		/// <summary>
		/// An exception result is shown in an error dialog, and any other result that is not a
		/// parameter list is ignored; in both cases the grids keep their current contents.
		/// </summary>
		private void ProcessGetParametersResult(object result, bool keepValues)
		{
			Exception exception = result as Exception;
			if (exception == null)
			{
				var paramters = result as System.Collections.Generic.IEnumerable<PublishedWorkflowParameter>;
				if (paramters != null)
				{
					ApplyParametersFromServer(paramters, keepValues);
				}
			}
			else
			{
				ShortErrorDialog.ShowDialog(exception, this);
			}
		}

		/// <summary>
		/// Rebuilds both grids from the server definitions. With keepValues, each definition is
		/// matched to an old parameter, first by the old parameter's first source name and then by
		/// the old token name appearing in the definition's source names; the first match wins.
		/// Inputs keep the old values, and outputs keep the old token name and tags, so a renamed
		/// output survives a refresh.
		/// </summary>
		private void ApplyParametersFromServer(System.Collections.Generic.IEnumerable<PublishedWorkflowParameter> parameterDefinitions, bool keepValues = false)
		{
			System.Collections.Generic.List<IWorkflowParameter> oldParameters = null;
			if (keepValues)
			{
				oldParameters = new System.Collections.Generic.List<IWorkflowParameter>();

				// Snapshot taken before the grids are replaced, because the grids are the only
				// source of the values being kept.
				oldParameters.AddRange(this.uxInputParameters.Parameters);
				oldParameters.AddRange(this.uxOutputParameters.Parameters);
			}


			// A problem arises when loading from server and there are parameters with no values (e.g. never configured and workflow name changes/loaded from server).
			// The problem is when these parameters get loaded by ParametersEditControl, we want to show the design-time IGD because its also currently "displaying" IGD.
			// But the implementation causes IGD to get passed along to the other ParametersEditControls, which end up causing the "background color mismatch" issue.
			// By turning off this feature, we can "force" ParametersEditControl to reset the index when we set the value, thus not requiring the IGD to pass along.
			this.uxInputParameters.PreserveIndex = false;
			this.uxOutputParameters.PreserveIndex = false;

			var workflowInputParms = new System.Collections.Generic.List<IWorkflowParameter>();

			foreach (PublishedWorkflowParameter definition in parameterDefinitions)
			{
				IWorkflowParameter oldParm = null;
				if (keepValues)
				{
					foreach (IWorkflowParameter oldParameter in oldParameters)
					{
						// SourceNames[0] assumes every old parameter has at least one source name;
						// an empty array throws here.
						if (oldParameter.SourceNames[0] == definition.TokenName)
						{
							oldParm = oldParameter;	// found old parameter that matches name of source
							break;
						}
						else if (definition.SourceNames.Contains(oldParameter.TokenName))
						{
							oldParm = oldParameter; // found old parameter that matches token name
							break;
						}
					}
				}

				// This simplified version of data loading will only allow me to load in Design or Runtime parameters which both inherit from the IWorkflowParameter
				if (definition.Style == PublishedWorkflowParameter.ParameterStyle.Input)
				{
					string[] existingValues = keepValues && oldParm != null ? oldParm.Value : new string[] { };
					// TokenTags must parse as a TokenMetaTypes name or combination; an unknown
					// string makes Enum.Parse throw and the whole refresh fails.
					TokenMetaTypes tags = (TokenMetaTypes)System.Enum.Parse(typeof(TokenMetaTypes), definition.TokenTags);

					var wup = new WorkflowParameter(definition.TokenName, existingValues, definition.IsMultivalued, tags, new [] { definition.TokenName });
					workflowInputParms.Add(wup);
				}
				else if (definition.Style == PublishedWorkflowParameter.ParameterStyle.Output)
				{
					string token = keepValues && oldParm != null ? oldParm.TokenName : definition.TokenName;
					TokenMetaTypes tags = (TokenMetaTypes)System.Enum.Parse(typeof(TokenMetaTypes), definition.TokenTags);
					if (keepValues && oldParm != null)
					{
						// existing parameter's tags should be preserved
						tags = oldParm.TokenTags;
					}

					// Outputs never carry values; only their token name and tags are configured
					// here, and SourceNames ties them to the server's token.
					var wup = new WorkflowParameter(token, new string[] { }, definition.IsMultivalued, tags, false);
					wup.SourceNames = new string[] { definition.TokenName };
					workflowInputParms.Add(wup);
				}
			}

			// turn input parms into a readable collection in it self, and refresh the parameter controls
			var newParameters = workflowInputParms.AsReadOnly();
			this.uxInputParameters.Parameters = newParameters.ExtractInputParameters(includePlaceholders: true, includeEdgeCasePlaceholders: true);
			this.uxOutputParameters.Parameters = newParameters.ExtractOutputParameters();

			// Pushes the rebuilt parameters to the model; Save writes only if name or argument
			// list differ from the stored value.
			Save();
		}
		
		private void InputParameters_ValueChanged(object sender, ParametersControl.ValueChangedEventArgs e)
		{
			if (!this.isLoading)
			{
				Save();
			}
		}

		private void OutputParameters_ValueChanged(object sender, ParametersControl.ValueChangedEventArgs e)
		{
			if (!this.isLoading)
			{
				Save();
			}
		}

		private void OutputParameters_ValidateName(object sender, ParametersControl.ValidateNameEventArgs e)
		{
			ParameterValidator.ValidateOutputParameterName(e);
		}

		#endregion Parameters

		#region Dispose & Designer Code

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WorkflowEditControl));
			this.uxView = new Obnevio.UI.LfLinkLabel();
			this.uxWorkflows = new Obnevio.UI.ComboBoxEx();
			this.uxOutputContainer = new System.Windows.Forms.Panel();
			this.uxNoOutputParameters = new System.Windows.Forms.Label();
			this.uxOutputLabel = new System.Windows.Forms.Label();
			this.uxInputLabel = new System.Windows.Forms.Label();
			this.uxSynchronize = new Obnevio.UI.LfLinkLabel();
			this.uxContainer = new System.Windows.Forms.SplitContainer();
			this.uxInputContainer = new System.Windows.Forms.Panel();
			this.uxNoInputParameters = new System.Windows.Forms.Label();
			this.uxOutputContainer.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.uxContainer)).BeginInit();
			this.uxContainer.Panel1.SuspendLayout();
			this.uxContainer.Panel2.SuspendLayout();
			this.uxContainer.SuspendLayout();
			this.uxInputContainer.SuspendLayout();
			this.SuspendLayout();
			// 
			// uxView
			// 
			resources.ApplyResources(this.uxView, "uxView");
			this.uxView.AutoEllipsis = true;
			this.uxView.Cursor = System.Windows.Forms.Cursors.Default;
			this.uxView.LookStupidLikeStandardLinkLabel = true;
			this.uxView.Name = "uxView";
			this.uxView.SpaceClicksLink = true;
			this.uxView.UseSystemPainting = true;
			this.uxView.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.HandleViewClicked);
			// 
			// uxWorkflows
			// 
			resources.ApplyResources(this.uxWorkflows, "uxWorkflows");
			this.uxWorkflows.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.uxWorkflows.DropDownMaxExtraWidth = 13;
			this.uxWorkflows.FormattingEnabled = true;
			this.uxWorkflows.InstructionTextColor = System.Drawing.SystemColors.GrayText;
			this.uxWorkflows.IsDataLoaded = false;
			this.uxWorkflows.Name = "uxWorkflows";
			this.uxWorkflows.ShouldDelayLoad = true;
			this.uxWorkflows.ShowMessageBoxOnDelayLoadError = true;
			this.uxWorkflows.UserDelayLoadData = null;
			this.uxWorkflows.DelayLoadData += new System.EventHandler<Obnevio.UI.ComboBoxEx.DelayLoadEventArgs>(this.HandleDelayLoadWorkflows);
			this.uxWorkflows.ValueChanged += new System.EventHandler<Obnevio.UI.ComboBoxEx.ValueChangedEventArgs>(this.HandleSelectedWorkflowIndexChanged);
			// 
			// uxOutputContainer
			// 
			resources.ApplyResources(this.uxOutputContainer, "uxOutputContainer");
			this.uxOutputContainer.Controls.Add(this.uxNoOutputParameters);
			this.uxOutputContainer.Name = "uxOutputContainer";
			// 
			// uxNoOutputParameters
			// 
			resources.ApplyResources(this.uxNoOutputParameters, "uxNoOutputParameters");
			this.uxNoOutputParameters.AutoEllipsis = true;
			this.uxNoOutputParameters.BackColor = System.Drawing.SystemColors.Window;
			this.uxNoOutputParameters.Name = "uxNoOutputParameters";
			// 
			// uxOutputLabel
			// 
			resources.ApplyResources(this.uxOutputLabel, "uxOutputLabel");
			this.uxOutputLabel.AutoEllipsis = true;
			this.uxOutputLabel.Name = "uxOutputLabel";
			// 
			// uxInputLabel
			// 
			resources.ApplyResources(this.uxInputLabel, "uxInputLabel");
			this.uxInputLabel.AutoEllipsis = true;
			this.uxInputLabel.Name = "uxInputLabel";
			// 
			// uxSynchronize
			// 
			resources.ApplyResources(this.uxSynchronize, "uxSynchronize");
			this.uxSynchronize.AutoEllipsis = true;
			this.uxSynchronize.Cursor = System.Windows.Forms.Cursors.Default;
			this.uxSynchronize.LookStupidLikeStandardLinkLabel = true;
			this.uxSynchronize.Name = "uxSynchronize";
			this.uxSynchronize.SpaceClicksLink = true;
			this.uxSynchronize.TabStop = true;
			this.uxSynchronize.UseSystemPainting = true;
			this.uxSynchronize.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.uxSynchronize_LinkClicked);
			// 
			// uxContainer
			// 
			resources.ApplyResources(this.uxContainer, "uxContainer");
			this.uxContainer.Name = "uxContainer";
			// 
			// uxContainer.Panel1
			// 
			this.uxContainer.Panel1.Controls.Add(this.uxInputLabel);
			this.uxContainer.Panel1.Controls.Add(this.uxInputContainer);
			// 
			// uxContainer.Panel2
			// 
			this.uxContainer.Panel2.Controls.Add(this.uxOutputContainer);
			this.uxContainer.Panel2.Controls.Add(this.uxOutputLabel);
			// 
			// uxInputContainer
			// 
			resources.ApplyResources(this.uxInputContainer, "uxInputContainer");
			this.uxInputContainer.Controls.Add(this.uxNoInputParameters);
			this.uxInputContainer.Name = "uxInputContainer";
			// 
			// uxNoInputParameters
			// 
			resources.ApplyResources(this.uxNoInputParameters, "uxNoInputParameters");
			this.uxNoInputParameters.AutoEllipsis = true;
			this.uxNoInputParameters.BackColor = System.Drawing.SystemColors.Window;
			this.uxNoInputParameters.Name = "uxNoInputParameters";
			// 
			// WorkflowEditControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.uxContainer);
			this.Controls.Add(this.uxSynchronize);
			this.Controls.Add(this.uxWorkflows);
			this.Controls.Add(this.uxView);
			this.Name = "WorkflowEditControl";
			this.uxOutputContainer.ResumeLayout(false);
			this.uxContainer.Panel1.ResumeLayout(false);
			this.uxContainer.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.uxContainer)).EndInit();
			this.uxContainer.ResumeLayout(false);
			this.uxInputContainer.ResumeLayout(false);
			this.ResumeLayout(false);

		}


		#endregion Dispose & Designer Code
	}
}
