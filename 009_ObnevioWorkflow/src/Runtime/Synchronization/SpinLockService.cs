using System;
using System.Threading;
using System.Collections.Concurrent;
using Obnevio.Workflow.Activities;

namespace Obnevio.Workflow.Runtime.Synchronization
{
	///<summary>
	/// SpinLock service
	///</summary>
	public class SpinLockService : System.Workflow.Runtime.Hosting.WorkflowRuntimeService, ISpinLockService
	{
		/// <summary>
		/// Maps a scoping string to its lock, comparing keys without regard to case, so "Doc" and
		/// "DOC" share one lock.
		/// </summary>
		class SpinLockMap : ConcurrentDictionary<string, SpinWaitLock>
		{
			string name="GLOBAL";
			public SpinLockMap ():base(StringComparer.OrdinalIgnoreCase)
			{

			}

			public SpinLockMap (string name):base(StringComparer.OrdinalIgnoreCase)
			{
				this.name = name;
			}
			public string Name{
				get{ return name;}
			}
		}
		
		/// <summary>
		/// Shared by every runtime in the process, so global locks exclude instances across
		/// runtimes; workflowMap is per service instance.
		/// </summary>
		static SpinLockMap globalMap = new SpinLockMap();
		static ReaderWriterLockSlim globalLock = new ReaderWriterLockSlim();

		SpinLockMap workflowMap;
		ReaderWriterLockSlim workflowMapLock = new ReaderWriterLockSlim();

		///<summary>
		/// Acquire a lock on the given scoping criteria, so the object can be modified.
		///
		/// </summary>
		/// <param name="isWorkflowScoped">If true, then only locks with this instance ID are considered.</param>
		/// <param name="scopingCriteria">Identifier for scoping this lock. We 'lock' on a string as a way of mutual exclusion, as null cannot be locked.</param> 
		/// <param name="timeoutInMilliseconds">timeout for how long we will wait until returning failure to acquire the lock. 0 - no waiting, -1 wait forever.</param>
		/// <returns>
		/// null if not able to acquire a lock.
		/// otherwise an IDisposable which must be .Dispose()-ed.
		///</returns>

		public IDisposable AcquireLock(bool isWorkflowScoped, string scopingCriteria, int timeoutInMilliseconds)
		{
			string instanceId = System.Workflow.Runtime.WorkflowEnvironment.WorkflowInstanceId.ToString();
			if (scopingCriteria == null)
				scopingCriteria = instanceId;
			var map = isWorkflowScoped? workflowMap: globalMap;
			SpinWaitLock spLock;
			bool spinLockAcquired;
			var mapLock  = isWorkflowScoped? workflowMapLock: globalLock ;
			//Get the SpinWaitLock to use,
			using (new ReadLock(mapLock))
			{
				if (map.TryGetValue(scopingCriteria, out spLock))
				{
					// The pending count is raised while still under the read lock, so
					// CleanupResources, which removes only entries with a count of zero or less,
					// cannot drop this lock before it is entered.
					spLock.IncrementPendingInstances();                   //Avoid timing attack with lock maintainenance routine.
				}
			}
			if (spLock != null)
			{
				// Passes false because the pending count was already raised above; on failure
				// EnterLock lowers it again.
				return spLock.EnterLock(instanceId, timeoutInMilliseconds, false, out spinLockAcquired);
			}
			else
			{
				// The new lock is entered before it is published, so once it is in the map the
				// caller already owns it.
				var _mylock = new SpinWaitLock();
				var _returnvalue = _mylock.EnterLock(instanceId, timeoutInMilliseconds);
				using (new WriteLock(mapLock))
				{
					// Re-checked under the write lock because another thread may have added a lock
					// for the same key since the read lock was released.
					if (!map.TryGetValue(scopingCriteria, out spLock)) //Another thread didnt save a new lock while this thread was waiting...
					{
						map[scopingCriteria] = _mylock;
						return _returnvalue;
					}
					else
					{
						// Another thread won the race: the unpublished lock is released and this
						// thread waits on the stored one, raising its count before it leaves the
						// write lock.
						_returnvalue.Dispose();
						spLock.IncrementPendingInstances();
					}
				}
				// May return null when the wait times out.
				return spLock.EnterLock(instanceId, timeoutInMilliseconds, false, out spinLockAcquired);
			}
		}

		public void CleanupResources(bool isWorkflowScoped, string scopingCriteria)
		{
			var map = isWorkflowScoped? workflowMap: globalMap;
			var mapLock  = isWorkflowScoped? workflowMapLock: globalLock ;
			SpinWaitLock spLock;
			if (scopingCriteria == null)
				scopingCriteria = System.Workflow.Runtime.WorkflowEnvironment.WorkflowInstanceId.ToString();
			// First check runs without the lock to skip taking the write lock in the common case;
			// it is repeated under the write lock because a waiter may have raised the count in
			// between.
			if (map.TryGetValue (scopingCriteria, out spLock) && spLock.PendingInstanceCount <=0)
			{
				using (new WriteLock (mapLock))
				{
					if (map.TryGetValue (scopingCriteria, out spLock) && spLock.PendingInstanceCount <=0)
					{
						map.TryRemove (scopingCriteria, out spLock);
					}
				}
			}
		}
		
		protected override void Start()
		{
			base.Start();
			// Workflow-scoped locks live only while the service runs; Stop drops them all.
			workflowMap = new SpinLockMap(this.Runtime.Name);
		}

		protected override void Stop()
		{
			base.Stop();
			workflowMap = null;
		}
	}


	/// <summary>
	/// A SpinLock plus a count of holders and waiters; the count keeps the entry in the map while
	/// it is above zero.
	/// </summary>
	class SpinWaitLock
	{
		int pendingInstancesCount = 0;
		public string OwningInstanceId {get;set;}
		/// <summary>
		/// Thread-owner tracking is off, so the handle may be disposed on a thread other than the
		/// one that entered.
		/// </summary>
		SpinLock myLock = new SpinLock(false);

		public int PendingInstanceCount{get {return pendingInstancesCount;}
		}

		/// <summary>
		/// Counts the caller as pending itself; used when the caller has not already raised the
		/// count.
		/// </summary>
		public IDisposable EnterLock (string owningInstanceId, int millisecondsTimeout)
		{
			bool isTokenLocked;
			return EnterLock (owningInstanceId, millisecondsTimeout, true, out isTokenLocked);
		}

		public IDisposable EnterLock (string owningInstanceId, int millisecondsTimeout, bool incrementPending, out bool isTokenLocked)
		{
			if (incrementPending)
			{
				Interlocked.Increment(ref pendingInstancesCount);
			}
			isTokenLocked = false;
			// A timeout of 0 tries once without waiting and -1 waits without limit, as
			// SpinLock.TryEnter defines.
			myLock.TryEnter(millisecondsTimeout, ref isTokenLocked);
			if(isTokenLocked)
			{
				WfLog.Trace("Acquired spin lock: {0}", owningInstanceId);
				OwningInstanceId = owningInstanceId;
				return new LockHandle (this);
			}
			else
			{
				WfLog.Trace("Failed to acquire lock for {0}, owned by: {1}", owningInstanceId, OwningInstanceId);
				// Undoes the pending increment made by the caller or above, so a failed attempt
				// leaves the count unchanged.
				Interlocked.Decrement(ref pendingInstancesCount);
				return null;
			}
		}
		/// <summary>
		/// Disposing releases the lock once; later Dispose calls do nothing because HeldLock is
		/// cleared.
		/// </summary>
		class LockHandle: IDisposable
		{
			public LockHandle (SpinWaitLock myLock)
			{
				HeldLock = myLock;
			}
			public SpinWaitLock HeldLock {get;set;}
			public void Dispose()
			{ if (HeldLock != null)
				{
					WfLog.Trace("Released lock held by {0}", HeldLock.OwningInstanceId);
					// The count is lowered before Exit, so a zero count is seen only after the
					// holder has finished with the lock.
					Interlocked.Decrement(ref HeldLock.pendingInstancesCount);
					HeldLock.OwningInstanceId = null;
					HeldLock.myLock.Exit();					
					HeldLock = null;
					GC.SuppressFinalize(this);
				}
			}

		}

		public void IncrementPendingInstances()
		{
			Interlocked.Increment(ref pendingInstancesCount);
		}
	}
}
