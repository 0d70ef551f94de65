using System;
using System.Diagnostics;
using System.IO;
using System.Workflow.ComponentModel;
using Obnevio.Workflow.Activities.PDF.Runtime;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.IO;
using System.Xml;

namespace Obnevio.Workflow.Activities.PDF
{
	/// <summary>
	/// Workflow activity for reading and writing PDF metadata.
	/// </summary>
	public class PDFMetadataActivity : TaskActivityBase
	{
		public const string OptionsPropertyName = "Options";
		public const string RuntimeDataPropertyName = "RuntimeData";

		/// <summary>
		/// Identifies the W:{OptionsProperty} dependency property.
		/// </summary>
		public static DependencyProperty OptionsProperty = DependencyProperty.Register( OptionsPropertyName, typeof( object ), typeof( PDFMetadataActivity ), new PropertyMetadata( DependencyPropertyOptions.Metadata ) );

		/// <summary>
		/// Identifies the W:{RuntimeDataProperty} dependency property.
		/// </summary>
		public static DependencyProperty RuntimeDataProperty = DependencyProperty.Register( RuntimeDataPropertyName, typeof( object ), typeof( PDFMetadataActivity ) );

		/// <summary>
		/// Get the file path (<see cref="WorkflowFileData"/>) set in {WorkflowFileData}.
		/// </summary>
		public WorkflowFileData FilePath
		{
			get
			{
				return (WorkflowFileData)GetValue( WorkflowFileData.WorkflowFileDataProperty ); ;
			}
		}

		/// <summary>
		/// Get or set the result file (<see cref="WorkflowFileData"/>).
		/// </summary>
		/// <remarks>
		/// There is no navigation from this result object.
		/// Setting it maintains the property bag for the workflow designer.
		/// </remarks>
		public WorkflowFileData ResultFile
		{
			get
			{
				return (WorkflowFileData)GetValue( WorkflowFileData.ResultFileDataProperty );
			}
			set
			{
				SetValue( WorkflowFileData.ResultFileDataProperty, value );
			}
		}




		/// <summary>
		/// Gets or sets the activity's options
		/// </summary>
		public PDFMetadataOptions Options
		{
			get
			{
				return (PDFMetadataOptions)GetValue( OptionsProperty );
			}
			set
			{
				SetValue( OptionsProperty, value );
			}
		}

		/// <summary>
		/// Gets or sets data used during execution. Should not modify the proxy, option or inputs.
		/// </summary>
		public PDFMetadataRuntimeInformation RuntimeData
		{
			get
			{
				return ( PDFMetadataRuntimeInformation )GetValue( RuntimeDataProperty );
			}

			set
			{
				SetValue( RuntimeDataProperty, value );
			}
		}

		/// <summary>
		/// Called during execution.
		/// </summary>
		/// <param name="executionContext">Execution context.</param>
		/// <returns>Execution result.</returns>
		protected override ActivityExecutionStatus ExecuteTask( ActivityExecutionContext executionContext )
		{
			// The service is looked up as IPDFFormFieldService; when none is registered the
			// activity only tracks a warning and closes, so no task runs and no read tokens are
			// set.
			IPDFFormFieldService service = ( IPDFFormFieldService )GetTaskService( executionContext );
			if ( service != null )
			{
				return CreateTask( executionContext, service );
			}

			TrackWarning( WER.NewInvalidOperationException( WFErr.FailedToFindService, "IPDFFormFieldService" ) );
			return ActivityExecutionStatus.Closed;
		}

		/// <see cref="Activity.OnClosed" />
		protected override void OnClosed( IServiceProvider provider )
		{
			RemoveProperty( RuntimeDataProperty );
			base.OnClosed( provider );
		}

		/// <summary>
		/// Gets an instance of the service used for task execution.
		/// Called at the beginning of task creation.
		/// </summary>
		/// <param name="context">Execution context.</param>
		/// <returns>Instance of service for operating on tasks, or null if unavailable.</returns>
		protected override ITaskServiceBase GetTaskService( ActivityExecutionContext context )
		{
			return ActivityUtils.GetService<IPDFFormFieldService>( context );
		}

		/// <summary>
		/// Returns the options used when calling <see cref="M:Execute"/> in derived classes.
		/// </summary>
		/// <param name="context">Activity executing.</param>
		/// <returns>Options to use when creating a task.</returns>
		protected override ExecuteTaskOptions CreateExecuteOptions( ActivityExecutionContext context )
		{
			ExecuteTaskOptions options = base.CreateExecuteOptions( context );
			// The server option decides whether the task may finish in this call; when true the
			// service is told never to execute directly, so CreateTask is expected to see a
			// pending result.
			options.NeverExecuteDirectly = ( bool )ServerApplication.GetOptions().GetServerOption( WorkflowServerOptionType.RunPDFActivitiesAsTasks );
			return options;
		}

		/// <summary>
		/// Processes the results of task execution.
		/// </summary>
		/// <param name="executionContext">Context of the activity receiving the event.</param>
		/// <param name="results">Result of task execution.</param>
		protected override void ProcessResults( ActivityExecutionContext executionContext, TaskResults results )
		{
			ITokenService tokenService = ActivityUtils.GetTokenService( executionContext );
			// On failure, or success without results, every read item's token is still set, to the
			// empty string, so later steps never see a stale or missing token.
			if ( results.SuccessWithResults )
			{
				try
				{
					// RuntimeData is set in CreateTask and removed in OnClosed, so results must be
					// processed before the activity closes.
					PDFMetadataRuntimeInformation info = RuntimeData;

					// Open the file and read it using the Xml file.
					using ( Stream stream = WFFile.OpenRead( info.MetadataPath ) )
					{
						XmlReaderSettings xmlReaderSettings = new XmlReaderSettings();
						PDFMetadataOptions Options = new PDFMetadataOptions();
						ExecutorResultFile resultFile = new ExecutorResultFile();
						xmlReaderSettings.IgnoreWhitespace = true;
						xmlReaderSettings.IgnoreComments = true;
						// Character checking is off, so metadata values holding characters invalid
						// in XML still load instead of failing the whole read.
						xmlReaderSettings.CheckCharacters = false;
						using ( XmlReader xmlReader = XmlReader.Create( stream, xmlReaderSettings ) )
						{
							resultFile.LoadMetadata( xmlReader );
						}

						if ( resultFile.Options != null )
						{
							foreach ( PDFMetadataItem item in resultFile.Options.Items )
							{
								if ( item.IsReadMetadata )
								{
									// Only items marked for reading become tokens; written items
									// are ignored here even when present in the result file.
									tokenService.SetTokenValue( this, item.TokenName, item.TokenValue );
								}
							}
						}
					}
				}
				catch ( Exception e )
				{
					// Any failure opening or parsing the result file is tracked as a warning and
					// does not fault the activity; in that case no read tokens are set at all.
					TrackWarning( e );
				}
			}
			else
			{
				foreach ( PDFMetadataItem item in Options.Items )
				{
					if ( item.IsReadMetadata )
					{
						tokenService.SetTokenValue( this, item.TokenName, string.Empty );
					}
				}
			}
		}

		/// <summary>
		/// Create a task for this activity, returning Closed if the execute finishes
		/// directly and Executing if it has begun asynchronous execution.
		/// </summary>
		/// <param name="executionContext">Execution context.</param>
		/// <param name="service">Interface of task service.</param>
		/// <returns>Result of activity after execution.</returns>
		private ActivityExecutionStatus CreateTask( ActivityExecutionContext executionContext, IPDFFormFieldService service )
		{
			ITokenService tokenService = ActivityUtils.GetTokenService( executionContext );
			// The working folder is keyed by the activity's qualified name, so each activity in a
			// workflow gets its own folder for the copied input and result files.
			WFDirectoryInfo myDirectory = new WFDirectoryInfo( this.QualifiedName, executionContext.Activity );

			// create task
			PDFMetadataTaskOptions args = new PDFMetadataTaskOptions();
			// The options are cloned before token resolution so the resolved names and values
			// never overwrite the designer-set items on the activity.
			args.ProxyOptions = Options.Clone();
			args.FileDirectory = myDirectory.FullName;
			args.InputDocument = GetInputFile( executionContext, Options.File, true, myDirectory );
			// Result paths use a new GUID per run, so repeated runs in the same folder do not
			// collide.
			args.ResultPath = Path.Combine( args.FileDirectory, Guid.NewGuid().ToString() + ".xml" );

			args.MetadataResultPath = Path.Combine( args.FileDirectory, Guid.NewGuid().ToString() + ".xml" );
			// The PDF result takes the input name with "_1" before the extension, e.g.
			// "report.pdf" becomes "report_1.pdf" in the working folder.
			args.PDFResultPath = Path.Combine( args.FileDirectory, Path.GetFileNameWithoutExtension( args.InputDocument.WorkflowPath ) + "_1" + Path.GetExtension( args.InputDocument.WorkflowPath ) );

			// ResultFile and RuntimeData are set before the service call, because ProcessResults
			// may run inside that call when the task executes directly.
			ResultFile = new WorkflowFileData( args.PDFResultPath );

			RuntimeData = new PDFMetadataRuntimeInformation()
			{
				MetadataPath = args.ResultPath,
				PDFPath = args.PDFResultPath
			};


			foreach ( PDFMetadataItem item in args.ProxyOptions.Items )
			{
				item.TokenName = tokenService.ResolveTokens( executionContext.Activity, item.TokenName );
				item.TokenValue = tokenService.ResolveTokens( executionContext.Activity, item.TokenValue );

				if ( String.IsNullOrEmpty( item.TokenName ) == false )
				{
					// Token names are trimmed after resolution so surrounding spaces from tokens
					// do not create a different token name.
					item.TokenName = item.TokenName.Trim();
				}
			}

			// execute task and handle result
			ExecuteTaskResult executionResult = service.Execute( CreateExecuteOptions( executionContext ), args );
			// The task token is stored before checking the status, so a pending task can later be
			// matched to this activity.
			this.TaskToken = executionResult.TaskToken;
			if ( executionResult.Status == ExecuteTaskStatus.Pending )
			{
				return ActivityExecutionStatus.Executing;
			}

			return ProcessTaskDirectlyExecutedEvent( executionContext, executionResult.DirectExecuteResults );
		}

		WorkflowFileData GetInputFile( ActivityExecutionContext context, WorkflowFileData optionData, bool required, WFDirectoryInfo myDirectory )
		{
			// A bound file path takes precedence over the one in the options; a new
			// WorkflowFileData is built so the source's path and flags are not changed below.
			var inputData = FilePath ?? optionData;
			inputData = new WorkflowFileData( inputData.WorkflowPath, inputData.Flags );
			WFFileInfo fileInfo = null;
			string fullFilePath;
			if ( inputData.HasFlag( WorkflowFileFlags.AttachmentName ) )
			{
				fullFilePath = WorkflowFileDataExtensions.GetAttachmentPath( context, inputData.WorkflowPath );
				fileInfo = new WFFileInfo( fullFilePath );
				fileInfo = fileInfo.CopyTo( myDirectory, true );
				fullFilePath = fileInfo.FullName;
			}
			else if ( inputData.HasFlag( WorkflowFileFlags.LocalPath ) )
			{
				var tokenService = ActivityUtils.GetTokenService( context );
				var localOrServerFilePath = inputData.WorkflowPath;
				// Local paths are only parsed for tokens, then the file is copied from the local
				// file system into the Windows path behind the working folder.
				localOrServerFilePath = tokenService.ResolveTokens( context.Activity, inputData.WorkflowPath, ResolveTokenMethod.ParseOnly, false ).ResultText;
				FileInfo localFileRef = new FileInfo( localOrServerFilePath );
				fullFilePath = Path.Combine( myDirectory.FullName, localFileRef.Name );
				fileInfo = new WFFileInfo( fullFilePath );
				using ( var windowsDir = myDirectory.GetWindowsFileReference() )
				{
					var localDirectory = new DirectoryInfo( windowsDir.WindowsPath );
					// The working folder may not exist yet on disk, so it is created before the
					// copy.
					if ( !localDirectory.Exists ) localDirectory.Create();
					var localPath = Path.Combine( localDirectory.FullName, localFileRef.Name );
					// Copies overwrite an existing file of the same name, so a rerun replaces the
					// earlier copy.
					localFileRef.CopyTo( localPath, true );
				}
			}
			else //server
			{
				fileInfo = new WFFileInfo( inputData.WorkflowPath );
				fileInfo = fileInfo.CopyTo( myDirectory, true );
				fullFilePath = fileInfo.FullName;
			}

			// Whatever the source kind, the returned data always points at the copy in the working
			// folder and is marked as a server path.
			inputData.WorkflowPath = fullFilePath;
			inputData.Flags = WorkflowFileFlags.ServerPath;
			return inputData;
		}
	}
}
