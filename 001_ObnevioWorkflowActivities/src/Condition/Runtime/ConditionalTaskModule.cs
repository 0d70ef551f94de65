/*
 * Runs conditional tasks for a workflow task executor. Execute picks a path by options type: it
 * either evaluates a set of named composite conditions into a ConditionalTaskResult, or prepares a
 * wait condition against a repository entry into a WaitConditionTaskResult. An exception that
 * escapes either path becomes the result's CriticalError, and per-condition failures gathered as
 * warnings are attached afterwards. Initialize must run before the service hooks, because every
 * ConditionService added to a workflow runtime is built from the task runtime and task type
 * captured there. The wait path first walks the condition tree to decide which folder information
 * it needs. It then works against a fresh connection, and retries once with termination checking
 * on if the first attempt fails with an invalid-connection or terminated-session error.
 */
using System;
using System.Collections.Generic;
using Obnevio.Collections;
using Obnevio.Connection.Lfso;
using Obnevio.Workflow.Configuration;
using Obnevio.Workflow.Runtime;
using Obnevio.Workflow.Runtime.Systems;
using Obnevio.Workflow.Runtime.Systems.Delegator;
using Obnevio.Workflow.Runtime.Systems.Tasks;
using System.Workflow.Runtime;

namespace Obnevio.Workflow.Activities.Condition.Runtime
{
	public class ConditionalTaskModule : IExecutor
	{
		/// <summary>
		/// Null when Initialize received a runtime that does not implement ITaskRuntime, because of
		/// the "as" cast; the ConditionService instances then receive that null.
		/// </summary>
		private ITaskRuntime runtime;
		/// <summary>
		/// Stays null when Initialize got no configuration; it is handed to every ConditionService
		/// as its TaskType.
		/// </summary>
		private string taskType;


		#region IExecutor Members

		public virtual void Initialize( Obnevio.Workflow.Runtime.Systems.Delegator.IRuntime runtime, TaskExecutorElement configuration )
		{
			this.runtime = runtime as ITaskRuntime;
			if( configuration != null )
				taskType = configuration.TaskType;
		}

		public IResult Execute(object options, SubsystemContextBase statusContext)
		{
			TaskResult result = new TaskResult();
			List<object> warnings = new List<object>();

			try
			{
				object taskResult = null;
				// Any options object that is not ConditionalTaskOptions is cast to
				// WaitConditionTaskOptions, so an unexpected type throws InvalidCastException,
				// which ends up in CriticalError like any other failure.
				if( options is ConditionalTaskOptions )
					taskResult = this.ExecuteConditions( (ConditionalTaskOptions)options, (TaskExecutorContext)statusContext, warnings );
				else
					taskResult = this.ExecuteWaitCondition( (WaitConditionTaskOptions)options, (TaskExecutorContext)statusContext );

				result.SetResult( taskResult );
			}
			catch( Exception ex )
			{
				Exception e = ex;
				// LFSO errors are rewrapped in a new LFSOException so the critical error carries
				// that type; other exceptions are stored unchanged.
				if( Obnevio.Connection.LFSOException.IsLFSOException( ex ) == true )
					e = new Obnevio.Connection.LFSOException( ex );

				result.CriticalError = e;
			}

			// Runs after the try/catch, so warnings gathered before a critical failure are still
			// reported alongside it.
			foreach( object warning in warnings )
			{
				result.AddWarning( warning );
			}

			return result;
		}

		public bool HandleMissingTaskService( WorkflowRuntime runtime, Type taskServiceType )
		{
			// Only service types compatible with IConditionService are supplied; false tells the
			// caller that nothing was added for any other type.
			if( typeof( IConditionService ).IsAssignableFrom( taskServiceType ) )
			{
				runtime.AddService( new ConditionService( this.runtime, taskType ) );
				return true;
			}

			return false;
		}

		/// <summary>
		/// Each new workflow runtime gets its own ConditionService up front, so the missing-service
		/// path above is only a fallback.
		/// </summary>
		public void NotifyWorkflowRuntimeAdded( WorkflowRuntime runtime )
		{
			runtime.AddService( new ConditionService( this.runtime, taskType ) );
		}


		public void NotifyWorkflowRuntimeDeleted(WorkflowRuntime runtime)
		{

		}


		public virtual void PerformMaintenance( SubsystemContextBase subsystemContext, GCContext collectionContext )
		{

		}

		#endregion

		/// <summary>
		/// Has two modes. With no evaluation order, every condition is evaluated independently.
		/// With an order, only the listed names are evaluated, in sequence, with optional
		/// short-circuiting.
		/// </summary>
		protected Object ExecuteConditions( ConditionalTaskOptions options, TaskExecutorContext status, List<object> warnings )
		{
			ConditionalTaskResult result = new ConditionalTaskResult();

			// A single container is shared by all evaluations; each condition registers a fresh
			// ConditionTraceContext in it before evaluating, and its trace is read back from that
			// context afterwards.
			Obnevio.ComponentModel.ServiceContainer serviceContainer = new global::Obnevio.ComponentModel.ServiceContainer();

			if( options.OrderOfEvaluation == null || options.OrderOfEvaluation.Count == 0 )
			{
				foreach( KeyValuePair<string, CompositeActivityCondition> kvp in options.Conditions )
				{
					try
					{
						ConditionTraceContext context = new ConditionTraceContext();
						serviceContainer.AddService( typeof( ConditionTraceContext ), context );
						result.Results[kvp.Key] = kvp.Value.Evaluate( null, serviceContainer );
						result.Traces[kvp.Key] = context.CurrentItem.GenerateTraceLog(0);
					}
					catch( Exception ex )
					{
						result.Results[kvp.Key] = false;
						result.Traces[kvp.Key] = ex.Message;
						warnings.Add( ex );
					}
				}
			}
			else
			{
				bool previousOutcome = false;
				foreach( string name in options.OrderOfEvaluation )
				{
					// In case the condition is deleted by user or named changed
					CompositeActivityCondition condition;
					// Names in the order that have no matching condition produce no entry in
					// Results or Traces.
					if( options.Conditions.TryGetValue( name, out condition ) == false )
						continue;

					// previousOutcome is never reset, so once any condition is true, every later
					// one is recorded as false without evaluation and without a trace. For
					// example, with order A, B, C and short-circuiting on: A is false, B is true,
					// and C is set to false unevaluated.
					if( options.ShortCircuited && previousOutcome )
					{
						result.Results[name] = false;
						continue;
					}

					// If the evaluate method runs into exception we catch it in the task result
					ConditionTraceContext context = new ConditionTraceContext();
					serviceContainer.AddService( typeof( ConditionTraceContext ), context );
					
					// Unlike the unordered loop, this is not caught here, so an exception escapes
					// to Execute, the partial result is dropped and the exception becomes the
					// CriticalError.
					previousOutcome = condition.Evaluate(null, serviceContainer);
					result.Results[name] = previousOutcome;
					result.Traces[name] = context.CurrentItem.GenerateTraceLog(0);
				}
			}

			return result;
		}

		#region Wait Condition logic
		protected Object ExecuteWaitCondition( WaitConditionTaskOptions options, TaskExecutorContext status )
		{
			// First determine the folder condition context
			FolderConditionHint folderConditionHint = ProcessFolderConditions( options.WaitCondition );

			IObnevioWaitCondition waitCondition = options.WaitCondition;

			// The profile is converted once, and the retry below reuses the same ConnectionInfo
			// with only CheckForTermination changed.
			Obnevio.Connection.ConnectionInfo appServerInfo = options.WaitProfile.Profile.ToConnectionInfo();
			appServerInfo.CheckForTermination = false;

			try
			{
				return ExecuteWaitCondition( options, folderConditionHint, waitCondition, appServerInfo );
			}
			catch( Exception ex )
			{
				if( Obnevio.Connection.LFSOException.IsLFSOException( ex ) == true )
				{
					Obnevio.Connection.LFSOException c = new Obnevio.Connection.LFSOException( ex );

					// Only these two error codes lead to a second attempt with termination
					// checking; any other error is rethrown with its original stack by the bare
					// throw.
					if( c.ErrorCode == (int)Obnevio.Connection.LfsoErrorEnum.InvalidConnection ||
						c.ErrorCode == (int)CrErrorEnum.LFCR_E_SESSION_TERMINATED )
					{
						appServerInfo.CheckForTermination = true;
						// The retry is not guarded, so a second failure propagates to Execute.
						return ExecuteWaitCondition( options, folderConditionHint, waitCondition, appServerInfo );
					}
				}

				throw;
			}
		}

		/// <summary>
		/// Opens its own connection, and disposes both the connection and the wait entry before
		/// returning, so only plain IDs and flags leave this method in the result.
		/// </summary>
		private static WaitConditionTaskResult ExecuteWaitCondition( WaitConditionTaskOptions options, FolderConditionHint folderConditionHint, IObnevioWaitCondition waitCondition, Obnevio.Connection.ConnectionInfo info )
		{
			WaitConditionTaskResult result = new WaitConditionTaskResult();

			using( Obnevio.Connection.Lfso.LFConnection connection = Obnevio.Connection.Lfso.LFConnection.OpenConnection( info ) )
			{
				Obnevio.Connection.Lfso.LFDatabase database = connection.Repository;

				using( Obnevio.Connection.Lfso.ILFEntry entry = database.GetEntryById( options.WaitEntry.Id ) )
				{
					result.Repository = database.DatabaseName;
					result.EntryId = options.WaitEntry.Id;

					// For ordinary entries, the parent folder ID is fetched unless the hint is
					// RequiresCurrentFolder. For folders, searches and tag lists, the block below
					// overrides this: the parent is fetched only for
					// RequiresWaitEntryParentFolder, and RequiresWaitEntry is marked as an
					// explicit folder condition instead. For example, with hint RequiresWaitEntry
					// a document gets its parent ID, while a folder gets ParentEntryId 0 and
					// ExplicitFolderCondition true.
					bool checkParentFolder = folderConditionHint != FolderConditionHint.RequiresCurrentFolder;
					if( entry.EntryType == Obnevio.Connection.Lfso.LFEntryType.Folder ||
					    entry.EntryType == Obnevio.Connection.Lfso.LFEntryType.Search ||
					    entry.EntryType == Obnevio.Connection.Lfso.LFEntryType.Taglist )
					{
						result.ExplicitFolderCondition = ( folderConditionHint == FolderConditionHint.RequiresWaitEntry );
						checkParentFolder = ( folderConditionHint == FolderConditionHint.RequiresWaitEntryParentFolder );
					}

					// Determine if we need parent folder information
					if( checkParentFolder == true )
					{
						using( Obnevio.Connection.Lfso.ILFFolder parent = entry.ParentFolder )
						{
							// An entry with no parent folder gets 0, the same value used when the
							// parent is not needed.
							result.ParentEntryId = parent != null ? parent.ID : 0;
						}
					}
					else
						result.ParentEntryId = 0;

					// Determine if we need referenced entry information
					result.CreateReferencedEntryEvent = entry.IsShortcut;
					// For shortcuts, the ID of the referenced entry is recorded as well.
					if( result.CreateReferencedEntryEvent == true )
					{
						using( Obnevio.Connection.Lfso.ILFEntry referencedEntry = ( (Obnevio.Connection.Lfso.ILFShortcut)entry ).EntryReferenced )
						{
							result.ReferencedEntryId = referencedEntry.ID;
						}
					}

					// set the initial condition state (to be populated by condition)
					PropertyBag initialWaitCondtitionState = new Obnevio.Collections.PropertyBag();
					// state carries the entry and a trace context for the conditions to read,
					// while initialWaitCondtitionState is filled in by the wait condition and
					// checked below for the NeverBeSatisfied key.
					PropertyBag state = new Obnevio.Collections.PropertyBag();

					// set context so GetCurrentEntry will work
					CacheHelper.SetEntry( entry, state );
					CacheHelper.SetTraceContext( new ConditionTraceContext(), state );

					// process the wait conditions
					bool isWaitable = false;
					if( waitCondition != null )
					{
						waitCondition.InitialState = initialWaitCondtitionState;
						isWaitable = waitCondition.ProcessWaitConditions( connection, initialWaitCondtitionState, state );
					}

					// An initial evaluation happens only when the condition did not report itself
					// as waitable and the options ask for one.
					if( isWaitable == false && options.PerformInitialEvaluation )
					{
						bool traceLogFromCondition = true;
						try
						{
							result.InitiallySatisfied = waitCondition.Evaluate( connection, initialWaitCondtitionState, state );
						}
						catch( Workflow.ComponentModel.CannotBeEvaluatedException ex )
						{
							result.InitiallySatisfied = false;
							traceLogFromCondition = false;
							// A condition that cannot be evaluated now counts as not initially
							// satisfied and leaves no trace log; one that can never be evaluated
							// fails the whole task.
							if( ex.CanNeverBeEvaluated == true )
								throw;
						}

						if( traceLogFromCondition == true )
							result.TraceLog = CacheHelper.GetTraceContext( state ).CurrentItem.GenerateTraceLog(0);
					}

					result.ActualWaitCondition = options.WaitCondition;

					if( initialWaitCondtitionState.ContainsKey( "NeverBeSatisfied" ) == true )
					{
						result.NeverBeSatisfied = true;
						// The "as string" cast leaves the reason null if the condition stored a
						// non-string value under this key.
						result.NeverBeSatisfiedReason = initialWaitCondtitionState["NeverBeSatisfied"] as string;
					}
				}
			}

			return result;
		}
		#endregion


		/// <summary>
		/// Walks the condition tree depth-first and returns the strongest folder need.
		/// RequiresWaitEntry wins immediately, then RequiresWaitEntryParentFolder, and
		/// RequiresCurrentFolder is the default. An Adaptive hint is resolved through
		/// IDependentFolderCondition; otherwise it stays Adaptive and counts as no extra need. For
		/// example, children [parent-folder condition, composite containing a wait-entry condition]
		/// return RequiresWaitEntry.
		/// </summary>
		private FolderConditionHint ProcessFolderConditions(ICompositeActivityCondition compositeCondition)
		{
			FolderConditionHint currentActualHint = FolderConditionHint.RequiresCurrentFolder;

			foreach(IActivityCondition act in compositeCondition.Conditions)
			{
				FolderConditionAttribute folderCondition = Obnevio.AttributeHelper.GetAttribute<FolderConditionAttribute>(act);
				if(folderCondition != null)
				{
					FolderConditionHint actualHint;
					// Determine if we have an adaptive folder hint 
					if( folderCondition.Hint == FolderConditionHint.Adaptive )
					{
						// See if we have a good value to hint at from
						// the condition
						if( act is IDependentFolderCondition )
						{
							actualHint = ((IDependentFolderCondition)act).GetActualHint();
						}
						else
						{
							actualHint = folderCondition.Hint;
						}
					}
					else
					{
						actualHint = folderCondition.Hint;
					}

					// If one condition requires the wait entry, then that
					// hint is used
					if(actualHint == FolderConditionHint.RequiresWaitEntry)
						return actualHint;

					// Otherwise, if one condition requires the parent folder, then the 
					// hint is set to parent folder
					if(actualHint == FolderConditionHint.RequiresWaitEntryParentFolder)
						currentActualHint = actualHint;
				}

				// Check to see if we are a composite activity condition, if
				// so evaluate it accordingly
				if(act is ICompositeActivityCondition)
				{
					// A composite condition is checked both for its own attribute above and for
					// its children here, so a need anywhere in the subtree propagates up.
					FolderConditionHint compositeHint = ProcessFolderConditions((ICompositeActivityCondition)act);                    
					if(compositeHint == FolderConditionHint.RequiresWaitEntry)
						return compositeHint;

					if(compositeHint == FolderConditionHint.RequiresWaitEntryParentFolder)
						currentActualHint = compositeHint;
				}
			}

			return currentActualHint;
		}
		/// <summary>
		/// Adapts the captured task type to TaskRuntimeServiceBase; all other behaviour comes from
		/// the base class.
		/// </summary>
		class ConditionService : TaskRuntimeServiceBase, IConditionService
		{
			string taskType;
			public ConditionService(ITaskRuntime runtime, string taskType) : base(runtime)
			{
				this.taskType = taskType;
			}

			protected override string TaskType
			{
				get { return taskType; }
			}
		}
	}
}
