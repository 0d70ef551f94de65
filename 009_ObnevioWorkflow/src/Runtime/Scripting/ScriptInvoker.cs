/*
 * Runs compiled script methods inside a non-default application domain for the host. The host
 * creates the invoker in the script domain and calls LoadEntryPoints to cache the matching
 * methods. It may call InjectNecessaryStatics to copy connection redirections into this domain,
 * then calls ExecuteEntryPoints. That method creates a fresh instance for each method, invokes it
 * and returns the collected exceptions after TranslateException rewrites them. A static map from
 * instance id to the running invoker lets TerminateScript abort the executing thread. The remoting
 * lifetime comes from the domain hook's lease time and from a sponsor that Dispose and
 * ExecuteEntryPoints stop.
 */
using Obnevio.Connection;
using Obnevio.Workflow.ComponentModel.AppDomains;
using Obnevio.Workflow.ComponentModel.DataContracts;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Remoting.Lifetime;
using System.Text;
using System.Threading;
using System.Workflow.Runtime;

namespace Obnevio.Workflow.Runtime.Scripting
{
  /// <summary>
  /// Object used by the ScriptSystem to invoke handlers remotely
  /// </summary>
  [Serializable]
  public class ScriptInvoker : MarshalByRefObject, IServiceProvider, IDisposable
  {
    /// <summary>
    /// Shared by all invokers in this domain, with keys compared case-insensitively.
    /// ExecuteEntryPoints adds an entry for the length of a run, and TerminateScript removes one to
    /// find the thread to abort.
    /// </summary>
    static ConcurrentDictionary<string, ScriptInvoker> instanceIdToScriptThreadMap = new ConcurrentDictionary<string, ScriptInvoker>(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Set once from the domain hook during construction and applied to the lease in
    /// InitializeLifetimeService.
    /// </summary>
    TimeSpan leaseTimeout;
    string id = Guid.NewGuid().ToString();

    [NonSerialized]
    Thread currentThread = null;
    [NonSerialized]
    ScriptSponsor sponsor = new ScriptSponsor();
    [NonSerialized]
    List<MethodInfo> methodsToInvoke = new List<MethodInfo>();
    [NonSerialized]
    List<string> trace = new List<string>();

    [NonSerialized]
    StringBuilder entryPointTracer = new StringBuilder();

    public ScriptInvoker()
    {
      // Every invoker is registered with the domain hook until Dispose unregisters it; the
      // returned timespan becomes the lease length.
      leaseTimeout = ScriptDomainHook.Instance.RegisterInvoker(this);
    }

    public string Id { get { return id; } }

    public void PrepareArguments(object[] arguments)
    {
      if (arguments != null)
      {
        for (int i = 0; i < arguments.Length; i++)
        {
          // Only ScriptArgumentBase entries receive the sponsor; other entries and a null array
          // are left alone.
          if (arguments[i] is ScriptArgumentBase arg)
          {
            arg.AddSponsor(this.sponsor);
          }
        }
      }
    }

    public object GetService(Type serviceType)
    {
      // no services are required from the host at runtime
      return null;
    }

    /// <summary>
    /// This enhances the trace providing the current list of Assemblies in this domain
    /// </summary>
    /// <returns>The enhanced trace</returns>
    internal string[] TraceDomain()
    {
      // Copies the recorded exception texts first, then appends the full name of each assembly
      // loaded in the current domain.
      List<string> domainTrace = new List<string>(trace);
      foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
      {
        domainTrace.Add(assembly.FullName);
      }
      return domainTrace.ToArray();
    }

    internal string GetEntryPointTrace()
    {
      return entryPointTracer.ToString();
    }

    internal int LoadEntryPoints(string scriptAssemblyFile, ScriptEntryPointDefinition entryPointDefinition)
    {
      try
      {
        // Pointing the definition's logger at this invoker's builder lets the namespace search
        // write its trace where GetEntryPointTrace reads it later.
        entryPointDefinition.Logger = entryPointTracer;
        methodsToInvoke = new List<MethodInfo>(ScriptDomainHook.Instance.CacheEntryPointsByNamespaceSearch(scriptAssemblyFile, entryPointDefinition));
      }
      catch (Exception ex)
      {
        // The failure is recorded in both traces before the rethrow, so a caller that catches it
        // can still read TraceDomain or GetEntryPointTrace.
        trace.Add(ex.ToString());
        entryPointTracer.Append(ex.Message).AppendLine().Append(ex.ToString());
        throw;
      }
      // The count lets the caller reject zero or multiple matches before anything executes.
      return methodsToInvoke.Count;
    }

    internal void InjectNecessaryStatics(IEnumerable<KeyValuePair<int, RedirectMap>> serverRedirects, IEnumerable<KeyValuePair<string, List<ConnectionRedirect>>> userRedirects)
    {
      if (serverRedirects != null)
      {
        foreach(KeyValuePair<int, RedirectMap> kvp in serverRedirects)
        {
          ConnectionManager.SetRedirection(kvp.Key, kvp.Value);
        }
      }
      if (userRedirects != null)
      {
        // User redirects are flattened: each ConnectionRedirect in every list is applied, and the
        // string keys are not used.
        foreach (KeyValuePair<string, List<ConnectionRedirect>> kvp in userRedirects)
        {
          foreach (ConnectionRedirect connectionRedirect in kvp.Value)
          {
            ConnectionManager.SetRedirection(connectionRedirect);
          }
        }
      }
    }

    public Exception[] ExecuteEntryPoints(string scriptNamespace, string methodName, string instanceId, object[] args)
    {
      // Execution is refused in the default domain; scripts run only in a separate domain.
      if (!AppDomain.CurrentDomain.IsDefaultAppDomain())
      {
        List<Exception> errors = new List<Exception>();

        try
        {
          currentThread = Thread.CurrentThread;
          // Assigning through the indexer overwrites any invoker already registered under the same
          // instance id.
          instanceIdToScriptThreadMap[instanceId] = this;
          // The sponsor is registered only when this object actually has an ILease.
          ILease lease = this.GetLifetimeService() as ILease;
          if (lease != null)
          {
            lease.Register(this.sponsor);
          }

          PrepareArguments(args);

          foreach (MethodInfo method in methodsToInvoke)
          {
            try
            {
              // Each method gets a new instance of its reflected type, which Activator needs to
              // have a public parameterless constructor.
              object scriptInstance = Activator.CreateInstance(method.ReflectedType);
              try
              {
                // A returned Exception counts as a failure, and other return values are discarded.
                // A thrown exception arrives wrapped in TargetInvocationException and is caught
                // below, so one failing method does not stop the later ones.
                if (method.Invoke(scriptInstance, args) is Exception ex)
                {
                  errors.Add(TranslateException(ex));
                }
              }
              finally
              {
                if (scriptInstance is IDisposable disposable)
                {
                  disposable.Dispose();
                }
              }
            }
            catch (Exception ex)
            {
              errors.Add(TranslateException(ex));
            }
          }
        }
        finally
        {
          currentThread = null;
        }

        // Runs after the try block completes: it drops this run from the termination map and stops
        // lease renewal.
        instanceIdToScriptThreadMap.TryRemove(instanceId, out ScriptInvoker _ignoredScriptInvoker);
        this.sponsor.ContinueSponsoring = false;
        return errors.ToArray();
      }
      else
      {
        throw WER.NewInvalidOperationException(WorkflowErrors.ScriptSystemExecutionFailed);
      }
    }

    /// <summary>
    /// TerminateScript also calls this after aborting a run.
    /// </summary>
    public void Dispose()
    {
      this.sponsor.ContinueSponsoring = false;
      methodsToInvoke.Clear();
      ScriptDomainHook.Instance.UnregisterInvoker(this);
      GC.SuppressFinalize(this);
    }

    public override object InitializeLifetimeService()
    {
      // Applies leaseTimeout both to the initial lease and to the renewal granted on each call;
      // when the base returns no ILease, null is returned.
      object lease = base.InitializeLifetimeService() as ILease;
      if (lease != null && lease is ILease liftLease)
      {
        liftLease.InitialLeaseTime = leaseTimeout;
        liftLease.RenewOnCallTime = leaseTimeout;
      }
      return lease;
    }


    /// <summary>
    /// Ensure that all exceptions are serializable and not connected to Obnevio.Workflow.Applications
    /// </summary>
    Exception TranslateException(Exception error)
    {
      // Any "LFSxException" is rewrapped and returned directly
      if (LFSOException.IsLFSOException(error))
      {
        // Exceptions recognised as LFSOException are rewrapped directly, without walking their
        // inner exceptions.
        error = new LFSOException(error);
        return error;
      }

      Exception originalError = error;

      // Walks the inner-exception chain and pushes each exception. The chain counts as custom if
      // AssemblyHasPublicKeyToken returns false for any exception's assembly against the three
      // listed tokens.
      System.Collections.Generic.Stack<Exception> errorStack = new System.Collections.Generic.Stack<Exception>();
      bool hasCustomExceptions = false;
      while(error != null)
      {
        if (!CommonWorkflowSR.Applications.AssemblyHasPublicKeyToken(error.GetType().Assembly, new string[] { "d8428ff9263e6cda", "607dd73ee2bd1c00", "b77a5c561934e089" }))
        {
          hasCustomExceptions = true;
        }
        errorStack.Push(error);
        error = error.InnerException;
      }

      // Popping rebuilds the chain innermost first, so each new WrappedException wraps the one
      // built before it. For chain A→B→C the pushes are A, B, C, and the pops build W(C,null),
      // then W(B,W(C)), then W(A,W(B,W(C))). A chain with no custom exception is returned
      // unchanged.
      if (hasCustomExceptions && errorStack.Count > 0)
      {
        error = null;
        while(errorStack.Count > 0)
        {
          error = new WrappedException(errorStack.Pop(), error);
        }
        return error;
      }
      return originalError;
    }

    internal void TerminateScript(string instanceId)
    {
      try
      {
        // The map is static, so the invoker found may be a different object from this one.
        // TryRemove lets only one caller act on a run, and failures from aborting or disposing are
        // logged with the instance id instead of being thrown.
        if (instanceIdToScriptThreadMap.TryRemove(instanceId, out ScriptInvoker scriptInvoker))
        {
          scriptInvoker.currentThread.Abort();
          scriptInvoker.Dispose();
        }
      }
      catch (Exception ex)
      {
        ex.Data["InstanceId"] = instanceId;
        WfLog.HandleException(ex);
      }
    }
  }
}
