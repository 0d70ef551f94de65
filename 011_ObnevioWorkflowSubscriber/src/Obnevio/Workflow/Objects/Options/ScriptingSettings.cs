using System.Collections.Generic;
using System.Linq;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Connection;

namespace Obnevio.Workflow.Objects.Options
{
    /// <summary>The server's scripting settings: what scripts may reference, and the script references it keeps.</summary>
    public class ScriptingSettings
    {
        private readonly WorkflowConnection connection;

        internal ScriptingSettings(WorkflowConnection connection)
        {
            this.connection = connection;
        }

        /// <summary>The server's scripting options, read now.</summary>
        public ScriptingOptions Options
        {
            get
            {
                return new ScriptingOptions
                {
                    AllowLfsoToBeReferenced = this.GetOption<bool>(WorkflowServerOptionType.ScriptingAllowLfsoReferences),
                    AllowDotNetFrameworkAssembliesToBeReferenced = this.GetOption<bool>(WorkflowServerOptionType.ScriptingAllowAllDotNetReferences),
                    AllowGACAssembliesToBeReferenced = this.GetOption<bool>(WorkflowServerOptionType.ScriptingAllowAllGACReferences),
                    ScriptingFrameworkKeyToken = this.GetOption<string>(WorkflowServerOptionType.ScriptingFrameworkKeyTokens) ?? string.Empty,
                };
            }
        }

        /// <summary>The references scripts may take: the server's own (the repository's libraries, the GAC) and those added to it.</summary>
        public List<ScriptReference> GetAllItems()
        {
            return this.connection.TransferItems<ExternalObjectData>(new ItemData(KnownTransfer.ScriptReference)).Select(data => new ScriptReference(this.connection, data)).ToList();
        }

        /// <summary>The references added to the server.</summary>
        public IEnumerable<ScriptReference> YieldAllCustomItems()
        {
            return this.GetAllItems().Where(reference => reference.Id > 0);
        }

        /// <summary>A reference (not stored yet) to the assembly of a file of the server, or of the GAC by its name.</summary>
        public ScriptReference ConstructNewItem(ServerFileItem file)
        {
            OperationCommand command = new OperationCommand(KnownOperation.ResolveAssembly);
            command.SetParameter("Value", file.Path);
            command.SetParameter("Flag", file.IsAssemblyName);
            command.SetParameter("Description", file.Name);
            ExternalObjectData data = this.connection.ExecuteCommand(command).Value as ExternalObjectData;
            return data == null ? null : new ScriptReference(this.connection, data);
        }

        private T GetOption<T>(WorkflowServerOptionType option)
        {
            ItemData data = new ItemData(KnownTransfer.ServerOption);
            data.SetParameter(ParameterSet.IdParameter, (int)option);
            return this.connection.TransferItems<T>(data).FirstOrDefault();
        }
    }

    public class ScriptingOptions
    {
        public bool AllowLfsoToBeReferenced { get; set; }

        public bool AllowDotNetFrameworkAssembliesToBeReferenced { get; set; }

        public bool AllowGACAssembliesToBeReferenced { get; set; }

        /// <summary>The public key tokens counted as the framework's, separated by ',', ';' or '|'.</summary>
        public string ScriptingFrameworkKeyToken { get; set; }
    }

    /// <summary>An assembly that scripts may reference, as the server keeps it; Create and Update store it there.</summary>
    public class ScriptReference
    {
        private readonly WorkflowConnection connection;
        private readonly ScriptReferenceInformation information = new ScriptReferenceInformation();

        internal ScriptReference(WorkflowConnection connection, ExternalObjectData data)
        {
            this.connection = connection;
            this.Id = data.Id;
            this.information.SetOptionData(data);
        }

        public int Id { get; private set; }

        public string Name
        {
            get { return new System.Reflection.AssemblyName(this.AssemblyName).Name; }
        }

        public string AssemblyName
        {
            get { return this.information.AssemblyName; }
        }

        /// <summary>Where the server finds the file; empty for the GAC.</summary>
        public string ServerPath
        {
            get { return this.information.ServerPath; }
        }

        /// <summary>The processor architecture the assembly name gives.</summary>
        public string Architecture
        {
            get { return new System.Reflection.AssemblyName(this.AssemblyName).ProcessorArchitecture.ToString(); }
        }

        public bool Enabled
        {
            get { return this.information.Enabled; }
            set { this.information.Enabled = value; }
        }

        /// <summary>Takes the assembly (name and file) of another reference.</summary>
        public void UpdateAssembly(ScriptReference other)
        {
            this.information.AssemblyName = other.AssemblyName;
            this.information.ServerPath = other.ServerPath;
        }

        public void Create()
        {
            this.Id = 0;
            this.Update();
        }

        public void Update()
        {
            OperationCommand command = new OperationCommand(KnownOperation.SaveScriptReference);
            command.SetParameter("Value", this.information.SaveValue());
            command.SetParameter("Id", this.Id);
            this.Id = System.Convert.ToInt32(this.connection.ExecuteCommand(command).Value);
        }
    }

    /// <summary>A file of the server, or an assembly of its GAC by name.</summary>
    public class ServerFileItem
    {
        public ServerFileItem(string path, bool isAssemblyName)
        {
            this.Path = path;
            this.IsAssemblyName = isAssemblyName;
        }

        public string Path { get; private set; }

        public bool IsAssemblyName { get; private set; }

        public string Name
        {
            get { return this.IsAssemblyName ? this.Path : System.IO.Path.GetFileName(this.Path); }
        }
    }
}
