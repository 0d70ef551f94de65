using System;
using System.Reflection;

namespace Obnevio
{
    /// <summary>
    /// Resolves types from assembly-qualified names written by other builds: when the named assembly
    /// (version, key) cannot be loaded, the type is looked up by its full name in an assembly of the
    /// same simple name, then in every loaded assembly.
    /// </summary>
    public static class TypeGetter
    {
        /// <summary>Gives null for a null or empty name and for a type that is found nowhere.</summary>
        public static Type GetType(string typeName)
        {
            if (string.IsNullOrEmpty(typeName))
                return null;
            Type type = Type.GetType(typeName, false);
            if (type != null)
                return type;

            string fullName = typeName;
            string assemblyName = null;
            int comma = FindAssemblySeparator(typeName);
            if (comma >= 0)
            {
                fullName = typeName.Substring(0, comma).Trim();
                assemblyName = typeName.Substring(comma + 1).Trim();
            }

            if (assemblyName != null)
            {
                string simpleName = new AssemblyName(assemblyName).Name;
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (string.Equals(assembly.GetName().Name, simpleName, StringComparison.OrdinalIgnoreCase))
                    {
                        type = assembly.GetType(fullName, false);
                        if (type != null)
                            return type;
                    }
                }
            }

            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                type = assembly.GetType(fullName, false);
                if (type != null)
                    return type;
            }
            return null;
        }

        /// <summary>True when both names have the same simple name (ignoring case), version and public key token.</summary>
        public static bool IsSameAssembly(AssemblyName first, AssemblyName second)
        {
            if (first == null || second == null)
                return first == second;
            return string.Equals(first.Name, second.Name, StringComparison.OrdinalIgnoreCase)
                && Equals(first.Version, second.Version)
                && Convert.ToBase64String(first.GetPublicKeyToken() ?? new byte[0]) == Convert.ToBase64String(second.GetPublicKeyToken() ?? new byte[0]);
        }

        /// <summary>The version part of an assembly's full name, as text ("8.0.0.0"), or null when it has none.</summary>
        public static string GetAssemblyVersion(string assemblyFullName)
        {
            Version version = new AssemblyName(assemblyFullName).Version;
            return version == null ? null : version.ToString();
        }

        // The comma that ends the type name, outside the brackets of generic arguments.
        private static int FindAssemblySeparator(string typeName)
        {
            int depth = 0;
            for (int i = 0; i < typeName.Length; i++)
            {
                char c = typeName[i];
                if (c == '[')
                    depth++;
                else if (c == ']')
                    depth--;
                else if (c == ',' && depth == 0)
                    return i;
            }
            return -1;
        }
    }
}
