/*
 * Carries the namespace, class name and method name used to find script entry points, a flag
 * allowing more than one match, and a StringBuilder that collects trace text from the search.
 * Because it is serializable, it can be passed by value to code in another application domain.
 */
using System;
using System.Text;

namespace Obnevio.Workflow.Runtime.Scripting
{
  [Serializable]
  public class ScriptEntryPointDefinition
  {
    readonly string entryPointNamespace;
    readonly string entryPointClass;
    readonly string methodName;
    bool supportsMultipleEntryPoints;
    StringBuilder entryPointTrace = new StringBuilder();

    public ScriptEntryPointDefinition(string entryPointNamespace, string entryPointClass, string methodName)
    {
      this.entryPointNamespace = entryPointNamespace;
      this.entryPointClass = entryPointClass;
      this.methodName = methodName;
    }
    /// <summary>
    /// Stores the type's assembly-qualified name rather than its short name; a null type throws
    /// here when the name is read.
    /// </summary>
    public ScriptEntryPointDefinition(string entryPointNamespace, Type entryPointClass, string methodName)
      : this (entryPointNamespace, entryPointClass.AssemblyQualifiedName, methodName)
    {
    }
    public string Namespace { get { return entryPointNamespace; } }
    public string EntryPointClass { get { return entryPointClass; } }
    public string MethodName { get { return methodName; } }
    public bool SupportsMultipleEntryPoints { get { return supportsMultipleEntryPoints; } set { supportsMultipleEntryPoints = value; } }
    /// <summary>
    /// Assigning null installs a fresh empty builder, so Logger never returns null.
    /// </summary>
    public StringBuilder Logger { get { return entryPointTrace; } set { entryPointTrace = value ?? new StringBuilder(); } }
  }
}
