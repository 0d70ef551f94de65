/*
 * Holds three helpers for workflow instance views. The abstract `WorkflowCanvasOperation` forwards
 * canvas creation to `CanvasExtensions`. `WorkflowInstanceActivityContext` copies the fields of an
 * `ActivityDetail`. `WorkflowInstanceContext` resolves activity safe names to proxies, including
 * dynamic activities whose safe names are a base name plus a numeric suffix, and caches each match
 * and its display name in `ActivityMap` and `ActivityNameMap`. It also loads the instance's
 * messages once and groups them by name. The caller must assign the maps before any lookup, since
 * they are indexed directly.
 */
using System;
using System.Collections.Generic;
using System.Security.AccessControl;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.ComponentModel.IO;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Migration;
using Obnevio.Workflow.Runtime;

namespace Obnevio.Workflow.Operations.Workflow
{
    internal abstract class WorkflowCanvasOperation : WcfOperationBase
    {
        protected IWorkflow CreateWorkflowCanvas(int workflowId, int workflowVersion, bool throwErrors)
        {
            return Obnevio.Workflow.Runtime.CanvasExtensions.CreateWorkflowCanvas(workflowId, workflowVersion, throwErrors);
        }
    }

    public class WorkflowInstanceActivityContext
    {
        /// <summary>
        /// The constructor leaves `Type`, `IsDynamicActivity`, `UISafeName` and `IsComposite` at
        /// their defaults; callers must set them separately.
        /// </summary>
        public WorkflowInstanceActivityContext(ActivityDetail detail)
        {
            Name = detail.Name;
            ActivityID = detail.ActivityId;
            ContextID = detail.ContextId;
            EndTimeUTC = detail.EndTime;
            ParentContextID = detail.ParentContextId;
            StartTimeUTC = detail.StartTime;
            Status = detail.ActivityStatusFlag;
            WorkTime = detail.WorkTime;
        }

        public string Name { get; set; }
        public string Type { get; set; }
        public DateTime StartTimeUTC { get; set; }
        public DateTime EndTimeUTC { get; set; }
        public Guid ContextID { get; set; }
        public Guid ParentContextID { get; set; }
        public long ActivityID { get; set; }
        public bool IsDynamicActivity { get; set; }
        public int Status { get; set; }
        public string UISafeName { get; set; }
        public TimeSpan? WorkTime { get; set; }
        public bool IsComposite { get; set; }
    }

    internal class WorkflowInstanceContext
    {
        public object StartingEntry { get; set; }

        public Dictionary<string, IActivityProxyEx> ActivityMap { get; set; }

        public Dictionary<string, string> ActivityNameMap { get; set; }

        public Dictionary<string, long> ActivityStepIdMap { get; set; }

        public Dictionary<long, string> StepIdToActivityMap { get; set; }

        public IWorkflowUI WorkflowUI { get; set; }

        public WorkflowInstanceData WorkflowInstance { get; set; }

        public System.Collections.ObjectModel.ReadOnlyCollection<IActivityProxyEx> AllActivityProxies { get; set; }

        /// <summary>
        /// Stays null until `BuildMessageMap` runs with a `WorkflowInstance` set. After that it is
        /// reused and never rebuilt.
        /// </summary>
        private Dictionary<string, List<DataItem>> messageMap;

        public IEnumerable<DataItem> GetAllMessages()
        {
            // Without a `WorkflowInstance` the map stays null and an empty list is returned.
            // Otherwise the messages are flattened group by group.
            BuildMessageMap();
            List<DataItem> result = new List<DataItem>();
            if (messageMap == null)
            {
                return result;
            }

            foreach(string name in messageMap.Keys)
            {
                result.AddRange(messageMap[name]);
            }

            return result;
        }

        public Dictionary<long, WorkflowInstanceActivityContext> ActivitiesLogInformation { get; set; }

        public IActivityProxyEx FindActivityBySafeName(string safeName)
        {
            return FindActivityBySafeName(safeName, true);
        }

        public IActivityProxyEx FindActivityBySafeName(string safeName, bool searchDynamic)
        {
            IActivityProxyEx proxy = GetActivityProxy(safeName);

            // The root activity is never returned. Finding it ends the lookup with null and skips
            // the dynamic search.
            if (proxy != null && proxy.RootActivity == proxy)
            {
                return null;
            }

            if (proxy != null)
            {
                ActivityNameMap[safeName] = proxy.DisplayName;
                ActivityMap[safeName] = proxy;
            }
            else if (searchDynamic)
            {
                proxy = GetActivityForDynamicActivity(safeName);
                if (proxy != null)
                {
                    // Produces the display name, a line break, then the step number in
                    // parentheses. For example, proxy "Approve" with safe name "Approve" and input
                    // "Approve3" gives "Approve", newline, "(3)".
                    string suffix = "{0}{2}({1})";

                    // The step number is what remains after the proxy's safe name when that name
                    // is a prefix of the input. Otherwise it is what remains after the safe name
                    // derived from the display name.
                    string dynamicStepNumber = safeName.StartsWith(proxy.SafeName)
                        ? safeName.Substring(proxy.SafeName.Length)
                        : safeName.Substring(((INameValidationService)proxy).GetSafeName(proxy.DisplayName).Length);

                    string name = string.Format(suffix, proxy.DisplayName, dynamicStepNumber, Environment.NewLine);
                    ActivityNameMap[safeName] = name;
                    ActivityMap[safeName] = proxy;
                }
            }

            return proxy;
        }

        public IActivityProxyEx GetActivityProxy(string safeName)
        {
            if (safeName == null)
            {
                return null;
            }

            IActivityProxyEx result;
            // Cached matches come first. An exact match found in the proxy scan below is returned
            // but not added to the cache here.
            if (ActivityMap.TryGetValue(safeName, out result))
            {
                return result;
            }

            List<IActivityProxyEx> dynamicActivities = new List<IActivityProxyEx>();

            if (AllActivityProxies != null)
            {
                foreach (IActivityProxyEx proxy in AllActivityProxies)
                {
                    if (safeName == proxy.SafeName)
                    {
                        return proxy;
                    }
                    else if (proxy.SafeName.StartsWith(safeName))
                    {
                        // Collects proxies whose safe names extend the requested name; these may
                        // be dynamic copies of it.
                        dynamicActivities.Add(proxy);
                    }
                }
            }

            // A candidate is accepted only if it is the sole one and the extra characters parse as
            // an integer. For example, "Task" with only "Task2" present returns "Task2", while
            // "TaskB" or two candidates return null.
            if (dynamicActivities.Count == 1)
            {
                try
                {
                    int result2;
                    if (int.TryParse(dynamicActivities[0].SafeName.Substring(safeName.Length), out result2))
                    {
                        return dynamicActivities[0];
                    }
                }
                catch
                {
                }
            }

            return null;
        }

        internal string GetActivityName(string safeName)
        {
            string result;
            // Falls back to the safe name itself when no display name has been recorded.
            if (ActivityNameMap.TryGetValue(safeName, out result))
            {
                return result;
            }

            return safeName;
        }

        public IActivityProxyEx GetActivityForDynamicActivity(string safeNameWithParentName)
        {
            IActivityProxyEx proxyForActivity = null;

            int safeNameLength = 0;
            if (AllActivityProxies != null)
            {
                foreach (IActivityProxyEx tempProxy in AllActivityProxies)
                {
                    // The longest matching prefix wins, whether it comes from a safe name or from
                    // a name derived from the display name. For "LoopItem4", "LoopItem" beats
                    // "Loop". Because the comparison is strict, the earlier proxy wins a tie.
                    if (safeNameWithParentName.StartsWith(tempProxy.SafeName) && tempProxy.SafeName.Length > safeNameLength)
                    {
                        proxyForActivity = tempProxy;
                        safeNameLength = proxyForActivity.SafeName.Length;
                        continue;
                    }

                    // Every proxy must implement `INameValidationService` for this cast to
                    // succeed.
                    string tempSafeName = ((INameValidationService)tempProxy).GetSafeName(tempProxy.DisplayName);
                    if (safeNameWithParentName.StartsWith(tempSafeName) && tempSafeName.Length > safeNameLength)
                    {
                        proxyForActivity = tempProxy;
                        safeNameLength = tempSafeName.Length;
                        continue;
                    }
                }
            }

            return proxyForActivity;
        }

        private void BuildMessageMap()
        {
            // Builds the map at most once, and not at all while no instance is set.
            if (this.messageMap != null || this.WorkflowInstance == null)
            {
                return;
            }

            this.messageMap = new Dictionary<string, List<DataItem>>();
            WorkflowDetails details;
            using (SearchQuery query = new SearchQuery())
            {
                // Messages are grouped by `Name`; within each group they keep the order in which
                // they were retrieved.
                details = query.TryRetrieveWorkflowDetails(this.WorkflowInstance.InstanceId, false, true);
            }

            foreach (var message in details.DataItems)
            {
                List<DataItem> list = null;
                string name = message.Name;
                if (!this.messageMap.TryGetValue(name, out list))
                {
                    list = new List<DataItem>();
                    this.messageMap[name] = list;
                }

                list.Add(message);
            }
        }
    }
}
