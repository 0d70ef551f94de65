using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Xml.XPath;
using System.Security;
using System.Security.Permissions;
using System.Runtime.Remoting;
using System.Runtime.Serialization.Formatters.Binary;
using System.Reflection;

namespace WorkflowActivity.Scripting
{
    /// <summary>
    /// This Abstract class is the parent class for all script classes the user will create.
    /// </summary>
    public abstract class ScriptBase : IDisposable
    {
        /// <summary>
        /// Keeps track of all disposable items that were created by the script
        /// thread so that we can do proper clean up after the script has
        /// completed execution.
        /// </summary>
        [System.ThreadStatic]
        private static ConcurrentBag<IDisposable> disposableItems = new ConcurrentBag<IDisposable>();

        /// <summary>
        /// Set only by ExecuteScript. Before that, or after Dispose, the properties that use it
        /// without a null check throw.
        /// </summary>
        private ScriptExecutionContext context;

        /// <summary>
        /// When implemented by a derived class, runs the code that executes the script activity.
        /// </summary>
        protected abstract void Execute();

        /// <summary>
        /// Gets the name of the activity associated with this script.
        /// </summary>
        public string ActivityName
        {
            get
            {
                if (context != null)
                {
                    return context.ActivityName;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// This property is true if the script is executing in the runtime designer.
        /// </summary>
        protected bool DesignMode
        {
            get
            {
                // With no context the script is treated as running in the designer.
                return (context == null || context.DesignMode);
            }
        }
        
        /// <summary>
        /// This property returns the script's execution context. There are several properties
        /// on the context that are certainly useful for advanced scripting, but use with caution.
        /// </summary>
        protected ScriptExecutionContext Context
        {
            get
            {
                return context;
            }
        }

        /// <summary>
        /// Gets the IObnevioApi in which this activity is running.
        /// </summary>
        /// <value>The IObnevioApi instance.</value>
        protected IObnevioApi ObnevioApi
        {
            get
            {
                return context.ObnevioApi;
            }
        }

        /// <summary>
        /// Gets the IWorkflowApi in which this activity is running.
        /// </summary>
        /// <value>The IWorkflowApi.</value>
        protected IWorkflowApi WorkflowApi
        {
            get
            {
                return context.WorkflowApi;
            }
        }

        /// <summary>
        /// Gets the IDesignTools in which this activity is running.
        /// </summary>
        /// <value>The IDesignTools instance.</value>
        protected IDesignTools DesignTools
        {
            get
            {
                return context.DesignTools;
            }
        }

        /// <summary>
        /// Gets the BoundEntryId if the script activity has a bound entry; otherwise -1.
        /// </summary>
        /// <value>The BoundEntryId</value>
        protected int BoundEntryId
        {
            get
            {
                // -1 means there is no bound entry; otherwise the api's id is returned, which may
                // itself be zero or negative.
                if (!this.ObnevioApi.HasBoundEntry)
                {
                    return -1;
                }
                return this.ObnevioApi.BoundEntryId;
            }
        }

        /// <summary>
        /// Adds an item that will be disposed after the script has completed execution.
        /// </summary>
        /// <param name="disposable">A disposable item.</param>
        internal static void AddDisposableItem(IDisposable disposable)
        {
            if (disposable != null)
            {
                // The thread-static initializer runs on only the first thread, so other threads
                // find null and create their own bag here.
                if (disposableItems == null)
                {
                    disposableItems = new ConcurrentBag<IDisposable>();
                }

                // Items stay on the registering thread, so only items added on the thread running
                // ExecuteScript are disposed after the script.
                lock (disposableItems)
                {
                    disposableItems.Add(disposable);
                }
            }
        }

        /// <summary>
        /// Returns an object that represents a service provided by the ScriptExecutionContext.
        /// </summary>
        /// <param name="serviceType">A service to retrieve.</param>
        /// <returns>An object that implements the requested service. This method will return null if the service cannot be found.</returns>
        public object GetService(Type serviceType)
        {
            object serviceObj = null;
            if (context != null)
            {
                serviceObj = context.GetService(serviceType);
            }

            return serviceObj;
        }

        // Operation needed to implement IDisposable on a custom object.
        void IDisposable.Dispose()
        {
            // Subclass InnerDispose runs before Dispose(true); the context is cleared last so both
            // can still use it.
            InnerDispose();
            Dispose(true);
            context = null;
            GC.SuppressFinalize(this);
        }

        // Operation invoked by the Scripting Service (through AppDomain.DoCallback) 
        // to execute the handler.
        internal Exception ExecuteScript(ScriptExecutionContext context)
        {
            // The context must be set before Execute, since every API property reads it.
            this.context = context;
            try
            {
                // Now, attempt to execute the script by calling the abstract
                // virtual Execute method on the concrete derived instance.
                this.Execute();
            }
            catch (Exception ex)
            {
                // Script failures are returned instead of thrown, so the caller has to inspect the
                // result.
                return ex;
            }
            finally
            {
                // Ensures disposable items created by the script are disposed.
                DisposeAllItems();
            }
            // Null means the script completed without throwing.
            return null;
        }

        /// <summary>
        /// The RA script classes override this to release their connection wrapper.
        /// </summary>
        internal virtual void InnerDispose()
        {
        }

        /// <summary>
        /// Connect to the database.
        /// </summary>
        /// <remarks>
        /// There is a default connection that is automatically created using the correct drbase, drserver,
        /// etc property values. There is no need to create a default connection unless you the user
        /// will be specifying their own username and password.
        /// </remarks>
        /// <returns>A ConnectionWrapper object.</returns>
        protected ConnectionWrapper ConnectToLf(ConnectionMethod method)
        {
            // The caller owns the returned wrapper; nothing here registers it for disposal.
            return ObnevioApi.Connect(method);
        }

        protected ConnectionWrapperRA ConnectToRA(ConnectionMethodRA method)
        {
            // The returned wrapper registers itself and is disposed when the script finishes.
            return ObnevioApi.ConnectDotNet(method);
        }

        /// <summary>
        /// This method sets the value of a specified workflow token.
        /// </summary> 
        /// <param name="tokenName">The name of the token.</param>
        /// <param name="tokenValue">The value of the token.</param>
        protected virtual void SetTokenValue(string tokenName, object tokenValue)
        {
            // This is so that registry tokens will return correct datatypes.
            if (tokenValue != null && Context.WorkflowApi.IsScriptAssembly(tokenValue.GetType().Assembly.FullName))
            {
                // Convert to string so that we don't throw serialization exceptions when this is passed back to
                // the workflow host.
                tokenValue = Convert.ToString(tokenValue);
            }
            // Sets a workflow token, unlike SetActivityTokenValue, which sets an activity token.
            WorkflowApi.SetTokenValue(tokenName, tokenValue);
        }

        /// <summary>
        /// This method gets the value of a specified token.
        /// </summary>
        /// <param name="tokenName">The name of the token.</param>
        /// <returns>The value of the token.</returns>
        protected virtual object GetTokenValue(string tokenName)
        {
            return WorkflowApi.GetTokenValueFromName(tokenName);
        }

        /// <summary>
        /// This method creates or updates an activity token. You can use this method to store data 
        /// that you retrieved and define in a script, so that it can be accessed by the workflow.
        /// </summary>
        /// <param name="tokenName">The name of the token.</param>
        /// <param name="tokenValue">The value of the token.</param>
        /// <example>
        /// SetActivityTokenValue("foo", 1)
        /// </example>
        protected virtual void SetActivityTokenValue(string tokenName, object tokenValue)
        {
            // This is so that registry tokens will return correct datatypes.
            if (tokenValue != null && Context.WorkflowApi.IsScriptAssembly(tokenValue.GetType().Assembly.FullName))
            {
                // Convert to string so that we don't throw serialization exceptions when this is passed back to
                // the workflow host.
                tokenValue = Convert.ToString(tokenValue);
            }

            WorkflowApi.SetActivityTokenValue(tokenName, tokenValue);
        }

        /// <summary>
        /// This method sets a multi-value token from the values of a collection. 
        /// </summary>
        /// <param name="tokenName">The name of the multi-value token.</param>
        /// <param name="collection">The multi-value token's collection.</param>
        /// <param name="convertToString">Whether the elements are converted to strings.</param>
        protected virtual void SetMultiValueToken(string tokenName, ICollection collection, bool convertToString)
        {
            WorkflowApi.SetMultiValueToken(tokenName, collection, convertToString);
        }

        /// <summary>
        /// This method sets a multi-value activity token from the values of a collection.
        /// </summary>
        /// <param name="tokenName">The name of the multi-value token.</param>
        /// <param name="collection">The multi-value token's collection.</param>
        /// <param name="convertToString">Whether the elements are converted to strings.</param>
        /// <example>
        /// The following example creates a tokenName using the attribute value from a collection of fields. In this example, the ConvertElementsToString parameter is false so the attribute values retain their original data type.
        /// <code>
        /// '''''Add each field's attribute value to a list of attribute values'''''
        /// Dim attributeValueList As New ArrayList()
        /// For Each field As IEntryFieldInfo In _entry.Fields
        ///     attributeValueList.Add(field.Value)
        /// Next
        /// '''''Set tokenName to the attribute value in the list with attribute value'''''
        /// SetMultiValueActivityToken(tokenName, attributeValueList, False)
        /// </code>
        /// </example>
        public void SetMultiValueActivityToken(string tokenName, ICollection collection, bool convertToString)
        {
            // Public, unlike the other token setters, so code outside the script class can call
            // it.
            WorkflowApi.SetMultiValueActivityToken(tokenName, collection, convertToString);
        }

        /// <summary>
        /// This method resolves token within a string. It is similar to setting a token's value in 
        /// the designer using the token chooser.
        /// </summary>
        /// <param name="textToReplaceTokens">The text to replace tokens.</param>
        /// <example>
        /// s = ReplaceTokensInString(“%p”)
        /// </example>
        /// <returns>The string with the tokens replaced.</returns>
        protected virtual string ReplaceTokensInString(string textToReplaceTokens)
        {
            return ReplaceTokensInString(textToReplaceTokens, true);
        }

        /// <summary>
        /// This method resolves token within a string. It is similar to setting a token's value in 
        /// the designer using the token chooser.
        /// </summary>
        /// <param name="textToReplaceTokens">The text to replace tokens.</param>
        /// <param name="replaceUnknownTokensWithEmptyString">Whether unknown tokens are replaced with an empty string.</param>
        /// <example>
        /// s = ReplaceTokensInString(“%p”)
        /// </example>
        /// <returns>The string with the tokens replaced.</returns>
        protected virtual string ReplaceTokensInString(string textToReplaceTokens, bool replaceUnknownTokensWithEmptyString)
        {
            return this.WorkflowApi.ResolveToken(textToReplaceTokens, replaceUnknownTokensWithEmptyString);
        }

        /// <summary>
        /// Usable by developers to perform any clean up.
        /// </summary>
        /// <param name="disposing">True when called from Dispose.</param>
        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// This disposes all items that were registered from the thread which is executing the script.
        /// </summary>
        /// <remarks>Do not call this function until the script is completed.</remarks>
        private void DisposeAllItems()
        {
            if (disposableItems != null)
            {
                lock (disposableItems)
                {
                    IDisposable item;
                    // TryTake empties the bag, so items added by one run are not disposed again by
                    // the next run on this thread.
                    while (disposableItems.TryTake(out item))
                    {
                        try
                        {
                            // A failed disposal is ignored so that the remaining items are still
                            // released.
                            item.Dispose();
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }
    }
}
