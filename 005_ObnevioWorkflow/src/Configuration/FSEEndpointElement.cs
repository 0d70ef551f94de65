/*
 * Binds the endpoint element's host, port and api attributes to typed properties, with defaults of
 * an empty host, port 5053 and API version 1. Reading the host never yields a blank value, because
 * the getter substitutes the local machine name.
 */
using System;
using System.Configuration;

namespace Obnevio.Workflow.Configuration
{
    /// <summary>
    /// Provides a configuration element for users to specify custom FSE endpoints.
    /// </summary>
    public class FSEEndpointElement : ConfigurationElement
    {

        /// <summary>
        /// Host name of the FSE server.
        /// </summary>
        [ConfigurationProperty("host", IsRequired = true, DefaultValue = "")]
        public string HostName
        {
            get
            {
                string hostname = (string)this["host"];
                // Falls back to the local machine name when no host is specified.
                if (String.IsNullOrWhiteSpace(hostname))
                {
                    hostname = System.Environment.MachineName;
                }

                return hostname;
            }
            set
            {
                // The setter stores the value as given, so setting an empty or whitespace host
                // still reads back as the machine name.
                this["host"] = value;
            }
        }

        /// <summary>
        /// The port that the FSE server is listening on.
        /// </summary>
        [ConfigurationProperty("port", IsRequired = true, DefaultValue = 5053)]
        public Int32 PortNumber
        {
            get
            {
                // The cast relies on the configuration system having already converted the
                // attribute to Int32; the declared default makes that hold even when the attribute
                // is absent.
                return (Int32)this["port"];
            }
            set
            {
                this["port"] = value;
            }
        }

        /// <summary>
        /// The API version to use when communicating with the FSE server.
        /// </summary>
        [ConfigurationProperty("api", IsRequired = true, DefaultValue = 1)]
        public Int32 APIVersion
        {
            get
            {
                return (Int32)this["api"];
            }
            set
            {
                this["api"] = value;
            }
        }
    }
}
