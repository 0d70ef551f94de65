using System;

namespace Obnevio.Workflow.Runtime.Synchronization
{
    /// <summary>
    /// Defines an interface to a spin lock service that manages acquiring a shared lock for safe cross-CLR resource
    /// access for execution environments that support locking.
    /// 
    /// The intention of the contract is to enable your own synchronization strategies on top of an implementation
    /// that is sensitive to the execution environment.
    /// </summary>
    public interface ISpinLockService
    {
        /// <summary>
        /// Attempts to acquire the shared lock.  If the lock cannot be acquired immediately, the method will attempt
        /// to wait until the timeout has passed by spin waiting.
        /// </summary>
        /// <param name="isWorkflowScoped">If true, an error will be thrown if the lock is acquired outside the execution
        /// context of a workflow.  <see cref="WorkflowContext.IsScopedToWorkflow"/>.</param>
        /// <param name="scopingCriteria">Identifies the lock scope into k-partitions based on the string provided.  If null, all
        /// lock instances are scoped to workflow.</param>
        /// <param name="timeoutInMilliseconds">The timeout in milliseconds ranging between 1 and 30000.</param>
        /// <returns>The lock instance</returns>
        IDisposable AcquireLock(bool isWorkflowScoped, string scopingCriteria, int timeoutInMilliseconds);

        /// <summary>
        /// Attempts to remove all resource data within the context given by the arguments.  This is a cleanup operation to
        /// recover from potentially unsafe terminations.
        /// </summary>
        /// <param name="isWorkflowScoped">If true, an error will occur if the isolation level is not set to an appropriate level and
        /// current execution context is purely thread based.</param>
        /// <param name="scopingCriteria">Identifies the lock scope into k-partitions based on the string provided.  If null, all
        /// lock instances are scoped to workflow.</param>
        void CleanupResources(bool isWorkflowScoped, string scopingCriteria);
    }
}
