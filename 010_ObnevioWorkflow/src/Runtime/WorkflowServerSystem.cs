/*
 * Hosts server-wide option handlers and schedule repair for the workflow runtime. The constructor
 * maps each handled option type to a handler, and some handlers serve several options. Start
 * subscribes to option changes, pushes every mapped option's current value to its handler, and
 * launches a background check that recreates missing schedules for scheduled starting rules. Each
 * later option change is dispatched to its handler on a thread-pool thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Obnevio.Project.TaskScheduler;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Database;
using Obnevio.Workflow.Runtime.Options;
using Obnevio.Workflow.Runtime.Systems;

namespace Obnevio.Workflow.Runtime
{
    /// <summary>
    /// A base class for all systems that act as services running in the main app domain.
    /// </summary>
    [DisplayName("Server services system")]
    public class WorkflowServerSystem : WorkflowSubsystem
    {
        private OptionsSystem                            options;
        /// <summary>
        /// Filled only in the constructor and only read afterwards, including from thread-pool
        /// callbacks; option types without an entry are ignored.
        /// </summary>
        private Dictionary<WorkflowServerOptionType, IOptionHandler> handlerMap = new Dictionary<WorkflowServerOptionType, IOptionHandler>();

        /// <summary>
        /// Constructs an instance of the WorkflowServerSystem class.
        /// </summary>
        public WorkflowServerSystem()
        {
            // One TokenOptionsHandler instance serves both token options; it is notified with the
            // option type, so both keys reach the same object.
            var tokenHandler = new TokenOptionsHandler();
            this.handlerMap[WorkflowServerOptionType.UseCustomServerCertificateValidation] = new CustomServerValidationOptionHandler();
            
            this.handlerMap[WorkflowServerOptionType.UseSSL] = new UseSSLOptionHandler();
            this.handlerMap[WorkflowServerOptionType.RemoveProfileConnection] = new RemoveProfileConnectionOptionHandler();
            this.handlerMap[WorkflowServerOptionType.RemoveSystemProfiles] = new RemoveCommonProfilesOptionHandler();

            this.handlerMap[WorkflowServerOptionType.UseLFSOForConnections] = new UseLFSOOptionHandler();
            this.handlerMap[WorkflowServerOptionType.ProcessDoubleSlashEscapesInTokens] = tokenHandler;
            this.handlerMap[WorkflowServerOptionType.ProcessUriSchemeProtectionInTokens] = tokenHandler;
            this.handlerMap[WorkflowServerOptionType.NotifyPublishingOldWorkflow] = new NotifyPublishOldWorkflowOptionHandler();
            

            // The three task-thread options share one handler instance in the same way.
            var taskThreadInfoHandler = new TaskThreadInfoOptionHandler();
            this.handlerMap[WorkflowServerOptionType.TaskThreadSetupInfo_GeneralTasks] = taskThreadInfoHandler;
            this.handlerMap[WorkflowServerOptionType.TaskThreadSetupInfo_ExternalTasks] = taskThreadInfoHandler;
            this.handlerMap[WorkflowServerOptionType.TaskThreadSetupInfo_CustomTasks] = taskThreadInfoHandler;
            this.handlerMap[WorkflowServerOptionType.WebWorkflowUriBase] = new WebWorkflowOptionHandler();
            this.handlerMap[WorkflowServerOptionType.ResolveTrusteesByIdThenName] = new ResolveTrusteesByIdThenNameHandler();
        }

        /// <include file='DocExt/WorkflowServerSystem.Start.xml' path='root/method'/>
        public override void Start(IWorkflowRuntimeHost workflowRuntimeHost)
        {
            this.options = ServerApplication.GetOptions();
            // Subscribing before the initial push means a change raised while current values are
            // being delivered still reaches the handlers, in either order relative to the initial
            // value.
            this.options.ServerOptionChanged += this.HandleServerOptionChanged;

            foreach (KeyValuePair<WorkflowServerOptionType, IOptionHandler> keyValuePair in this.handlerMap)
            {
                // Every handler gets its starting value here; a shared handler is called once for
                // each key it is mapped to.
                keyValuePair.Value.NotifyOptionValueChanged(keyValuePair.Key, this.options.GetServerOption(keyValuePair.Key));
            }

            // Handler setup and the schedule check are started before the base Start runs.
            this.SynchronizeSchedules();
            base.Start(workflowRuntimeHost);
        }

        private void HandleServerOptionChanged(WorkflowServerOptionType option, Object newValue)
        {
            // The handler runs on the thread pool so the code raising the event is not held up;
            // separate changes may therefore be handled concurrently and out of order.
            System.Threading.ThreadPool.QueueUserWorkItem(HandleServerOptionChangedAsync, new Tuple<WorkflowServerOptionType, Object>(option, newValue));
        }

        private void HandleServerOptionChangedAsync(Object state)
        {
            var opt = (Tuple<WorkflowServerOptionType, Object>)state;
            var optionType = opt.Item1;
            var newVal = opt.Item2;

            IOptionHandler optionHandler;
            if (this.handlerMap.TryGetValue(optionType, out optionHandler))
            {
                optionHandler.NotifyOptionValueChanged(optionType, newVal);
            }
        }

        /// <summary>
        /// Runs a background task to ensure that all scheduled starting rules have schedules attached to them.
        /// </summary>
        private void SynchronizeSchedules()
        {
            // When the connection test fails, synchronization is skipped for this start and is not
            // retried here.
            if (DbHelper.TestDbConnection(false))
            {
                System.Threading.ThreadPool.QueueUserWorkItem(this.SynchronizeSchedulesAsync);
            }
        }

        /// <summary>
        /// This method calls SynchronizeSchedules in an asynchronous manner.
        /// </summary>
        private void SynchronizeSchedulesAsync(Object state)
        {
            try
            {
                List<WorkflowStartingRuleInfo> scheduledRules = StartingRuleHelper.Instance.GetAllStartingRules(WorkflowStartType.Scheduled, false, true);

                foreach (WorkflowStartingRuleInfo rule in scheduledRules)
                {
                    try
                    {
                        // Only rules without an existing schedule get one, so repeated runs do not
                        // create duplicate schedules.
                        if (!ScheduledTaskHelper.DoesScheduleExist(rule.RuleId, rule.WorkflowId))
                        {
                            Trigger trigger = Trigger.Create(StartingRuleHelper.Instance.GetStartingRuleXml(rule.RuleId));
                            ScheduledTaskHelper.CreateSchedule(rule.RuleId, trigger, rule.Name, rule.WorkflowId, rule.WorkflowName, rule.IsActive);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A rule whose schedule cannot be checked or created is disabled, and the
                        // loop continues with the next rule.
                        WfLog.HandleException(ex);
                        StartingRuleHelper.Instance.DisableStartingRule(rule.RuleId);
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches failures while loading the rule list, so this thread-pool callback does
                // not throw.
                WfLog.HandleException(ex);
            }
        }
    }
}
