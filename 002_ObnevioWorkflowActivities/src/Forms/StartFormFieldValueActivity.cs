/*
 * Defines a workflow activity that starts a Forms process and passes it field values taken from an
 * advanced query. ExecuteTask gets the Forms task service and builds start options through
 * CreateTaskOptions, which sets the initiator identity, the process id and the variables produced
 * by ExtractVariablesToSet. It then finds the configured web service and its XML properties and
 * submits the task. After that it either stays Executing or processes the direct results at once.
 * ExtractVariablesToSet groups resolved query values by attribute, and ConvertValues turns each
 * group into strings: fixed patterns for dates and times, and a <checked>…<unchecked>…<other>
 * layout for checkboxes. The static helpers share no state; per-run data comes from the cloned
 * Options and the execution context.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;
using System.Globalization;

using Obnevio;
using Obnevio.Workflow;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.ComponentModel.Objects;
using SR = Obnevio.Workflow.Resources;
using WC = Obnevio.Workflow.Common;
using WER = Obnevio.Workflow.WER;
using Obnevio.Workflow.Activities.Forms.Runtime;
using Obnevio.Serialization;

namespace Obnevio.Workflow.Activities.Forms
{
	/// <summary>
	/// Activity whose designer properties (trustee, twenty file slots and posting options) feed
	/// ExecuteTask; it calls members from its base class such as Unsubscribe, TrackWarning,
	/// TaskToken and ProcessTaskDirectlyExecutedEvent to close, warn and hand over results.
	/// </summary>
	public class StartFormFieldValueActivity : TaskActivityBase
	{
		#region consts

		internal const string TrusteePropertyName = "Trustee";
		public static string OptionsPropertyName = "Options";

		/// <summary>
		/// Options is registered with DependencyPropertyOptions.Metadata, so in Windows Workflow
		/// its value is set at design time and is not changed while the workflow runs.
		/// </summary>
		public static DependencyProperty OptionsProperty = DependencyProperty.Register(OptionsPropertyName, typeof(PostFormFieldValueOptions), typeof(StartFormFieldValueActivity), new PropertyMetadata(DependencyPropertyOptions.Metadata));
		/// <summary>
		/// Trustee carries ValidationOption.None, so the designer does not require it; a null
		/// Trustee is handled in CreateTaskOptions by sending an empty initiator SID.
		/// </summary>
		public static DependencyProperty TrusteeProperty = DependencyProperty.Register(TrusteePropertyName, typeof(Activities.LookupUser.Runtime.LookupTrustee), typeof(StartFormFieldValueActivity), new PropertyMetadata(new Attribute[]
		{
			new ValidationOptionAttribute(ValidationOption.None),
		}));

		#endregion

		#region properties

		/// <summary>
		/// Optional initiator; when it is null or Options.UseWorkflowAccount is set,
		/// CreateTaskOptions ignores it and leaves the initiator SID empty.
		/// </summary>
		[Browsable(true)]
		[Category("Properties")]
		[Description("Trustee to use as the Form's initiator. Leave this blank to use the workflow account.")]
		[Editor(typeof(Activities.LookupUser.Runtime.LookupTrusteeEditor), typeof(UITypeEditor))]
		public Activities.LookupUser.Runtime.LookupTrustee Trustee {
			get { return (Activities.LookupUser.Runtime.LookupTrustee)((DependencyObject)this).GetValue(TrusteeProperty); }
			set { ((DependencyObject)this).SetValue(TrusteeProperty, value); }
		}

		/// <summary>
		/// WorkflowFileData0 through WorkflowFileData19 are twenty slots with the same shape; each
		/// stores its value under a dependency property registered on WorkflowFileData rather than
		/// on this class.
		/// </summary>
		[Browsable(true)]
		[Category("Form Fields")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("Select the source email file to create the HTML form from.")]
		[LookupProperty]
		[RequiredProperty]
		public Obnevio.Workflow.ComponentModel.WorkflowFileData WorkflowFileData0 {
			get { return (Obnevio.Workflow.ComponentModel.WorkflowFileData)((DependencyObject)this).GetValue(Obnevio.Workflow.ComponentModel.WorkflowFileData.WorkflowFileData0Property); }
			set { ((DependencyObject)this).SetValue(Obnevio.Workflow.ComponentModel.WorkflowFileData.WorkflowFileData0Property, value); }
		}

		[Browsable(true)]
		[Category("Form Fields")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("Select the source email file to create the HTML form from.")]
		[LookupProperty]
		[RequiredProperty]
		public Obnevio.Workflow.ComponentModel.WorkflowFileData WorkflowFileData1 {
			get { return (Obnevio.Workflow.ComponentModel.WorkflowFileData)((DependencyObject)this).GetValue(Obnevio.Workflow.ComponentModel.WorkflowFileData.WorkflowFileData1Property); }
			set { ((DependencyObject)this).SetValue(Obnevio.Workflow.ComponentModel.WorkflowFileData.WorkflowFileData1Property, value); }
		}

		[Browsable(true)]
		[Category("Form Fields")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("Select the source email file to create the HTML form from.")]
		[LookupProperty]
		[RequiredProperty]
		public Obnevio.Workflow.ComponentModel.WorkflowFileData WorkflowFileData2 {
			get { return (Obnevio.Workflow.ComponentModel.WorkflowFileData)((DependencyObject)this).GetValue(Obnevio.Workflow.ComponentModel.WorkflowFileData.WorkflowFileData2Property); }
			set { ((DependencyObject)this).SetValue(Obnevio.Workflow.ComponentModel.WorkflowFileData.WorkflowFileData2Property, value); }
		}

		[Browsable(true)]
		[Category("Form Fields")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("Select the source email file to create the HTML form from.")]
		[LookupProperty]
		[RequiredProperty]
		public Obnevio.Workflow.ComponentModel.WorkflowFileData WorkflowFileData3 {
			get { return (Obnevio.Workflow.ComponentModel.WorkflowFileData)((DependencyObject)this).GetValue(Obnevio.Workflow.ComponentModel.WorkflowFileData.WorkflowFileData3Property); }
			set { ((DependencyObject)this).SetValue(Obnevio.Workflow.ComponentModel.WorkflowFileData.WorkflowFileData3Property, value); }
		}

		[Browsable(true)]
		[Category("Form Fields")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("Select the source email file to create the HTML form from.")]
		[LookupProperty]
		[RequiredProperty]
		public Obnevio.Workflow.ComponentModel.WorkflowFileData WorkflowFileData4 {
			get { return (Obnevio.Workflow.ComponentModel.WorkflowFileData)((DependencyObject)this).GetValue(Obnevio.Workflow.ComponentModel.WorkflowFileData.WorkflowFileData4Property); }
			set { ((DependencyObject)this).SetValue(Obnevio.Workflow.ComponentModel.WorkflowFileData.WorkflowFileData4Property, value); }
		}

		[Browsable(true)]
		[Category("Form Fields")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("Select the source email file to create the HTML form from.")]
		[LookupProperty]
		[RequiredProperty]
		public Obnevio.Workflow.ComponentModel.WorkflowFileData WorkflowFileData5 {
			get { return (Obnevio.Workflow.ComponentModel.WorkflowFileData)((DependencyObject)this).GetValue(Obnevio.Workflow.ComponentModel.WorkflowFileData.WorkflowFileData5Property); }
			set { ((DependencyObject)this).SetValue(Obnevio.Workflow.ComponentModel.WorkflowFileData.WorkflowFileData5Property, value); }
		}

		[Browsable(true)]
		[Category("Form Fields")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("Select the source email file to create the HTML form from.")]
		[LookupProperty]
		[RequiredProperty]
		public Obnevio.Workflow.ComponentModel.WorkflowFileData WorkflowFileData6 {
			get { return (Obnevio.Workflow.ComponentModel.WorkflowFileData)((DependencyObject)this).GetValue(Obnevio.Workflow.ComponentModel.WorkflowFileData.WorkflowFileData6Property); }
			set { ((DependencyObject)this).SetValue(Obnevio.Workflow.ComponentModel.WorkflowFileData.WorkflowFileData6Property, value); }
		}

		[Browsable(true)]
		[Category("Form Fields")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("Select the source email file to create the HTML form from.")]
		[LookupProperty]
		[RequiredProperty]
		public Obnevio.Workflow.ComponentModel.WorkflowFileData WorkflowFileData7 {
			get { return (Obnevio.Workflow.ComponentModel.WorkflowFileData)((DependencyObject)this).GetValue(Obnevio.Workflow.ComponentModel.WorkflowFileData.WorkflowFileData7Property); }
			set { ((DependencyObject)this).SetValue(Obnevio.Workflow.ComponentModel.WorkflowFileData.WorkflowFileData7Property, value); }
		}

		[Browsable(true)]
		[Category("Form Fields")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("Select the source email file to create the HTML form from.")]
		[LookupProperty]
		[RequiredProperty]
		public Obnevio.Workflow.ComponentModel.WorkflowFileData WorkflowFileData8 {
			get { return (Obnevio.Workflow.ComponentModel.WorkflowFileData)((DependencyObject)this).GetValue(Obnevio.Workflow.ComponentModel.WorkflowFileData.WorkflowFileData8Property); }
			set { ((DependencyObject)this).SetValue(Obnevio.Workflow.ComponentModel.WorkflowFileData.WorkflowFileData8Property, value); }
		}

		[Browsable(true)]
		[Category("Form Fields")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("Select the source email file to create the HTML form from.")]
		[LookupProperty]
		[RequiredProperty]
		public Obnevio.Workflow.ComponentModel.WorkflowFileData WorkflowFileData9 {
			get { return (Obnevio.Workflow.ComponentModel.WorkflowFileData)((DependencyObject)this).GetValue(Obnevio.Workflow.ComponentModel.WorkflowFileData.WorkflowFileData9Property); }
			set { ((DependencyObject)this).SetValue(Obnevio.Workflow.ComponentModel.WorkflowFileData.WorkflowFileData9Property, value); }
		}

		[Browsable(true)]
		[Category("Form Fields")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("Select the source email file to create the HTML form from.")]
		[LookupProperty]
		[RequiredProperty]
		public Obnevio.Workflow.ComponentModel.WorkflowFileData WorkflowFileData10 {
			get { return (Obnevio.Workflow.ComponentModel.WorkflowFileData)((DependencyObject)this).GetValue(Obnevio.Workflow.ComponentModel.WorkflowFileData.WorkflowFileData10Property); }
			set { ((DependencyObject)this).SetValue(Obnevio.Workflow.ComponentModel.WorkflowFileData.WorkflowFileData10Property, value); }
		}

		[Browsable(true)]
		[Category("Form Fields")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("Select the source email file to create the HTML form from.")]
		[LookupProperty]
		[RequiredProperty]
		public Obnevio.Workflow.ComponentModel.WorkflowFileData WorkflowFileData11 {
			get { return (Obnevio.Workflow.ComponentModel.WorkflowFileData)((DependencyObject)this).GetValue(Obnevio.Workflow.ComponentModel.WorkflowFileData.WorkflowFileData11Property); }
			set { ((DependencyObject)this).SetValue(Obnevio.Workflow.ComponentModel.WorkflowFileData.WorkflowFileData11Property, value); }
		}

		[Browsable(true)]
		[Category("Form Fields")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("Select the source email file to create the HTML form from.")]
		[LookupProperty]
		[RequiredProperty]
		public Obnevio.Workflow.ComponentModel.WorkflowFileData WorkflowFileData12 {
			get { return (Obnevio.Workflow.ComponentModel.WorkflowFileData)((DependencyObject)this).GetValue(Obnevio.Workflow.ComponentModel.WorkflowFileData.WorkflowFileData12Property); }
			set { ((DependencyObject)this).SetValue(Obnevio.Workflow.ComponentModel.WorkflowFileData.WorkflowFileData12Property, value); }
		}

		[Browsable(true)]
		[Category("Form Fields")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("Select the source email file to create the HTML form from.")]
		[LookupProperty]
		[RequiredProperty]
		public Obnevio.Workflow.ComponentModel.WorkflowFileData WorkflowFileData13 {
			get { return (Obnevio.Workflow.ComponentModel.WorkflowFileData)((DependencyObject)this).GetValue(Obnevio.Workflow.ComponentModel.WorkflowFileData.WorkflowFileData13Property); }
			set { ((DependencyObject)this).SetValue(Obnevio.Workflow.ComponentModel.WorkflowFileData.WorkflowFileData13Property, value); }
		}

		[Browsable(true)]
		[Category("Form Fields")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("Select the source email file to create the HTML form from.")]
		[LookupProperty]
		[RequiredProperty]
		public Obnevio.Workflow.ComponentModel.WorkflowFileData WorkflowFileData14 {
			get { return (Obnevio.Workflow.ComponentModel.WorkflowFileData)((DependencyObject)this).GetValue(Obnevio.Workflow.ComponentModel.WorkflowFileData.WorkflowFileData14Property); }
			set { ((DependencyObject)this).SetValue(Obnevio.Workflow.ComponentModel.WorkflowFileData.WorkflowFileData14Property, value); }
		}

		[Browsable(true)]
		[Category("Form Fields")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("Select the source email file to create the HTML form from.")]
		[LookupProperty]
		[RequiredProperty]
		public Obnevio.Workflow.ComponentModel.WorkflowFileData WorkflowFileData15 {
			get { return (Obnevio.Workflow.ComponentModel.WorkflowFileData)((DependencyObject)this).GetValue(Obnevio.Workflow.ComponentModel.WorkflowFileData.WorkflowFileData15Property); }
			set { ((DependencyObject)this).SetValue(Obnevio.Workflow.ComponentModel.WorkflowFileData.WorkflowFileData15Property, value); }
		}

		[Browsable(true)]
		[Category("Form Fields")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("Select the source email file to create the HTML form from.")]
		[LookupProperty]
		[RequiredProperty]
		public Obnevio.Workflow.ComponentModel.WorkflowFileData WorkflowFileData16 {
			get { return (Obnevio.Workflow.ComponentModel.WorkflowFileData)((DependencyObject)this).GetValue(Obnevio.Workflow.ComponentModel.WorkflowFileData.WorkflowFileData16Property); }
			set { ((DependencyObject)this).SetValue(Obnevio.Workflow.ComponentModel.WorkflowFileData.WorkflowFileData16Property, value); }
		}

		[Browsable(true)]
		[Category("Form Fields")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("Select the source email file to create the HTML form from.")]
		[LookupProperty]
		[RequiredProperty]
		public Obnevio.Workflow.ComponentModel.WorkflowFileData WorkflowFileData17 {
			get { return (Obnevio.Workflow.ComponentModel.WorkflowFileData)((DependencyObject)this).GetValue(Obnevio.Workflow.ComponentModel.WorkflowFileData.WorkflowFileData17Property); }
			set { ((DependencyObject)this).SetValue(Obnevio.Workflow.ComponentModel.WorkflowFileData.WorkflowFileData17Property, value); }
		}

		[Browsable(true)]
		[Category("Form Fields")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("Select the source email file to create the HTML form from.")]
		[LookupProperty]
		[RequiredProperty]
		public Obnevio.Workflow.ComponentModel.WorkflowFileData WorkflowFileData18 {
			get { return (Obnevio.Workflow.ComponentModel.WorkflowFileData)((DependencyObject)this).GetValue(Obnevio.Workflow.ComponentModel.WorkflowFileData.WorkflowFileData18Property); }
			set { ((DependencyObject)this).SetValue(Obnevio.Workflow.ComponentModel.WorkflowFileData.WorkflowFileData18Property, value); }
		}

		[Browsable(true)]
		[Category("Form Fields")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("Select the source email file to create the HTML form from.")]
		[LookupProperty]
		[RequiredProperty]
		public Obnevio.Workflow.ComponentModel.WorkflowFileData WorkflowFileData19 {
			get { return (Obnevio.Workflow.ComponentModel.WorkflowFileData)((DependencyObject)this).GetValue(Obnevio.Workflow.ComponentModel.WorkflowFileData.WorkflowFileData19Property); }
			set { ((DependencyObject)this).SetValue(Obnevio.Workflow.ComponentModel.WorkflowFileData.WorkflowFileData19Property, value); }
		}

		/// <summary>
		/// Holds the web service id, the field definitions, the advanced query and
		/// UseWorkflowAccount; ExecuteTask reads WebServiceId from it directly, while
		/// CreateTaskOptions works on a clone.
		/// </summary>
		[Browsable(true)]
		[Category("Posting Form Field")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public PostFormFieldValueOptions Options {
			get { return (PostFormFieldValueOptions)((DependencyObject)this).GetValue(OptionsProperty); }
			set { ((DependencyObject)this).SetValue(OptionsProperty, value); }
		}

		#endregion

		/// <summary>
		/// Executes the task for launching a Forms process
		/// </summary>
		/// <param name="executionContext"></param>
		/// <returns>ActivityExecutionStatus.Closed if started directly; Otherwise, ActivityExecutionStatus.Executing</returns>
		protected override ActivityExecutionStatus ExecuteTask(ActivityExecutionContext executionContext)
		{
			// The service is looked up through ActivityUtils here, while GetTaskService reads the
			// same interface straight from the context for the base class.
			var taskService = ActivityUtils.GetService<IFormsTaskService>(executionContext);
			if (taskService == null)
			{
				// A missing service is only tracked as a warning, not thrown; Unsubscribe is
				// called before closing, as on the other early exit below.
				TrackWarning(WER.NewInvalidOperationException(WFErr.FailedToFindService, "IFormsTaskService"));
				Unsubscribe(executionContext, this);

				// don't run this activity at all. Treat it as if it was done directly.
				return ActivityExecutionStatus.Closed;
			}

			ITokenService tokenService = ActivityUtils.GetTokenService(executionContext);
			// CreateTaskOptions needs the token service because ExtractVariablesToSet resolves
			// tokens in every advanced query value.
			StartFormsProcessTaskOptions options = CreateTaskOptions(executionContext, tokenService);

			// If we don't have a FormId then we will not be able to complete the activity normally
			if (options == null)
			{
				// This exit closes the activity with results marked DirectlyExecuted and carrying
				// a CriticalError, so ProcessResults receives the failure rather than an exception
				// being thrown.
				Unsubscribe(executionContext, this);

				ProcessResults(
					executionContext,
					new TaskResults()
					{
						DirectlyExecuted = true,
						CriticalError = new Exception(Resources.NotStartedByForms),
					});
				return ActivityExecutionStatus.Closed;
			}

			// find the web server
			IAttachedPropertyCollection attachedProperties = ActivityUtils.GetAttachedPropertyContainer(executionContext, WorkflowWebServiceCollection.WorkflowWebServiceCollectionProperty);
			// The web service is chosen by Options.WebServiceId from the workflow's attached web
			// service collection, and the direct cast requires the stored property to be a
			// WorkflowWebService.
			WorkflowWebService webService = (WorkflowWebService)attachedProperties.GetProperty(this.Options.WebServiceId);
			options.ServerName = webService.Name;

			// The service reference definition is fetched by the web service name; an empty or
			// whitespace result throws, so no task is submitted without it.
			string xml = ServerApplication.GetOptions().GetExternalObjectXml(webService.Name, WorkflowExternalObjectType.ServiceReference);
			if (string.IsNullOrWhiteSpace(xml))
			{
				throw WER.NewInvalidOperationException(662, webService.Name);
			}

			WebServiceProperties serverProperties = new WebServiceProperties();
			// The loaded properties supply RunActivitiesAsTasks below and are also passed to
			// SetWebService on the start options.
			serverProperties.LoadXml(xml, "WebService", null, null, true);

			ExecuteTaskOptions taskOptions = CreateExecuteOptions(executionContext);
			// When RunActivitiesAsTasks is set, NeverExecuteDirectly forbids the task service from
			// running the task directly.
			taskOptions.NeverExecuteDirectly = serverProperties.RunActivitiesAsTasks;

			// Prepare the objects to be put in the task record. 
			options.SetWebService(serverProperties);

			// Launch the external process.
			ExecuteTaskResult executeResult = taskService.Execute(taskOptions, options);
			// The token is stored before the status check, so it is set for both the waiting and
			// the direct outcome.
			TaskToken = executeResult.TaskToken;

			// If we are still running we need to
			//	1. Subscribe to wait for task complete events
			if (executeResult.Status == ExecuteTaskStatus.Executing)
			{
				return ActivityExecutionStatus.Executing;
			}

			// Otherwise the task ran synchronously; its DirectExecuteResults go to the base class,
			// whose returned status becomes this activity's status.
			return ProcessTaskDirectlyExecutedEvent(executionContext, executeResult.DirectExecuteResults);
		}

		/// <summary>
		/// Takes the tasks results and processes them into activity results.
		/// </summary>
		/// <param name="executionContext"></param>
		/// <param name="results"></param>
		/// <returns></returns>
		protected override void ProcessResults(ActivityExecutionContext executionContext, TaskResults results)
		{
			ITokenService tokenService = ActivityUtils.GetTokenService(executionContext);
		}

		protected override ITaskServiceBase GetTaskService(ActivityExecutionContext context)
		{
			// Base-class hook that supplies the IFormsTaskService used to run the task.
			return context.GetService<IFormsTaskService>();
		}

		/// <summary>
		/// Build the task options required for a launchform process. 
		/// </summary>
		private StartFormsProcessTaskOptions CreateTaskOptions(ActivityExecutionContext executionContext, ITokenService tokenService)
		{
			// A new options object is built on each call and receives the initiator identity, the
			// process id and the variables parsed from the advanced query.
			StartFormsProcessTaskOptions taskOptions = new StartFormsProcessTaskOptions();

			// Clone the options so that the token resolution does not persist beyond execution attempts.
			PostFormFieldValueOptions options = this.Options.Clone();

			ObnevioFormFieldOptions customFields = options.Fields;
			// Variables come from the cloned options' fields and advanced query, and the list is
			// empty when the advanced query is disabled.
			List<StartFormsProcessVariable> variables = ExtractVariablesToSet(executionContext, tokenService, customFields, options.AdvancedQuery);

			Activities.LookupUser.Runtime.LookupTrustee Initiator = this.Trustee;
			// A set UseWorkflowAccount wins over any Trustee. A missing Trustee without that flag
			// also falls back, but records a warning first. Example: Trustee null and
			// UseWorkflowAccount false gives a warning and an empty SID; Trustee set and
			// UseWorkflowAccount true gives an empty SID with no warning.
			if (Initiator == null || options.UseWorkflowAccount)
			{
				if (!options.UseWorkflowAccount)
				{
					TrackWarning(Resources.StartFormsProcess_InitiatorNotFound);
				}

				// Only the SID is assigned on this path; InitiatorName and InitiatorEmail are not
				// set here.
				taskOptions.InitiatorSID = string.Empty;
			}
			else if (this.Trustee != null)
			{
				// The SID is taken from the first non-empty value among the objectSID property,
				// the SID property and the trustee's Id. Example: no objectSID but SID present
				// uses SID.
				string sid = this.Trustee.GetProperty("objectSID");
				if (string.IsNullOrEmpty(sid))
				{
					sid = this.Trustee.GetProperty("SID");
				}
				if (string.IsNullOrEmpty(sid))
				{
					sid = Initiator.Id;
				}
				taskOptions.InitiatorSID = sid;
				taskOptions.InitiatorName = Initiator.ToString();
				taskOptions.InitiatorEmail = Initiator.Email;
			}

			// BusinessProcessId might be the FormId (for backwards compatibility)...The Forms service should look at both.
			taskOptions.BusinessProcessId = options.Fields.Form.ProcessId;
			taskOptions.Variables = variables;

			return taskOptions;
		}
		#region DynamicFormFillHandling

		/// <summary>
		/// Take an incoming query and process it into variables we will put on Forms.
		/// </summary>
		internal static List<StartFormsProcessVariable> ExtractVariablesToSet(
			ActivityExecutionContext executionContext,
			ITokenService tokenService,
			ObnevioFormFieldOptions fields,
			AdvancedSubmissionOption advancedQuery)
		{
			// The returned list holds one variable per distinct attribute id found in the query,
			// and stays empty when the advanced query is not enabled.
			List<StartFormsProcessVariable> variablesToSet = new List<StartFormsProcessVariable>();

			if (advancedQuery.Enabled == true)
			{
				// validChoiceMap lists the real choices for each checkbox attribute;
				// ConvertCheckboxValue uses them to sort values into checked, unchecked and other.
				FormFieldPostParser fieldParser = new FormFieldPostParser(fields);
				Dictionary<string, HashSet<string>> validChoiceMap = CreateValidChoiceMapSCR125797(fields);

				Dictionary<string, List<object>> values = new Dictionary<string, List<object>>();
				Dictionary<string, FormAttributeInfo> attrs = new Dictionary<string, FormAttributeInfo>();
				// Only Attribute tokens are used. Several lines that name the same attribute
				// append to one shared value list, while attrs keeps the FormAttributeInfo from
				// the last of them. Example: two lines for attribute A that resolve to x and y
				// give A the list [x, y].
				foreach (var line in fieldParser.ParseFields(advancedQuery.Value).Where(m => m.Token == ParserToken.Attribute))
				{
					attrs[line.Variable.AttributeId] = line.Variable;
					List<object> attrValues;
					if (!values.TryGetValue(line.Variable.AttributeId, out attrValues))
					{
						attrValues = new List<object>();
						values[line.Variable.AttributeId] = attrValues;
					}

					// Each line's raw value is resolved by the token service against the running
					// activity before any type conversion.
					ResolveTokenOptions resolveOptions = new ResolveTokenOptions(line.Value, executionContext.Activity, true, ResolveTokenMethod.Get);
					if (line.Variable.FieldType == FormFieldType.Checkbox)
					{
						// For checkbox fields, index text that contains a comma is trimmed of
						// surrounding whitespace and other index text passes unchanged. Example: "
						// 1,2 " becomes "1,2", while " 1 " stays as it is.
						resolveOptions.IndexRewriter = (match, indexText) => indexText.Contains(",") ? indexText.Trim() : indexText;
					}
					// DB.NULL is added as a custom token, matched case-insensitively, whose value
					// is null, so a query can send an explicit null that ConvertValues then
					// recognises.
					resolveOptions.CustomTokens = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
					resolveOptions.CustomTokens["DB.NULL"] = null;
					var results = tokenService.ResolveTokens(resolveOptions);
					// The resolved values are appended to the attribute's shared list, which keeps
					// growing across lines for the same attribute.
					results.AddResultValuesToList(attrValues, true);
				}

				// One StartFormsProcessVariable is built per attribute. It copies the id, the
				// member paths, the formatted name and the field type name, then takes its Value
				// from ConvertValues.
				foreach (var attrLine in attrs)
				{
					var attr = attrLine.Value;
					List<object> attrValues;
					if (values.TryGetValue(attr.AttributeId, out attrValues))
					{
						StartFormsProcessVariable variable = new StartFormsProcessVariable()
						{
							AttributeId = attr.AttributeId,
							MemberPath = attr.MemberPath,
							ParentMemberPath = attr.ParentMemberPath,
							Name = attr.FormattedAttributeName,
							Type = attr.FieldType.ToString()
						};

						HashSet<string> choices;
						// choices stays null for attributes with no entry in the map, which holds
						// only checkboxes; only the checkbox branch of ConvertValues reads it.
						validChoiceMap.TryGetValue(attr.AttributeId, out choices);

						// convert and add
						variable.Value = ConvertValues(executionContext, attrValues, attr, choices);
						variablesToSet.Add(variable);
					}
				}
			}

			return variablesToSet;
		}

		internal static Dictionary<string, HashSet<string>> CreateValidChoiceMapSCR125797(ObnevioFormFieldOptions fields)
		{
			// Keys are checkbox attribute ids; a checkbox attribute that appears more than once in
			// the fields merges its choices into one set.
			Dictionary<string, HashSet<string>> result = new Dictionary<string, HashSet<string>>();
			foreach (var checkbox in fields.Where(f => f.FieldType == FormFieldType.Checkbox))
			{
				HashSet<string> choices;
				if (!result.TryGetValue(checkbox.AttributeId, out choices))
				{
					choices = new HashSet<string>();
					result[checkbox.AttributeId] = choices;
				}

				// When an other choice is allowed, the last entry of Choices is left out, so it
				// never counts as a valid choice. Example: four choices with IsOtherChoiceAllowed
				// give count 3, adding indices 0 to 2.
				for (int i = 0, count = checkbox.IsOtherChoiceAllowed ? checkbox.Choices.Count - 1 : checkbox.Choices.Count; i < count; i++)
				{
					choices.Add(checkbox.Choices[i].ChoiceValue);
				}
			}

			return result;
		}

		internal static string[] ConvertValues(ActivityExecutionContext context, List<object> values, FormAttributeInfo attr, ISet<string> choices)
		{
			// Check to see if nothing is recieved for a non-repeatable, then convert it to a DB.NULL
			if (values.Count == 1)
			{
				// A lone null, or the literal %(DB.NULL) text in any case, counts as a deliberate
				// null. Complex or repeatable attributes then get a one-element array holding
				// null, and simple ones get a null array.
				if (string.Equals(Convert.ToString(values[0]), "%(DB.NULL)", StringComparison.OrdinalIgnoreCase) || values[0] == null)
				{
					if (attr.IsComplex || attr.IsRepeatable)
					{
						return new string[] { null };
					}
					else
					{
						return null;
					}
				}
			}

			//extract attribute values from querystring, may or may not be multi values			
			IEnumerable<object> qsValuesToProcess = values;
			// For non-repeatable attributes only the first value is kept; if that first value is
			// null, the whole list is left as it is.
			if (!attr.IsRepeatable)
			{
				// if not a repeatable field, only take the first field (as opposed to a UNION class which may be multivalue, but not repeatable)
				object firstValue = qsValuesToProcess.FirstOrDefault();
				if (firstValue != null)
				{
					qsValuesToProcess = new List<object>() { firstValue };
				}
			}

			// convert the values, depending on type
			if (attr.FieldType == FormFieldType.Date)
			{
				// Each branch maps every kept value to one string, so the array has as many
				// entries as values kept above.
				return qsValuesToProcess.Select(v => ConvertDateTime(v, attr, context)).ToArray();
			}
			else if (attr.FieldType == FormFieldType.Time)
			{
				return qsValuesToProcess.Select(v => ConvertTime(v, attr, context)).ToArray();
			}
			else if (attr.FieldType == FormFieldType.Checkbox)
			{
				return qsValuesToProcess.Select(v => ConvertCheckboxValue(Convert.ToString(v), attr, choices)).ToArray();
			}

			// otherwise, just send to forms as is
			return qsValuesToProcess.Select(v => v != null ? Convert.ToString(v) : null).ToArray();
		}

		/// <summary>
		/// Returns null for null input and an empty string for empty text. Unparsable text also
		/// gives an empty string, after a warning is tracked. Any other value gives a date in a
		/// fixed pattern. DateTime values are used as given; strings are parsed with the invariant
		/// culture, and times without a zone are taken as local.
		/// </summary>
		private static string ConvertDateTime(object value, FormAttributeInfo attr, ActivityExecutionContext context)
		{
			if (value == null)
			{
				return null;
			}

			DateTime? datetime = null;

			if (value is DateTime)
			{
				datetime = (DateTime)value;
			}
			else
			{
				string strValue = Convert.ToString(value);
				if (!string.IsNullOrEmpty(strValue))
				{
					DateTime converted;
					if (DateTime.TryParse(strValue, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out converted))
					{
						datetime = converted;
					}
					else
					{
						string message = string.Format(ActivityWarnings.Warning_InvalidDate, strValue) + string.Format("[{0}={1}]", CommonWorkflowStrings.Field, attr.FormattedAttributeName);
						// The warning joins the invalid-date message with the field's formatted
						// name and is recorded through TrackData; execution continues.
						context.TrackData("{21}", message);
					}
				}
			}

			if (datetime.HasValue)
			{
				// (Bug 325037 / JIRA:SCR-28389 / SCR-44376) - For some reason, Forms prefers a DB.DATETIME value to always be in the invariant format,
				// otherwise, Windows will always render in the date format 'dd-MM-yyyy'.  This format will fail with Forms, assuming 'yyyy-MM-dd'.
				// "2007-08-19 13:08:00" is the expected invariant format: "yyyy-MM-dd HH:mm:ss" (24 hour time by default)
				if (attr.HasPrimaryOptionSet)
				{
					// Example: the string "12/31/2020 9:05 PM", parsed month-first by the
					// invariant culture, becomes "2020-12-31 21:05:00" here, or "2020-12-31" in
					// the else branch.
					return datetime.Value.ToString("yyyy-MM-dd HH:mm:ss");
				}
				else
				{
					return datetime.Value.ToString("yyyy-MM-dd");
				}
			}
			else
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// Follows the same null, empty and unparsable rules as ConvertDateTime but keeps only the
		/// time of day in 24-hour form, dropping any date part. Example: "1:08 PM" returns
		/// "13:08:00".
		/// </summary>
		private static string ConvertTime(object value, FormAttributeInfo attr, ActivityExecutionContext context)
		{
			if (value == null)
			{
				return null;
			}

			DateTime? datetime = null;

			if (value is DateTime)
			{
				datetime = (DateTime)value;
			}
			else
			{
				string strValue = Convert.ToString(value);
				if (string.IsNullOrEmpty(strValue) == false)
				{
					DateTime converted;
					if (DateTime.TryParse(strValue, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out converted))
					{
						datetime = converted;
					}
					else
					{
						string message = string.Format(ActivityWarnings.Warning_InvalidTime, strValue) + string.Format("[{0}={1}]", CommonWorkflowStrings.Field, attr.FormattedAttributeName);
						// The invalid-time warning is tracked the same way as for dates, and the
						// field then gets an empty string.
						context.TrackData("{21}", message);
					}
				}
			}

			if (datetime.HasValue)
			{
				return datetime.Value.ToString("HH:mm:ss");
			}
			else
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// Accepts two input forms: text that already starts with the &lt;checked&gt; marker, which
		/// is only completed with missing markers, or a plain comma list, which is sorted against
		/// the valid choices.
		/// </summary>
		private static string ConvertCheckboxValue(string value, FormAttributeInfo checkbox, ISet<string> actualChoices)
		{
			if (value == null)
			{
				return null;
			}

			// SCR 48347 - Client may have passed something like <checked>first,second<unchecked>first,second,third<other>;
			// Filter <checked> and <unchecked> out.  Filter invalid choices out into <other>
			bool hasUnchecked, hasOther;
			// Text that already has markers is completed: an <unchecked> marker is inserted before
			// <other> or appended at the end, and <other> is appended when other choices are
			// allowed but absent. Example: "<checked>a,b" with other allowed becomes
			// "<checked>a,b<unchecked><other>".
			if (value != null && value.StartsWith("<checked>"))
			{
				hasUnchecked = value.Contains("<unchecked>");
				hasOther = value.Contains("<other>");
				StringBuilder sb = new StringBuilder(value);

				if (!hasUnchecked && hasOther)
				{
					int otherIndex = value.IndexOf("<other>");
					// The index taken from the unmodified string still fits the builder, because
					// nothing has been inserted before this point.
					sb.Insert(otherIndex, "<unchecked>");
				}
				else if (!hasUnchecked)
				{
					sb.Append("<unchecked>");
				}

				if (checkbox.IsOtherChoiceAllowed && !hasOther)
				{
					sb.Append("<other>");
				}

				return sb.ToString();
			}

			// SCR 49229 - The processing instruction for AttachInitialField now allows for the querystring to contain
			// a string with all of the checked and unchecked values, i.e. x=first,second,third
			var values = value != null ? value.Split(',') : new string[0];

			// any invalid choices are added at the end.
			HashSet<string> uncheckedChoices = new HashSet<string>(actualChoices);
			// A plain comma list is matched exactly and case-sensitively with no trimming.
			// Example: "a, b" yields " b" with a leading space, which is not a valid choice.
			List<string> checked_ = new List<string>();
			{
				string other = null;
				// Each listed value that is a valid choice moves from unchecked to checked. Any
				// other value becomes the other text, and a later one replaces an earlier one. A
				// repeated valid value is listed twice in checked.
				foreach (string choice in values)
				{
					if (actualChoices.Contains(choice))
					{
						checked_.Add(choice);
						uncheckedChoices.Remove(choice);
					}
					else
					{
						other = choice;
					}
				}

				// Example: choices {a, b, c}, input "a,x,c" and other allowed give
				// "<checked>a,c<unchecked>b<other>x"; when other is not allowed, x is dropped and
				// no <other> marker is written.
				string result = "<checked>" + string.Join(",", checked_) + "<unchecked>" + string.Join(",", uncheckedChoices);
				if (!string.IsNullOrEmpty(other) && checkbox.IsOtherChoiceAllowed)
				{
					result += "<other>" + other;
				}

				return result;
			}
		}

		#endregion
	}
}
