using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime;

using Obnevio.Project;
using Obnevio.Workflow;
using Obnevio.Workflow.Configuration;

namespace Obnevio.Workflow.Activities.ForEach
{
    /// <summary>
    /// Base activity class that contains the <see cref="DynamicActivity"/> activity.
    /// </summary>
    public abstract class ForEachActivityBase : CompositeActivity, IActivityEventListener<ActivityExecutionStatusChangedEventArgs>, IActivityTracking
    {
        /// <summary>
        /// Property associated with the Iteration dependency property.
        /// </summary>
        public const string IterationPropertyName = "Iteration";

        /// <summary>
        /// Property associated with the Collection dependency property.
        /// </summary>
        public const string CollectionPropertyName = "Collection";

        /// <summary>
        /// Property associated with the FixedCollection dependency property.
        /// </summary>
        public const string FixedCollectionPropertyName = "FixedCollection";

        /// <summary>
        /// Property associated with the MyCollection dependency property.
        /// </summary>
        public const string MyCollectionPropertyName = "MyCollection";


        /// <summary>
        /// Dependency property representing the current iteration number of the dynamic body.
        /// </summary>
        public static DependencyProperty IterationProperty;

        /// <summary>
        /// Dependency property representing the collection that we are looping over.
        /// </summary>
        public static DependencyProperty CollectionProperty;

        /// <summary>
        /// Dependency property representing a fallback collection that we are looping over if the 
        /// <see cref="FixedCollection"/> is null.
        /// </summary>
        public static DependencyProperty MyCollectionProperty;

        /// <summary>
        /// Dependency property representing a collection that we are looping over.
        /// </summary>
        public static DependencyProperty FixedCollectionProperty;

        /// <summary>
        /// Static constructor to initialize dependency properties.
        /// </summary>
        static ForEachActivityBase()
        {
            // The Iteration counter is a zero-based count of bodies already started. Its default
            // value of 0 means a fresh loop begins at the first item.
            IterationProperty = DependencyProperty.Register(
                ForEachActivityBase.IterationPropertyName,
                typeof(int),
                typeof(ForEachActivityBase),
                new PropertyMetadata(default(DependencyPropertyOptions)));

            CollectionProperty = DependencyProperty.Register(
                ForEachActivityBase.CollectionPropertyName,
                typeof(object),
                typeof(ForEachActivityBase));

            FixedCollectionProperty = DependencyProperty.Register(
                ForEachActivityBase.FixedCollectionPropertyName,
                typeof(object),
                typeof(ForEachActivityBase),
                new PropertyMetadata(DependencyPropertyOptions.Metadata));

            MyCollectionProperty = DependencyProperty.Register(
                ForEachActivityBase.MyCollectionPropertyName,
                typeof(object),
                typeof(ForEachActivityBase));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ForEachActivityBase"/> class. 
        /// </summary>
        public ForEachActivityBase()
        {
        }

        /// <summary>
        /// Gets the dynamic activity.
        /// </summary>
        public ForEachSequence DynamicActivity
        {
            get
            {
                // The body is the first enabled child. At run time it returns the first dynamic
                // copy of that child, or null when no copy is currently executing.
                if (this.EnabledActivities.Count > 0)
                {
                    Activity[] activities = this.GetDynamicActivities(this.EnabledActivities[0]);
                    if (activities.Length > 0)
                    {
                        return activities[0] as ForEachSequence;
                    }
                }
                return null;

            }
        }

        /// <summary>
        /// Represents the value of the collection being looped over.
        /// </summary>
        public object MyCollection
        {
            get { return this.GetValue(ForEachActivityBase.MyCollectionProperty); }
            set { this.SetValue(ForEachActivityBase.MyCollectionProperty, value); }
        }

        /// <summary>
        /// Represents the value of the collection being looped over.
        /// </summary>
        public virtual object Collection
        {
            get 
            {
                // Resolution order is FixedCollection, then the value set through Collection, then
                // MyCollection. Execute copies the resolved value into MyCollection.
                object value = this.FixedCollection;
                if (value == null)
                {
                    object collection = this.GetValue(ForEachActivityBase.CollectionProperty);
                    if (collection == null)
                    {
                        return this.MyCollection;
                    }
                    else
                    {
                        return collection;
                    }
                }
                else
                {
                    return value;
                }
            }
            set
            {
                this.SetValue(ForEachActivityBase.CollectionProperty, value);
            }
        }


        /// <summary>
        /// The collection that gets looped over. A dependency property that is derived classes can use to override the
        /// expressions.
        /// </summary>
        public virtual object FixedCollection
        {
            get
            {
                return this.GetValue(ForEachActivityBase.FixedCollectionProperty);
            }
            set
            {
                this.SetValue(ForEachActivityBase.FixedCollectionProperty, value);
            }
        }

        /// <summary>
        /// Represents the dynamic body's current iteration (starts at 0).
        /// </summary>
        protected int Iteration
        {
            get { return (int)this.GetValue(ForEachActivityBase.IterationProperty); }
            set { this.SetValue(ForEachActivityBase.IterationProperty, value); }
        }

        /// <summary>
        /// Gets the proxy the execution status change.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void IActivityEventListener<ActivityExecutionStatusChangedEventArgs>.OnEvent(object sender, ActivityExecutionStatusChangedEventArgs e)
        {
            // Fires when one iteration's body copy closes. It tears down that copy and then either
            // starts the next iteration or closes the loop.
            ActivityExecutionContext executionContext = sender as ActivityExecutionContext;

            // unregister the status change
            e.Activity.UnregisterForStatusChange(Activity.ClosedEvent, this);
            // The per-iteration current item is removed so the closed copy does not keep it.
            e.Activity.RemoveProperty(ForEachSequence.CurrentItemProperty);

            // complete the local execution context
            ActivityExecutionContextManager manager = executionContext.ExecutionContextManager;
            // The body's context must be completed before the next one is created. A new context
            // for the same child is only made in ExecuteIteration, after this point.
            manager.CompleteExecutionContext(manager.GetExecutionContext(e.Activity));

            // determine if there is more (otherwise we are done with the loop)
            bool moreIterations = this.ExecutionStatus != ActivityExecutionStatus.Canceling && this.MoveNext(executionContext);
            // When MoveNext returns false, the loop reaches CloseActivity below.
            ActivityExecutionStatus status = moreIterations ? ActivityExecutionStatus.Executing : ActivityExecutionStatus.Closed;

            // execute next iteration
            if (moreIterations)
            {
                status = this.ExecuteIteration(executionContext);
            }

            // if next iteration was not executed, then we are done
            if (status != ActivityExecutionStatus.Executing)
            {
                // Also covers the case where ExecuteIteration returned Closed because there is no
                // enabled body.
                executionContext.CloseActivity();
            }
        }

        #region IActivityTracking members
        /// <summary>
        /// Tracks the error value		
        /// <remarks>		
        /// Note: In Designer Mode do not use this method.		
        /// </remarks>		
        /// </summary>		
        /// <param name="value"> The error value which need to be tracked.</param>		
        void IActivityTracking.TrackError(object value)
        {
            if (!this.DesignMode)
            {
                // These keys follow the TrackData convention that a key is wrapped in braces.
                this.TrackData("{20}", value);
            }
        }

        /// <summary>		
        /// Tracks the warning value.		
        /// <remarks>		
        /// Note: In Designer Mode do not use this method.		
        /// </remarks>		
        /// </summary>		
        /// <param name="value">The warning value which need to be tracked.</param>		
        void IActivityTracking.TrackWarning(object value)
        {
            if (!this.DesignMode)
            {
                this.TrackData("{21}", value);
            }
        }

        /// <summary>
        /// Tracks the data.  Tracking assumes that you're tracking key-value pairs and key strings
        /// must start with { and end with }.
        /// <remarks>
        /// Note: In Designer Mode do not use this method.
        /// </remarks>
        /// </summary>
        /// <param name="trackingKey">Key [within {} brackets].</param>
        /// <param name="value">Value.</param>

        void IActivityTracking.TrackData(string trackingKey, object value)
        {
            if (!this.DesignMode)
            {
                this.TrackData(trackingKey, value);
            }
        }
        #endregion

        #region CompositeActivity overrides

        /// <summary>
        /// Overrides base <see cref="CompositeActivity.Execute"/> method.
        /// </summary>
        /// <param name="executionContext"></param>
        /// <returns></returns>
        protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            // initial status to closed; we will skip the activity if no next iteration
            ActivityExecutionStatus status = ActivityExecutionStatus.Closed;

            // Snapshots the resolved collection once at start, so later iterations read the same
            // value through MyCollection.
            this.MyCollection = this.Collection;

            // has body? and have more?
            if (this.EnabledActivities.Count > 0 && this.MoveNext(executionContext))
            {
                // The loop stays Executing until OnEvent closes it. If the body is empty or the
                // collection has no items, the activity closes at once.
                status = this.ExecuteIteration(executionContext);
            }
            else // reached the end of the collection
            {
                ITokenService ts = ActivityUtils.GetTokenService(executionContext);

                if (ts != null)
                {
                    // With zero iterations the Iteration token is set to 0. After the loop has
                    // run, ExecuteIteration sets it to the one-based number of the current pass.
                    ts.SetTokenValue(
                        CommonWorkflowTokens.ResourceManager,
                        executionContext.Activity,
                        ForEachActivityBase.IterationPropertyName,
                        this.Iteration); // no increment since it is 0 based
                }
            }
            return status;
        }

        /// <summary>
        /// When a looping activity is closed, there is no need to continue retaining the iteration 
        /// state of the activity.  The SetValue of a dependency property calls the activity's 
        /// OnDependencyPropertyChanged which is intended to keep track of the state of the dependency 
        /// properties. Since the activity manages its only state we can remove this dependency property.
        /// </summary>
        /// <param name="provider"></param>
        protected override void OnClosed(IServiceProvider provider)
        {
            // Drops the counter once the loop is closed, so no iteration state is retained on the
            // closed activity.
            this.RemoveProperty(ForEachActivityBase.IterationProperty);
            base.OnClosed(provider);
        }

        /// <summary>
        /// Executes the dynamic activity body if there are any more items in the collection.
        /// </summary>
        /// <param name="executionContext">The execution context to use.</param>
        /// <returns>An ActivityExecutionStatus.</returns>
        protected internal virtual ActivityExecutionStatus ExecuteIteration(ActivityExecutionContext executionContext)
        {
            ActivityExecutionStatus status = ActivityExecutionStatus.Closed;

            if (this.EnabledActivities.Count > 0)
            {
                // save the current iteration
                int iteration = this.Iteration;

                // get the current item from the collection
                object currentItem = this.GetCurrentItem(executionContext, iteration);

                // create a local workflow API execution context for the dyanmic body
                ActivityExecutionContext activityExecutionContext = executionContext.ExecutionContextManager.CreateExecutionContext(this.EnabledActivities[0]);
                activityExecutionContext.Activity.RegisterForStatusChange(Activity.ClosedEvent, this);
                // The item is placed on the copy, where the CurrentItem bindings published by the
                // proxy read it.
                activityExecutionContext.Activity.SetValue(ForEachSequence.CurrentItemProperty, currentItem);

                // increment iteration for the next time around
                ITokenService ts = ActivityUtils.GetTokenService(executionContext);

                if (ts != null)
                {
                    // The token is one-based. For example, the first pass has iteration 0 and the
                    // token shows 1.
                    ts.SetTokenValue(
                        CommonWorkflowTokens.ResourceManager,
                        executionContext.Activity,
                        ForEachActivityBase.IterationPropertyName,
                        iteration + 1);
                }

                // execute the body
                activityExecutionContext.ExecuteActivity(activityExecutionContext.Activity);

                // need to increment the iteration for the next round
                this.Iteration = ++iteration;

                status = ActivityExecutionStatus.Executing;
            }

            return status;
        }

        /// <summary>
        /// Handles this activity's cancellation.
        /// </summary>
        /// <param name="executionContext">An ActivityExecutionContext.</param>
        /// <returns>An ActivityExecutionStatus.</returns>
        protected override ActivityExecutionStatus Cancel(ActivityExecutionContext executionContext)
        {
            ActivityExecutionStatus status = base.Cancel(executionContext);

            // ensure a child body
            ReadOnlyCollection<Activity> activities = this.EnabledActivities;

            // With no body there is no child context to cancel, so the base status is returned.
            if (activities.Count == 0)
                return status;

            // locate the body's context
            Activity child = this.EnabledActivities[0];

            ActivityExecutionContext bodyContext = executionContext.ExecutionContextManager.GetExecutionContext(child);

            // body can be null if we are executing the last iteration
            if (bodyContext == null)
                return status;

            // cancel the activity if necessary
            if (bodyContext.Activity.ExecutionStatus == ActivityExecutionStatus.Executing)
            {
                // The loop stays Canceling until the body closes. OnEvent then runs for the body
                // as it would for a normal close.
                bodyContext.CancelActivity(bodyContext.Activity);
            }

            return ActivityExecutionStatus.Canceling;
        }

        #endregion

        #region public and protected members

        /// <summary>
        /// Determines if there are more items in the collection left to loop over.
        /// </summary>
        /// <param name="context">The execution context in which to operate.</param>
        /// <returns>True if there are more items.</returns>
        protected internal bool MoveNext(ActivityExecutionContext context)
        {
            // Iteration is written back only when ShouldExecute changed it. This avoids a SetValue
            // call when the value stays the same.
            int iteration = this.Iteration;
            int newIteration = this.Iteration;            

            List<Exception> messages = new List<Exception>();
            // move next should leave iteration unchanged for subsequent calls until it is explicitly changed by the called
            bool more = this.ShouldExecute(context, ref newIteration, messages);
            if (newIteration != iteration)
            {
                this.Iteration = newIteration;
            }

            // Problems found while checking the next item are recorded as tracking warnings,
            // outside design mode, instead of being thrown.
            foreach (var msg in messages)
            {
                (this as IActivityTracking).TrackWarning(msg);
            }
            return more;
        }

       
        /// <summary>
        /// When derived classes implements this property, the method shall return a Boolean value specifying whether
        /// an iteration shall be executed.  If true, the derived class shall be responsible for
        /// updating the <param name="currentIteration"/>
        /// </summary>
        /// <returns>True if there are more iterations.</returns>
        protected internal abstract bool ShouldExecute(ActivityExecutionContext context, ref int currentIteration, List<Exception> exceptions);

        /// <summary>
        /// When derived classes implement this method, the method shall return the next item to be ran given the 
        /// current <paramref name="currentIteration"/>.  For example in the result activity, this method would return a DataRow given the 
        /// iteration index.
        /// </summary>
        /// <returns>The next data item.</returns>
        protected internal abstract object GetCurrentItem(ActivityExecutionContext executionContext, int currentIteration);

        #endregion

    }
}
