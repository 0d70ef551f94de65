/*
 * Turns either an assembly name or an assembly file path into a script reference record.
 * Initialize reads the value and the Flag parameter, checks file access for a path, reads the
 * description and checks the server-functions permission. Execute builds
 * ScriptReferenceInformation from the resulting AssemblyName and returns it inside a new
 * ExternalObjectData.
 */
using System;
using System.IO;
using System.Reflection;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Runtime;

namespace Obnevio.Workflow.Operations.Scripting
{
  /// <summary>
  /// Represents an operation that resolves an assembly.
  /// </summary>
  internal sealed class ResolveAssemblyOperation : WcfOperationBase
  {
    /// <summary>
    /// The file of the assembly to resolve.
    /// </summary>
    private FileInfo filepath;

    /// <summary>
    /// Whether the value is an assembly name rather than a file path.
    /// </summary>
    private Boolean isAsmName;

    /// <summary>
    /// The assembly name to resolve.
    /// </summary>
    private String asmName;

    /// <summary>
    /// The description of the reference.
    /// </summary>
    private String label;

    /// <summary>
    /// Gets the operation that is executed.
    /// </summary>
    protected override KnownOperation Operation => KnownOperation.ResolveAssembly;

    /// <inheritdoc />
    public override void Initialize(WcfOperationContext context)
    {
      // This local shadows the asmName field, which is why the field is assigned through this.
      String asmName = context.Parameters.GetParameter<String>("Value");
      if (String.IsNullOrEmpty(asmName))
        throw WER.NewArgumentNullException("Value");
      // A missing Flag means false, so the value is treated as a file path unless the caller marks
      // it as a name.
      isAsmName = context.Parameters.GetNullableParameter<Boolean>("Flag") ?? false;
      if (isAsmName)
      {
        this.asmName = asmName;
      }
      else
      {
        filepath = new FileInfo(asmName);
        FileSystemBrowserSystem system = ServerApplication.GetSystem<FileSystemBrowserSystem>();
        // A path is accepted only when the file system browser system exists and authorizes the
        // file; otherwise error 371 is raised with the path.
        if (system == null || !system.IsFileAuthorized(filepath))
          throw WER.NewInvalidOperationException(371, asmName);
      }
      label = context.Parameters.GetParameter<String>("Description");
      PermissionChecker.CheckPermission(WorkflowServerActionTypes.OtherServerFunctionsFlag);
      base.Initialize(context);
    }

    /// <inheritdoc />
    public override WcfOperationResult Execute(WcfOperationContext context)
    {
      ScriptReferenceInformation referenceInformation = new ScriptReferenceInformation();
      AssemblyName assemblyName = null;
      // A name is only parsed as a string, while a path makes GetAssemblyName read the file's
      // metadata, which throws if the file is missing or not an assembly.
      if (isAsmName)
        assemblyName = new AssemblyName(asmName);
      else
        assemblyName = AssemblyName.GetAssemblyName(filepath.FullName);
      referenceInformation.SetFromAssemblyName(assemblyName);
      // Id is -1, Name is the assembly's full name, and the reference details are serialized into
      // Value.
      ExternalObjectData result = new ExternalObjectData()
      {
        Id = -1,
        Name = assemblyName.FullName,
        IsValueLoaded = true,
        Type = WorkflowExternalObjectType.ScriptReference,
        Value = referenceInformation.SaveValue()
      };
      return WcfOperationResult.Create(result);
    }
  }
}
