namespace Obnevio.Workflow.Subscriber {
    /// <summary>
    /// The subscriber's application settings (the program's config, section
    /// applicationSettings/Obnevio.Workflow.Subscriber.Settings).
    /// </summary>
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase {

        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default {
            get {
                return defaultInstance;
            }
        }

        /// <summary>Runs the subscriber in console mode whatever the command line says.</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool TestMode {
            get {
                return ((bool)(this["TestMode"]));
            }
        }

        /// <summary>Connects to every repository through LFSO 9.0 rather than the repository access library.</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool UseLFSO {
            get {
                return ((bool)(this["UseLFSO"]));
            }
        }
    }
}
