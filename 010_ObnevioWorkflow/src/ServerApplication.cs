/*
 * Holds the one server instance, reached through Instance, together with the runtime host and the
 * values read from the service configuration section, and forwards workflow calls to the host.
 * Initialize reads the configuration, and SetRuntimeHost must be called before the instance's
 * workflow methods, which use the host without a null check. The static subsystem lookups return
 * null instead while no host is set. The URL builders join the web workflow base taken from the
 * server options with the escaped workflow name and the given values.
 */
using System;
using System.Linq;
using System.Workflow.Runtime;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Configuration;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Runtime;

namespace Obnevio.Workflow
{
    /// <summary>
    /// The workflow server as the rest of the product reaches it: its subsystems and options, its
    /// registration and licence state, and the runtime host that runs the workflows.
    /// </summary>
    public sealed class ServerApplication
    {
        /// <summary>
        /// Created eagerly with the class, so Instance never returns null.
        /// </summary>
        private static readonly ServerApplication instance = new ServerApplication();
        private IWorkflowRuntimeHost runtimeHost;
        private Version registrationVersion;

        private ServerApplication()
        {
        }

        public static ServerApplication Instance
        {
            get { return instance; }
        }

        /// <summary>Raised when the licence system found the server licensed or not licensed.</summary>
        public event EventHandler LicensingChanged;

        /// <summary>The address the management service listens on.</summary>
        public static string ManagementServiceUrl { get; set; }

        /// <summary>Transport security and address of the notification queue, as "security|address".</summary>
        public static string NotificationQueueConnectionString { get; set; }

        public static WcfClientVersion CurrentSessionClientVersion
        {
            get { return WcfSubsystem.CurrentSessionClientVersion; }
        }

        public string ServiceName { get; private set; }

        public string NodeId { get; private set; }

        public string WebServicesUrl
        {
            // The same value as the static ManagementServiceUrl, offered on the instance.
            get { return ManagementServiceUrl; }
        }

        /// <summary>True when the configuration names the message queues the queued services use.</summary>
        public bool AreServerQueuesConfigured { get; private set; }

        public bool IsServerLicensed
        {
            get
            {
                LicenseSystem licenses = GetSystem<LicenseSystem>();
                // False while no host is set or no license subsystem is present.
                return licenses != null && licenses.IsWorkflowLicensed();
            }
        }

        /// <summary>The version the server's configuration was last registered for.</summary>
        public Version RegistrationVersion
        {
            get { return this.registrationVersion; }
            set { this.registrationVersion = value; }
        }

        public DateTime RulesLastUpdated { get; set; }

        public DateTime SchedulesLastUpdated { get; set; }

        /// <summary>
        /// Reads the service section of the server's configuration.
        /// </summary>
        public void Initialize()
        {
            ServiceConfigurationSection section = ServiceConfigurationSection.GetSection();
            // Without the section or a service name, the default name is used. Without the
            // section, the node id is empty rather than null.
            this.ServiceName = section == null || string.IsNullOrEmpty(section.ServiceName) ? "LFWFServer" : section.ServiceName;
            this.NodeId = section == null ? string.Empty : section.Node;
            this.AreServerQueuesConfigured = section != null && !string.IsNullOrEmpty(section.MessageQueues);
            Version registered;
            // A missing or unparsable registration level gives 0.0; for example "10.2" gives 10.2,
            // while "abc" gives 0.0.
            this.registrationVersion = section != null && Version.TryParse(section.RegistrationLevel, out registered) ? registered : new Version(0, 0);
            // Both timestamps start at initialization time, in UTC.
            this.RulesLastUpdated = DateTime.UtcNow;
            this.SchedulesLastUpdated = DateTime.UtcNow;
        }

        public void SetRuntimeHost(IWorkflowRuntimeHost host)
        {
            this.runtimeHost = host;
        }

        internal void OnLicensingChanged()
        {
            // Copied to a local first, so a handler removed on another thread between the check
            // and the call doesn't turn into a call on null.
            EventHandler handler = this.LicensingChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public static T GetSystem<T>() where T : Subsystem
        {
            IWorkflowRuntimeHost host = instance.runtimeHost;
            // The result is cast, unlike GetSystemInterface, which uses "as" and gives null when
            // the type doesn't match.
            return host == null ? null : (T)host.GetSubsystemManager().GetSubsystem<T>();
        }

        /// <summary>The first subsystem that implements <typeparamref name="T"/>.</summary>
        public static T GetSystemInterface<T>() where T : class
        {
            IWorkflowRuntimeHost host = instance.runtimeHost;
            return host == null ? null : host.GetSubsystemManager().GetSubsystem<T>() as T;
        }

        public static OptionsSystem GetOptions()
        {
            return GetSystem<OptionsSystem>();
        }

        /// <summary>
        /// Throws when the workflow server is not licensed; with <paramref name="recheck"/> the
        /// licence is validated again first.
        /// </summary>
        public static void ThrowIfNotLicensed(bool recheck)
        {
            LicenseSystem licenses = GetSystem<LicenseSystem>();
            // A recheck happens only when a license subsystem exists; without one the call throws
            // at once.
            if (licenses != null && recheck)
            {
                licenses.CheckLicense();
            }
            if (licenses == null || !licenses.IsWorkflowLicensed())
            {
                throw WER.NewInvalidOperationException(WFErr.WorkflowServerNeedsLicense, Obnevio.Connection.Lfso.LFLicenseRegime.Rio);
            }
        }

        public int GetWorkflowId(string workflowName)
        {
            // Needs SetRuntimeHost to have been called first, like the other forwarding methods
            // below.
            return this.runtimeHost.GetWorkflowId(workflowName);
        }

        public string GetWorkflowDisplayName(int workflowId)
        {
            return this.runtimeHost.GetWorkflowDisplayName(workflowId);
        }

        public WorkflowRuntime GetWorkflowRuntime(int workflowId)
        {
            return this.runtimeHost.GetWorkflowRuntime(workflowId);
        }

        public WorkflowInstance GetWorkflowInstance(int workflowId, Guid instanceId)
        {
            return this.runtimeHost.GetWorkflowInstance(workflowId, instanceId);
        }

        public WorkflowInstance CreateWorkflow(WorkflowCreationDetails creationDetails)
        {
            return this.runtimeHost.CreateWorkflow(creationDetails);
        }

        public void NotifyWorkflowInstanceFinished(int workflowId, Guid instanceId)
        {
            this.runtimeHost.NotifyWorkflowInstanceFinished(workflowId, instanceId);
        }

        public static string GetUrlToWorkflow(string workflowName, int version)
        {
            return BuildUrl("workflows/{0}?version={1}", workflowName, version);
        }

        public static string GetUrlToBusinessProcess(string workflowName, int version, bool fullscreen)
        {
            // The fullscreen flag is written as 1 or 0.
            return BuildUrl("workflows/{0}/process?version={1}&fullscreen={2}", workflowName, version, fullscreen ? 1 : 0);
        }

        public static string GetUrlToInstance(string workflowName, Guid instanceId)
        {
            return BuildUrl("workflows/{0}/instances/{1}", workflowName, instanceId);
        }

        public static string GetUrlToBPInstance(string workflowName, Guid instanceId, bool fullscreen)
        {
            return BuildUrl("workflows/{0}/instances/{1}/process?fullscreen={2}", workflowName, instanceId, fullscreen ? 1 : 0);
        }

        /// <summary>
        /// A link into the web workflow site whose base the options name; null when none is set.
        /// </summary>
        private static string BuildUrl(string format, string workflowName, params object[] args)
        {
            OptionsSystem options = GetOptions();
            string root = options == null ? null : options.GetServerOption(WorkflowServerOptionType.WebWorkflowUriBase) as string;
            if (string.IsNullOrEmpty(root))
            {
                return null;
            }
            // The escaped workflow name becomes argument {0} and args follow it, so {1} and {2}
            // refer to them. Example: name "My Flow", version 3 and base "wfbase/" give
            // "wfbase/workflows/My%20Flow?version=3"; a null name gives an empty path segment.
            object[] values = new object[] { Uri.EscapeDataString(workflowName ?? string.Empty) }.Concat(args).ToArray();
            // Trailing slashes of the base are trimmed, so exactly one slash joins it to the path.
            return root.TrimEnd('/') + "/" + string.Format(format, values);
        }
    }
}
