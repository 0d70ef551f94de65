using System;
using System.Reflection;
using System.Xml.Linq;
using Obnevio.Workflow.ComponentModel.DataContracts;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>
    /// A script reference as the server stores it: the assembly's full name, where the server finds
    /// the file (empty for the global assembly cache) and whether scripts may use it. The stored
    /// value is one element, &lt;ScriptReference AssemblyName ServerPath Enabled/&gt;.
    /// </summary>
    public class ScriptReferenceInformation
    {
        public ScriptReferenceInformation()
        {
        }

        public ScriptReferenceInformation(string assemblyName)
        {
            AssemblyName = assemblyName;
        }

        public string AssemblyName { get; set; }

        public string ServerPath { get; set; }

        public bool Enabled { get; set; }

        public void SetFromAssemblyName(AssemblyName name)
        {
            AssemblyName = name.FullName;
            ServerPath = name.CodeBase == null ? null : new Uri(name.CodeBase).LocalPath;
        }

        /// <summary>
        /// Reads the stored value; a reference stored without one is named by the object's name.
        /// </summary>
        public void SetOptionData(ExternalObjectData data)
        {
            AssemblyName = data.Name;
            if (!String.IsNullOrEmpty(data.Value))
            {
                XElement element = XElement.Parse(data.Value);
                AssemblyName = (string)element.Attribute("AssemblyName") ?? data.Name;
                ServerPath = (string)element.Attribute("ServerPath");
                Enabled = (bool?)element.Attribute("Enabled") ?? false;
            }
        }

        public string SaveValue()
        {
            return new XElement("ScriptReference", new XAttribute("AssemblyName", AssemblyName ?? String.Empty),
                new XAttribute("ServerPath", ServerPath ?? String.Empty), new XAttribute("Enabled", Enabled)).ToString(SaveOptions.DisableFormatting);
        }
    }
}
