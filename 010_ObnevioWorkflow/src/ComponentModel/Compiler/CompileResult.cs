using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;

namespace Obnevio.Workflow.ComponentModel.Compiler
{
    /// <summary>
    /// What the workflow compiler made of a designer source: the workflow's name and description, the
    /// assembly file it wrote, the objects outside the workflow that it uses, and the errors and
    /// warnings. The compiler writes it as XML; the server reads it back with Load.
    /// </summary>
    public class CompileResult
    {
        public int WorkflowId { get; set; }
        public int Version { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool Success { get; set; }
        /// <summary>The compiled workflow assembly.</summary>
        public string OutputFile { get; set; }
        public string CSharpScriptAssembly { get; set; }
        public string VBScriptAssembly { get; set; }
        public List<LinkedProperty> Properties { get; } = new List<LinkedProperty>();
        public List<Exception> Exceptions { get; } = new List<Exception>();
        public List<Exception> Warnings { get; } = new List<Exception>();

        /// <summary>Deletes the files the compiler wrote, and the folder of the workflow assembly.</summary>
        public void Cleanup()
        {
            foreach (string file in new[] { OutputFile, CSharpScriptAssembly, VBScriptAssembly })
            {
                if (!string.IsNullOrEmpty(file) && File.Exists(file))
                    File.Delete(file);
            }
            string folder = string.IsNullOrEmpty(OutputFile) ? null : Path.GetDirectoryName(OutputFile);
            if (folder != null && Directory.Exists(folder) && Directory.GetFileSystemEntries(folder).Length == 0)
                Directory.Delete(folder);
        }

        public void Save(XmlWriter writer)
        {
            writer.WriteStartElement("CompileResult");
            writer.WriteAttributeString("Success", XmlConvert.ToString(Success));
            writer.WriteAttributeString("WorkflowId", XmlConvert.ToString(WorkflowId));
            writer.WriteAttributeString("Version", XmlConvert.ToString(Version));
            WriteOptional(writer, "Name", Name);
            WriteOptional(writer, "Description", Description);
            WriteOptional(writer, "OutputFile", OutputFile);
            WriteOptional(writer, "CSharpScriptAssembly", CSharpScriptAssembly);
            WriteOptional(writer, "VBScriptAssembly", VBScriptAssembly);
            foreach (LinkedProperty property in Properties)
            {
                writer.WriteStartElement("Property");
                writer.WriteAttributeString("Id", XmlConvert.ToString(property.Id));
                writer.WriteAttributeString("Type", XmlConvert.ToString(property.PropertyTypeId));
                writer.WriteAttributeString("InternalId", property.InternalId.ToString());
                writer.WriteEndElement();
            }
            WriteExceptions(writer, "Exception", Exceptions);
            WriteExceptions(writer, "Warning", Warnings);
            writer.WriteEndElement();
        }

        /// <summary>Reads what Save wrote; the reader is on the CompileResult element.</summary>
        public void Load(XmlReader reader)
        {
            XmlElement root = (XmlElement)new XmlDocument().ReadNode(reader);
            Success = XmlConvert.ToBoolean(root.GetAttribute("Success"));
            WorkflowId = XmlConvert.ToInt32(root.GetAttribute("WorkflowId"));
            Version = XmlConvert.ToInt32(root.GetAttribute("Version"));
            Name = ReadOptional(root, "Name");
            Description = ReadOptional(root, "Description");
            OutputFile = ReadOptional(root, "OutputFile");
            CSharpScriptAssembly = ReadOptional(root, "CSharpScriptAssembly");
            VBScriptAssembly = ReadOptional(root, "VBScriptAssembly");
            foreach (XmlElement child in root.ChildNodes)
            {
                switch (child.Name)
                {
                    case "Property":
                        Properties.Add(new LinkedProperty
                        {
                            Id = XmlConvert.ToInt32(child.GetAttribute("Id")),
                            PropertyTypeId = XmlConvert.ToInt32(child.GetAttribute("Type")),
                            InternalId = new Guid(child.GetAttribute("InternalId"))
                        });
                        break;
                    case "Exception":
                        Exceptions.Add(ReadException(child));
                        break;
                    case "Warning":
                        Warnings.Add(ReadException(child));
                        break;
                }
            }
        }

        private static void WriteOptional(XmlWriter writer, string name, string value)
        {
            if (value != null)
                writer.WriteAttributeString(name, value);
        }

        private static string ReadOptional(XmlElement element, string name)
        {
            return element.HasAttribute(name) ? element.GetAttribute(name) : null;
        }

        /// <summary>
        /// Exceptions travel whole (type, message, data), binary serialized; one that does not serialize (its type or
        /// what it holds is not serializable) travels as an InvalidOperationException of its message.
        /// </summary>
        private static void WriteExceptions(XmlWriter writer, string name, List<Exception> exceptions)
        {
            foreach (Exception exception in exceptions)
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    try
                    {
                        new BinaryFormatter().Serialize(stream, exception);
                    }
                    catch (SerializationException)
                    {
                        stream.SetLength(0);
                        new BinaryFormatter().Serialize(stream, new InvalidOperationException(exception.Message));
                    }
                    writer.WriteElementString(name, Convert.ToBase64String(stream.ToArray()));
                }
            }
        }

        private static Exception ReadException(XmlElement element)
        {
            using (MemoryStream stream = new MemoryStream(Convert.FromBase64String(element.InnerText)))
            {
                return (Exception)new BinaryFormatter().Deserialize(stream);
            }
        }
    }

    /// <summary>
    /// An object kept outside the workflow (a connection profile, a web service, a file) that the
    /// workflow uses: its option id, its kind (WorkflowExternalObjectType) and the id the workflow
    /// knows it by.
    /// </summary>
    public class LinkedProperty
    {
        public int Id { get; set; }
        public int PropertyTypeId { get; set; }
        public Guid InternalId { get; set; }
    }

    /// <summary>
    /// The assemblies the compiler references besides its own (custom activities, configured
    /// workflow assemblies), written to a file for it.
    /// </summary>
    public class AssemblyList
    {
        public StringCollection Assemblies { get; set; }

        public void Save(XmlWriter writer)
        {
            writer.WriteStartElement("Assemblies");
            foreach (string assembly in Assemblies)
                writer.WriteElementString("Assembly", assembly);
            writer.WriteEndElement();
        }

        public static AssemblyList Load(XmlReader reader)
        {
            AssemblyList list = new AssemblyList { Assemblies = new StringCollection() };
            while (reader.ReadToFollowing("Assembly"))
                list.Assemblies.Add(reader.ReadElementContentAsString());
            return list;
        }
    }

    /// <summary>
    /// What the scripts of a workflow may reference: the repository's libraries, the GAC, the framework
    /// (with the public key tokens counted as framework) and the listed assemblies.
    /// </summary>
    public class AllowedScriptReferences
    {
        public bool AllowLFSO { get; set; }
        public bool AllowGeneralGAC { get; set; }
        public bool AllowFramework { get; set; }
        public string FrameworkKeys { get; set; }
        public StringCollection Assemblies { get; } = new StringCollection();

        /// <summary>What Save wrote to the file; nothing is allowed when there is no file.</summary>
        public static AllowedScriptReferences Load(string file)
        {
            AllowedScriptReferences allowed = new AllowedScriptReferences();
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
                return allowed;
            XmlDocument document = new XmlDocument();
            document.Load(file);
            XmlElement root = document.DocumentElement;
            allowed.AllowLFSO = XmlConvert.ToBoolean(root.GetAttribute("AllowLFSO"));
            allowed.AllowGeneralGAC = XmlConvert.ToBoolean(root.GetAttribute("AllowGeneralGAC"));
            allowed.AllowFramework = XmlConvert.ToBoolean(root.GetAttribute("AllowFramework"));
            allowed.FrameworkKeys = root.GetAttribute("FrameworkKeys");
            foreach (XmlElement assembly in root.GetElementsByTagName("Assembly"))
                allowed.Assemblies.Add(assembly.InnerText);
            return allowed;
        }

        /// <summary>
        /// Whether scripts may reference the assembly, by the rules the designer checks too (AssemblyIsAuthorized);
        /// the script base classes' own assembly always (the product's signed build passes those rules by its key;
        /// this build is not signed).
        /// </summary>
        public bool Allows(string fullName)
        {
            if (new AssemblyName(fullName).Name == typeof(WorkflowActivity.Scripting.ScriptBase).Assembly.GetName().Name)
                return true;
            string[] keys = AllowFramework ? (FrameworkKeys ?? string.Empty).Split(new[] { ',', ';', '|' }, StringSplitOptions.RemoveEmptyEntries) : null;
            return CommonWorkflowSR.Applications.AssemblyIsAuthorized(fullName, AllowGeneralGAC, AllowLFSO, keys, Assemblies.Cast<string>());
        }

        public void Save(XmlWriter writer)
        {
            writer.WriteStartElement("ScriptReferences");
            writer.WriteAttributeString("AllowLFSO", XmlConvert.ToString(AllowLFSO));
            writer.WriteAttributeString("AllowGeneralGAC", XmlConvert.ToString(AllowGeneralGAC));
            writer.WriteAttributeString("AllowFramework", XmlConvert.ToString(AllowFramework));
            writer.WriteAttributeString("FrameworkKeys", FrameworkKeys ?? string.Empty);
            foreach (string assembly in Assemblies)
                writer.WriteElementString("Assembly", assembly);
            writer.WriteEndElement();
        }
    }
}
