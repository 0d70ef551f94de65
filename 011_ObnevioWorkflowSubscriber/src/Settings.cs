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

        /// <summary>In test mode, the repository server the subscriber monitors besides its links.</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string TestServer {
            get {
                return ((string)(this["TestServer"]));
            }
        }

        /// <summary>In test mode, the repository monitored besides the links.</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string TestRepository {
            get {
                return ((string)(this["TestRepository"]));
            }
        }

        /// <summary>In test mode, the user the subscriber connects to the test repository as.</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string TestUser {
            get {
                return ((string)(this["TestUser"]));
            }
        }

        /// <summary>In test mode, that user's password.</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string TestPassword {
            get {
                return ((string)(this["TestPassword"]));
            }
        }
    }
}
