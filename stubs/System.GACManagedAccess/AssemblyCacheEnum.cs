// Stands in for System.GACManagedAccess (the managed wrapper of the Fusion global assembly cache API): the
// enumerator of the assemblies in the global assembly cache. Without Fusion the cache is read from its folders:
// Mono's gac (beside the running corlib: <prefix>/lib/mono/gac) and the .NET Framework's %WINDIR%\Microsoft.NET\assembly,
// laid out as <name>/<version>_<culture>_<token>/<name>.dll (the Framework adds "v4.0_" before the version).
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace System.GACManagedAccess
{
    public class AssemblyCacheEnum
    {
        private readonly IEnumerator<string> names;

        /// <summary>
        /// The assemblies of the cache with the given simple name, or all of them for null.
        /// </summary>
        public AssemblyCacheEnum(string assemblyName)
        {
            names = Enumerate(assemblyName).GetEnumerator();
        }

        /// <summary>
        /// The next assembly's display name; null once the cache is exhausted.
        /// </summary>
        public string GetNextAssembly()
        {
            return names.MoveNext() ? names.Current : null;
        }

        private static IEnumerable<string> Enumerate(string assemblyName)
        {
            foreach (string root in Roots())
            {
                if (!Directory.Exists(root))
                    continue;
                foreach (string nameFolder in Directory.GetDirectories(root, assemblyName ?? "*"))
                {
                    string name = Path.GetFileName(nameFolder);
                    foreach (string versionFolder in Directory.GetDirectories(nameFolder))
                    {
                        // <version>_<culture>_<token>, the culture empty for neutral.
                        string[] parts = Path.GetFileName(versionFolder).Replace("v4.0_", string.Empty).Split('_');
                        if (parts.Length == 3 && File.Exists(Path.Combine(versionFolder, name + ".dll")))
                        {
                            yield return string.Format("{0}, Version={1}, Culture={2}, PublicKeyToken={3}",
                                name, parts[0], parts[1].Length == 0 ? "neutral" : parts[1], parts[2]);
                        }
                    }
                }
            }
        }

        private static IEnumerable<string> Roots()
        {
            // corlib lives in <prefix>/lib/mono/4.5 under Mono, in the Framework folder on Windows.
            string corlibFolder = Path.GetDirectoryName(typeof(object).Assembly.Location);
            yield return Path.Combine(Path.GetDirectoryName(corlibFolder), "gac");
            string windows = Environment.GetEnvironmentVariable("WINDIR");
            if (!string.IsNullOrEmpty(windows))
            {
                yield return Path.Combine(windows, "Microsoft.NET", "assembly", "GAC_MSIL");
            }
        }
    }
}
