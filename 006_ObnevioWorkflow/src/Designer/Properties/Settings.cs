using System.Collections.Specialized;
using System.Configuration;

namespace Obnevio.Workflow.Designer.Properties
{
    /// <summary>
    /// The designer's user settings: the workflow server it connects to (this machine until the
    /// user chooses one) and the servers chosen before. Kept per user in the designer's user
    /// configuration file.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("localhost")]
        public string WorkflowServer
        {
            get { return (string)this["WorkflowServer"]; }
            set { this["WorkflowServer"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool WorkflowServerHasBeenSet
        {
            get { return (bool)this["WorkflowServerHasBeenSet"]; }
            set { this["WorkflowServerHasBeenSet"] = value; }
        }

        [UserScopedSetting]
        public StringCollection WorkflowServerList
        {
            get
            {
                if (this["WorkflowServerList"] == null)
                    this["WorkflowServerList"] = new StringCollection();
                return (StringCollection)this["WorkflowServerList"];
            }
            set { this["WorkflowServerList"] = value; }
        }
    }
}
