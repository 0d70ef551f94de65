namespace Obnevio.Project.Script.ComponentModel.Dom
{
    public enum AccessAttributes
    {
        Private,
        Internal,
        Protected,
        ProtectedInternal,
        Public
    }

    /// <summary>A type named in a script (a declared type, or the type of a member).</summary>
    public interface IScriptTypeReference
    {
        string FullName { get; }

        bool IsClass { get; }
    }

    /// <summary>A type a script declares.</summary>
    public interface IScriptType
    {
        IScriptMember[] GetMembers();
    }

    public interface IScriptMember
    {
        string Name { get; }

        bool IsMethod { get; }

        bool IsStatic { get; }

        /// <summary>The method's return type; null for a void method.</summary>
        IScriptTypeReference ReturnType { get; }

        AccessAttributes AccessAttributes { get; }
    }
}
