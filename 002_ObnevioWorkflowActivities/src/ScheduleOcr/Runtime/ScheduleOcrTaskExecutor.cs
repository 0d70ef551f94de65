/*
 * Turns scheduled OCR task options into a distributed-processing job and submits it, returning a
 * ScheduleOcrTaskResults wrapped in a TaskResult. Execute first makes sure the options carry
 * server properties, then Create builds the job arguments: it gets a delegated access token from
 * the repository connection, copies OCR and image-cleanup settings, and collects entry ids from
 * direct targets and container files. ScheduleJobs submits the job and turns any failure into the
 * task result's critical error instead of throwing. The task runtime service is added both when a
 * workflow runtime is added and when an IDpsTaskService is requested and missing.
 */
namespace Obnevio.Workflow.Activities.ScheduleOcr.Runtime
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.ServiceModel;
	using System.Workflow.Runtime;
	using Obnevio.Connection;
	using Obnevio.Connection.Lfso;
	using Obnevio.DistributedProcessing.Common;
	using Obnevio.DistributedProcessing.Modules.OcrLfEntryModuleInterface;
	using Obnevio.Serialization;
	using Obnevio.Workflow.Activities.DistributedProcessing;
	using Obnevio.Workflow.Activities.DistributedProcessing.Runtime;
	using Obnevio.Workflow.Activities.ScheduleOcr;
	using Obnevio.Workflow.Common;
	using Obnevio.Workflow.ComponentModel;
	using Obnevio.Workflow.ComponentModel.IO;
	using Obnevio.Workflow.ComponentModel.Objects;
	using Obnevio.Workflow.Runtime;
	using Obnevio.Workflow.Runtime.Systems;
	using Obnevio.Workflow.Runtime.Systems.Tasks;

	/// <summary>
	/// The executor for the schedule ocr task.
	/// </summary>
	public class ScheduleOcrTaskExecutor : TaskExecutorBase<ITaskOptionsSerialize>
	{
		/// <summary>
		/// Gives a task type a chance to handle a missing service.  This allows a task type to create/mock services on demand.
		/// </summary>
		/// <param name="runtime">The workflow runtime that is trying to create the service.</param>
		/// <param name="taskServiceType">The type of task service that is being requested.</param>
		/// <returns>Whether the service was able to be created.</returns>
		public override bool HandleMissingTaskService(WorkflowRuntime runtime, Type taskServiceType)
		{
			// Any requested type that is IDpsTaskService or derives from it is answered with a new
			// ScheduleOcrTaskService; returning false for other types tells the caller this
			// executor cannot supply them.
			if (typeof(IDpsTaskService).IsAssignableFrom(taskServiceType))
			{
				runtime.AddService(new ScheduleOcrTaskService(this.Runtime, this.TaskType));
				return true;
			}

			return false;
		}

		/// <summary>
		/// Gives a task type a chance to initialize any default behavior anytime the work flow runtime is added.  This is called after the services are setup, but prior to the runtime starting.
		/// </summary>
		/// <param name="runtime">The workflow runtime that is being added to the server.</param>
		public override void NotifyWorkflowRuntimeAdded(WorkflowRuntime runtime)
		{
			// Unlike HandleMissingTaskService, this adds the service unconditionally for every
			// runtime added.
			runtime.AddService(new ScheduleOcrTaskService(this.Runtime, this.TaskType));
		}

		/// <summary>
		/// Executes the task, taking in the requisite options and returning the results.
		/// </summary>
		/// <param name="options">The options for the task</param>
		/// <param name="status">State information about the task executor that can be used.</param>
		/// <returns>The results of the task.</returns>
		protected override ITaskResult Execute(ITaskOptionsSerialize options, TaskExecutorContext status)
		{
			TaskResult taskResult = new TaskResult();
			// Options of any other type skip all work, so the caller gets an empty TaskResult with
			// no result set.
			if (options is ScheduleOcrTaskOptions)
			{
				ScheduleOcrTaskOptions scheduleOcrTaskOptions = options as ScheduleOcrTaskOptions;

				// Server properties are loaded from the server name only when none were set, so
				// options that already carry a server are used as they are.
				if (scheduleOcrTaskOptions.DpsServer == null)
				{
					scheduleOcrTaskOptions.SetDpsServer(
						scheduleOcrTaskOptions.ServerName.LoadServerProperties());
				}

				JobArgs jobArgs = this.Create(scheduleOcrTaskOptions);
				ScheduleOcrTaskResults ocrResults = this.ScheduleJobs(jobArgs, scheduleOcrTaskOptions.DpsServer, taskResult);
				// The generic warning is added only when ScheduleJobs recorded no critical error,
				// so a failure is reported once, either as the exception or as this warning.
				if (!ocrResults.IsSuccess && taskResult.CriticalError == null)
				{
					taskResult.AddWarning(ActivityWarnings.Warning_ScheduleOcr_Failed);
				}

				taskResult.SetResult(ocrResults);
			}

			return taskResult;
		}

		private JobArgs Create(ScheduleOcrTaskOptions options)
		{
			ObnevioTaskProfile profile = options.Profile;

			ConnectionInfo lfsConnectionInfo = profile.Profile.ToConnectionInfo();
			string hostName, repositoryName, delegationTokenUserName, delegationTokenPassword;
			// The delegated token, rather than the profile's own credentials, is what the job
			// carries to reach the repository.
			LFServerInformation lfServerInfo = this.GetDelegationToken(
				lfsConnectionInfo,
				out hostName,
				out repositoryName,
				out delegationTokenUserName,
				out delegationTokenPassword);

			try
			{
				// Attempting to get the server name for the local Host will throw a WER (server is not running).
				WorkflowServerRegistration server = new WorkflowServerRegistration(hostName);
				// If the registration lookup throws, the error is only logged and the host name
				// from GetDelegationToken is kept.
				hostName = server.ServerName;
			}
			catch (Exception ex)
			{
				ExceptionHandler.DiagnosticException(ex);
			}

			OcrJobArgs ocrJobArgs = new OcrJobArgs()
			{
				LfsConnectionArgs = new LfsConnectionArgs()
				{
					RepositoryName = repositoryName,
					ServerHostName = hostName,
					DelegatedAccessTokenPassword = delegationTokenPassword,
					DelegatedAccessTokenUserName = delegationTokenUserName,
					Port = lfServerInfo.Port,
					SecurePort = lfServerInfo.SecurePort
				},
				OcrEngineOptions = this.GetOcrEngineOptions(options.OcrSettingOptions, options.IncludeEntriesInSubFolders),
			};

			ocrJobArgs.ClientUserName = options.SourceWorkflowName;
			ocrJobArgs.ClientApplicationName = "Obnevio Workflow Server 10.2";
			ocrJobArgs.ClientApplicationHostName = Environment.MachineName;
			// Image cleanup runs only when the additional options say cleanup settings were set;
			// otherwise all cleanup fields keep their defaults.
			ocrJobArgs.OcrEngineOptions.PerformImageCleanup = options.AdditionalOptions.ImageCleanupOptionsSet;
			if (options.AdditionalOptions.ImageCleanupOptionsSet)
			{
				ocrJobArgs.OcrEngineOptions.ImageCleanupOptions.Deskew = options.AdditionalOptions.Deskew;
				ocrJobArgs.OcrEngineOptions.ImageCleanupOptions.Despeckle = options.AdditionalOptions.Despeckle;
				ocrJobArgs.OcrEngineOptions.ImageCleanupOptions.HorizontalLineRemoval = options.AdditionalOptions.HorizontalLineRemoval;
				ocrJobArgs.OcrEngineOptions.ImageCleanupOptions.VerticalLineRemoval = options.AdditionalOptions.VerticalLineRemoval;
				ocrJobArgs.OcrEngineOptions.ImageCleanupOptions.Rotate = options.AdditionalOptions.Rotate;
				int speckleSizeResult, rotateResult;
				// Despeckle stays on only if it was requested and the size text parses as an
				// integer; sizes above 10 are reduced, e.g. "25" gives 10 and "4" gives 4, while
				// "abc" turns despeckle off.
				if (ocrJobArgs.OcrEngineOptions.ImageCleanupOptions.Despeckle && int.TryParse(options.AdditionalOptions.SpeckleSizeInPixels, out speckleSizeResult))
				{
					ocrJobArgs.OcrEngineOptions.ImageCleanupOptions.SpeckleSizeInPixels = Math.Min(10, speckleSizeResult);
				}
				else
				{
					ocrJobArgs.OcrEngineOptions.ImageCleanupOptions.Despeckle = false;
				}

				// Rotation follows the same rule: "90" sets 90 degrees, and text that does not
				// parse turns rotation off rather than failing the task.
				if (ocrJobArgs.OcrEngineOptions.ImageCleanupOptions.Rotate && int.TryParse(options.AdditionalOptions.RotationAmountInDegrees, out rotateResult))
				{
					ocrJobArgs.OcrEngineOptions.ImageCleanupOptions.RotationAmountInDegrees = rotateResult;
				}
				else
				{
					ocrJobArgs.OcrEngineOptions.ImageCleanupOptions.Rotate = false;
				}
			}

			// Ids of the direct targets come first, followed by those found under container files.
			List<int> entryIds = this.GetEntryIds(options.TargetEntryFiles, options.Targets);
			ocrJobArgs.AddEntry(entryIds);

			return ocrJobArgs.ConvertToJobArgs();
		}

		private LFServerInformation GetDelegationToken(
			ConnectionInfo connectionInfo,
			out string serverName,
			out string databaseName,
			out string delegationTokenUserName,
			out string delegationTokenPassword)
		{
			DateTime expirationDate;
			LFDelegatedAccessToken newDelegationToken;
			LFServerInformation serverInformation;

			using (LFConnection lfConnection = LFConnection.OpenConnection(connectionInfo))
			{
				// The token expires three days after the current UTC time.
				expirationDate = DateTime.Now.ToUniversalTime() + new TimeSpan(3, 0, 0, 0);

				newDelegationToken = lfConnection.GetDelegatedAccessToken(expirationDate, 0, -1, false);

				// For a local host the name returned by IsLocalhost is used; otherwise the
				// connection's own server name is kept.
				if (!Obnevio.Workflow.CommonWorkflowSR.Specialized.IsLocalhost(lfConnection.ServerName, out serverName))
				{
					serverName = lfConnection.ServerName;
				}

				// All values are copied out before the using block ends and the connection is
				// disposed.
				databaseName = lfConnection.DatabaseName;
				delegationTokenUserName = newDelegationToken.UserName;
				delegationTokenPassword = newDelegationToken.Password;
				serverInformation = lfConnection.CachedServerInformation;
			}

			return serverInformation;
		}

		private class OtherResults
		{
			public int Port { get; set; }

			public int SecurePort { get; set; }
		}

		/// <summary>
		/// Gathers entry ids from two sources: each target's Id, and for each file flagged as a
		/// container that exists, every entry listed at its Windows path. Files without the
		/// container flag, and containers that no longer exist, add nothing.
		/// </summary>
		private List<int> GetEntryIds(List<WorkflowFileData> targetEntryFiles, EntryInformationCollection targets)
		{
			List<int> entryIds = new List<int>();
			entryIds.AddRange(targets.Select(x => x.Id));

			foreach (WorkflowFileData targetEntryFile in targetEntryFiles)
			{
				if (targetEntryFile.HasFlag(WorkflowFileFlags.Container))
				{
					WFFileInfo wffile = new WFFileInfo(targetEntryFile.WorkflowPath);

					if (wffile.Exists)
					{
						// The Windows file reference is disposed as soon as its entries are
						// listed.
						using (WindowsFileRef windowsFileReference = wffile.GetWindowsFileReference())
						{
							EntryInformationCollection subEntries = EntryListing.GetEntries(windowsFileReference.WindowsPath);
							entryIds.AddRange(subEntries.Select(x => x.Id));
						}
					}
				}
			}
			return entryIds;
		}

		private OcrEngineOptions GetOcrEngineOptions(OcrSettingOptions options, bool includeEntriesInSubfolders)
		{
			// Balanced is the starting value, so an optimization value not matched below still
			// yields a usable mode.
			OcrEngineOptions.OcrOptimizationMode mode = OcrEngineOptions.OcrOptimizationMode.Balanced;
			switch (options.Optimization)
			{
				case OmniPageOcrOptimization.Speed:
					mode = OcrEngineOptions.OcrOptimizationMode.Speed;
					break;
				case OmniPageOcrOptimization.Balanced:
					mode = OcrEngineOptions.OcrOptimizationMode.Balanced;
					break;
				case OmniPageOcrOptimization.Accuracy:
					mode = OcrEngineOptions.OcrOptimizationMode.Accuracy;
					break;
			}

			return new OcrEngineOptions()
			{
				Decolumnize = options.Decolumnize,
				Language = options.Language,
				OcrEntriesInSubFolders = includeEntriesInSubfolders,
				OptimizationMode = mode,
				AutoOrient = options.RotateImage
			};
		}

		private ScheduleOcrTaskResults ScheduleJobs(
			JobArgs jobArgs,
			DistributedProcessingServerProperties serverProperties,
			TaskResult result)
		{
			// Starting from JobId.Invalid means any exception before the out parameter is assigned
			// leaves the result marked unsuccessful.
			JobId jobId = JobId.Invalid;

			try
			{
				var dpsSystem = ServerApplication.GetSystem<DistributedProcessingSystem>();
				dpsSystem.RunJobAsyncWithCreate(serverProperties, jobArgs, out jobId);
			}
			catch (FaultException<DpsFault> ex)
			{
				// The raw fault is kept as the error when it carries no detail; with detail it is
				// replaced below.
				result.CriticalError = ex;

				if (ex.Detail != null)
				{
					switch (ex.Detail.ErrorCode)
					{
						// A rejected job becomes DPSTooBusyException carrying the fault's message;
						// every other error code is wrapped in DPSException.
						case DpsErrorCode.JobRejected:
							result.CriticalError = new DPSTooBusyException(ex.Detail.Message, ex);
							break;
						default:
							result.CriticalError = new DPSException(ex);
							break;
					}
				}
			}
			catch (EndpointNotFoundException ex)
			{
				result.CriticalError = new DPSEndpointNotFoundException(WER.FormatErrorMessage(WFErr.DpsEndPointNotFound), ex);
				// Host, port and name of the target server are attached to the exception data so
				// the failed endpoint can be identified.
				result.CriticalError.Data["Host"] = serverProperties.Host;
				result.CriticalError.Data["Port"] = serverProperties.Port;
				result.CriticalError.Data["Name"] = serverProperties.Name;
			}
			catch (Exception ex)
			{
				result.CriticalError = ex;
			}

			// Success is derived only from whether a valid job id came back; job and group numbers
			// are read from the id even when it is invalid.
			return new ScheduleOcrTaskResults()
			{
				IsSuccess = !jobId.Equals(JobId.Invalid),
				JobNumber = jobId.JobNo,
				GroupNumber = jobId.JobGroupId.GroupNum,
			};
		}
	}
}
