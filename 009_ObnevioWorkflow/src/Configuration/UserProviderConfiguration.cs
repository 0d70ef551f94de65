namespace Obnevio.Workflow.Configuration
{
    /// <summary>
    /// a simple type that encapsulates the configuration framework's userProvider and userProvider configuration elements
    /// </summary>
    public class UserProviderConfiguration
    {
        /// <summary>
        /// The three fields are plain strings with no checks, so null or empty values are stored as
        /// given.
        /// </summary>
        private string name;
        private string assemblyQualifiedName;
        private string profile;

        /// <summary>
        /// No argument is validated, so the profile string is kept as raw text and nothing here
        /// parses it.
        /// </summary>
        public UserProviderConfiguration(string name, string assemblyQualifiedName, string profile)
        {
            this.name = name;
            this.assemblyQualifiedName = assemblyQualifiedName;
            this.profile = profile;
        }

        /// <summary>
        /// name for user provider as listed in machine.config
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        /// <summary>
        /// fully qualified assembly name of the class member that implements
        /// <see cref="System.Web.Security.MembershipProvider"/> to list users from the machine.config
        /// </summary>
        public string AssemblyQualifiedName { get { return assemblyQualifiedName; } set { assemblyQualifiedName = value; } }
        /// <summary>
        /// configuration for the registered user provider as listed in the machine.config
        /// <example>For example, in the machine.config:
        /// <samp>
        /// &lt;roleManager enabled="true" cacheRolesInCookie="true"&gt;
        ///    &lt;providers&gt;
        ///       &lt;add name="MyUserProvider" 
        ///           type="Obnevio.Workflow.ActiveDirectoryUserProvider,Obnevio.Workflow,..." 
        ///           connectionStringName="LocalSqlServer" applicationName="StarsAndStripes" /&gt;
        ///    &lt;/providers&gt;
        /// &lt;/roleManager&gt;
        /// </samp>
        /// 
        /// the xml profile that needs to be mapped looks like this:
        /// 
        /// <samp>
        ///       &lt;add name="MyUserProvider" 
        ///			  type="Obnevio.Workflow.ActiveDirectoryUserProvider,Obnevio.Workflow,..." 
        ///           connectionStringName="LocalSqlServer" applicationName="StarsAndStripes" /&gt;
        /// </samp>
        /// </example>
        /// </summary>
        public string Profile { get { return profile; } set { profile = value; } }
    }
}
