using System;
using System.Collections.Generic;
using System.Workflow.Activities;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime;

namespace Obnevio.Workflow.Activities.ForEach
{
    #region IForEachRuntimeController
    /// <summary>
    /// Interface for controlling ForEach<>.
    /// </summary>
    public interface IForEachRuntimeController
    {
        /// <summary>
        /// Dependency property on this activity to store the state of this controller.
        /// </summary>
        DependencyProperty RuntimeProperty
        {
            get;
        }

        /// <summary>
        /// Whether ForEachActivity should execute a new iteration.
        /// </summary>
        /// <param name="collection">The object to iterate</param>
        /// <param name="context">The execution context of the ForEachActivity</param>
        /// <param name="currentIteration">We need to increment current iteration if this function returns true.</param>
        /// <param name="exceptions">Stores the exceptions if this function fails.</param>
        /// <returns>Whether to execute a new iteration.</returns>
        bool ShouldExecute(
            object collection,
            ActivityExecutionContext context,
            ref int currentIteration,
            List<Exception> exceptions);

        /// <summary>
        /// Returns the current item.
        /// </summary>
        /// <param name="collection">The object to iterate</param>
        /// <param name="context">The execution context of the ForEachActivity</param>
        /// <param name="currentIteration">The index of current iteration</param>
        /// <returns></returns>
        object GetCurrentItem(
            object collection,
            ActivityExecutionContext context,
            int currentIteration);

        /// <summary>
        /// This is for design time only. Therefore do not check validity of inputs.
        /// </summary>
        /// <param name="activity">activity object that ForEach loops</param>
        /// <param name="propertyName">property name of the activity object</param>
        /// <returns></returns>
        bool IsDynamicToken(Activity activity, string propertyName);
    }
    #endregion
}
