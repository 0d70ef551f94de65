/*
 * Connects the script task runtime to the workflow. It names the method a script enters through,
 * builds the one argument the script receives and tears that argument down afterwards. It also
 * lets code outside the activity reach the activity's ActivityExecutionContext to record tracking
 * data and to set or resolve tokens. Those contexts live in a static concurrent dictionary keyed
 * by callback queue, workflow instance id and activity name. TryTrack, TrySetToken and
 * TryResolveToken succeed only between a SetScriptControllerContext call and the matching
 * RemoveScriptControllerContext for the same key.
 */
using System;
using System.Collections.Concurrent;
using System.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Runtime.Systems.Tasks;
using Obnevio.Workflow.Runtime.Scripting;
using Obnevio.Workflow.Runtime.Scripting.Commands;
using WorkflowActivity.Scripting;


namespace Obnevio.Workflow.Activities.Scripting.Runtime
{
    internal sealed class ScriptController : IScriptController
    {
        /// <summary>
        /// Static, so one map is shared by every controller and workflow instance in the process;
        /// ConcurrentDictionary lets registrations and lookups from different threads run safely
        /// side by side.
        /// </summary>
        private static ConcurrentDictionary<string, ScriptControllerContext> contexts = new ConcurrentDictionary<string, ScriptControllerContext>();

        internal class ScriptControllerContext
        {
            public ActivityExecutionContext Context { get; set; }
            public Guid InstanceId { get; set; }
            public String ActivityName { get; set; }
        }

        /// <summary>
        /// Assigns through the indexer, so registering the same queue, instance and activity again
        /// replaces the earlier context instead of throwing.
        /// </summary>
        internal static void SetScriptControllerContext( ActivityExecutionContext context, IComparable callbackQueue, Guid instanceId, String activityName )
        {
            string key = GenerateKey( callbackQueue, instanceId, activityName );

            ScriptControllerContext scriptControllerContext = new ScriptControllerContext();
            scriptControllerContext.ActivityName = activityName;
            scriptControllerContext.InstanceId = instanceId;
            scriptControllerContext.Context = context;
            contexts[key] = scriptControllerContext;
        }

        /// <summary>
        /// TryRemove ignores a key that is not present, so removing twice or removing an
        /// unregistered context is harmless.
        /// </summary>
        internal static void RemoveScriptControllerContext( IComparable callbackQueue, Guid instanceId, String activityName )
        {
            string key = GenerateKey( callbackQueue, instanceId, activityName );

            ScriptControllerContext scriptControllerContext = null;
            contexts.TryRemove( key, out scriptControllerContext );
        }

        internal static ScriptControllerContext GetScriptControllerContext( IComparable callbackQueue, Guid instanceId, String activityName )
        {
            string key = GenerateKey( callbackQueue, instanceId, activityName );

            ScriptControllerContext value = null;
            if ( contexts.TryGetValue( key, out value ) )
            {
                return value;
            }
            return null;
        }

        /// <summary>
        /// For example, queue "Q1", an instance id and activity "Script1" give
        /// "Q1_&lt;id&gt;_Script1". String.Format writes a null queue or name as an empty string,
        /// so lookups with null use the same key as registration.
        /// </summary>
        private static String GenerateKey( IComparable callbackQueue, Guid instanceId, String activityName )
        {
            return String.Format( "{0}_{1}_{2}", callbackQueue, instanceId, activityName );
        }

        /// <summary>
        /// Ignores status. The script is entered through a method named "ExecuteScript" on
        /// ScriptBase, searched for along the path given in options.
        /// </summary>
        public ScriptEntryPointDefinition CreateEntryPointDefinition( ScriptTaskOptions options, TaskExecutorContext status )
        {
            return new ScriptEntryPointDefinition( options.SearchPath, typeof( ScriptBase ), "ExecuteScript" );
        }

        public object[] CreateScriptArguments( ScriptTaskOptions options, TaskExecutorContext status )
        {
            int timeoutMinutes = ( int ) ServerApplication.GetOptions().GetServerOption( WorkflowServerOptionType.ScriptTimeout );

            string assemblyName = string.Format( "{0}, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null", ServerApplication.Instance.GetWorkflowDisplayName( status.WorkflowId ) );

            ObnevioApi obnevioApi = new ObnevioApi( options.StartingEntry, options.BoundEntry, options.Profile );
            WorkflowApi wfApi = new WorkflowApi( status, options.CallbackQueue, options, assemblyName, TimeSpan.FromMinutes( timeoutMinutes ) );
            DesignTools ds = new DesignTools();
            ScriptExecutionContext context = new ScriptExecutionContext( obnevioApi, wfApi, ds, options.ActivityName, TimeSpan.FromMinutes( timeoutMinutes ) );

            return new object[] { context };
        }

        /// <summary>
        /// Passes the errors through unchanged.
        /// </summary>
        public Exception[] ProcessScriptExceptions( ScriptTaskOptions options, TaskExecutorContext status, Exception[] errors )
        {
            return errors;
        }

        /// <summary>
        /// Tolerates a null array and skips any element that is not a ScriptExecutionContext.
        /// WorkflowApi.Clear runs before and outside the try, while any exception from Dispose is
        /// swallowed so the remaining arguments are still processed.
        /// </summary>
        public void CleanupScriptArguments( object[] args )
        {
            if ( args != null )
            {
                foreach ( object s in args )
                {
                    //When the work flow does not exit cleanly, we need to clean up
                    // the contexts
                    if ( s is ScriptExecutionContext )
                    {
                        ScriptExecutionContext context = ( ScriptExecutionContext ) s;
                        WorkflowApi workflowApi = ( WorkflowApi ) context.WorkflowApi;
                        workflowApi.Clear();
                        try
                        {
                            if ( context != null ) ( ( IDisposable ) context ).Dispose();
                        } catch
                        {
                            //no-op
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Looks the context up using the task's instance id. It returns false and does nothing
        /// when no context is registered or the registered entry has no ActivityExecutionContext.
        /// </summary>
        internal static bool TryTrack( TaskExecutorContext taskExecutorContext, IComparable queueName, String activityName, String trackingKey, object trackingData )
        {
            ScriptControllerContext cxt = GetScriptControllerContext( queueName, taskExecutorContext.InstanceId, activityName );

            if ( cxt != null && cxt.Context != null )
            {
                ScriptTrackingCommand command = new ScriptTrackingCommand( trackingKey, trackingData );
                command.Execute( cxt.Context );
                return true;
            }

            return false;
        }

        /// <summary>
        /// The activityToken flag is passed unchanged to SetTokenCommand; the return value only
        /// reports whether a context was found and the command ran.
        /// </summary>
        internal static bool TrySetToken( TaskExecutorContext taskExecutorContext, IComparable queueName, String activityName, string tokenName, object tokenValue, bool activityToken )
        {
            ScriptControllerContext cxt = GetScriptControllerContext( queueName, taskExecutorContext.InstanceId, activityName );

            if ( cxt != null && cxt.Context != null )
            {
                SetTokenCommand command = new SetTokenCommand( tokenName, tokenValue, activityToken );
                command.Execute( cxt.Context );
                return true;
            }

            return false;
        }

        /// <summary>
        /// The out value is set to null first so it is defined on the false path. On success it
        /// holds whatever the command returned, which may itself be null, so callers must rely on
        /// the bool rather than the value to detect success.
        /// </summary>
        internal static bool TryResolveToken( TaskExecutorContext taskExecutorContext, IComparable queueName, string activityName, string textToResolve, ResolveTokenMethod tokenMethod, Boolean makeBlank, out object value )
        {
            value = null;
            ScriptControllerContext cxt = GetScriptControllerContext( queueName, taskExecutorContext.InstanceId, activityName );

            if ( cxt != null && cxt.Context != null )
            {
                ScriptTokenCommand scriptTokenCommand = new ScriptTokenCommand();
                scriptTokenCommand.ReplaceWithBlank = makeBlank;
                scriptTokenCommand.ResolveMethod = tokenMethod;
                scriptTokenCommand.Text = textToResolve;
                value = scriptTokenCommand.Execute( cxt.Context );
                return true;
            }

            return false;
        }
    }
}
