// Stand-in for System.GACManagedAccess, outside code over the Windows API of the runtime's
// global assembly cache, which can't be had here. It reads the cache of the runtime it runs on,
// as Mono keeps it: the folder gac beside the folder of mscorlib.dll, a folder for each name, one
// below it for each version (<Version>_<Culture>_<PublicKeyToken>) and <Name>.dll in that.
using System.Collections.Generic;
using System.IO;

namespace System.GACManagedAccess
{
    /// <summary>
    /// Lists the assemblies of the cache by display name.
    /// </summary>
    internal class AssemblyCacheEnum
    {
        private IEnumerator<string> displayNames;

        /// <summary>
        /// Lists the assemblies whose name is assemblyName, or all when it is null.
        /// </summary>
        internal AssemblyCacheEnum(string assemblyName)
        {
            displayNames = AssemblyCache.GetDisplayNames(assemblyName).GetEnumerator();
        }

        /// <summary>
        /// The display name of the next assembly, or null after the last.
        /// </summary>
        internal string GetNextAssembly()
        {
            return displayNames.MoveNext() ? displayNames.Current : null;
        }
    }

    /// <summary>
    /// Finds the files of the cache.
    /// </summary>
    internal static class AssemblyCache
    {
        private static string CacheFolder
        {
            get { return Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(typeof(object).Assembly.Location)), "gac"); }
        }

        /// <summary>
        /// The path of the file of the assembly with that display name, or null.
        /// </summary>
        internal static string QueryAssemblyInfo(string displayName)
        {
            string name = displayName.Split(',')[0].Trim();
            string version = "", culture = "", token = "";
            foreach (string part in displayName.Split(','))
            {
                string[] pair = part.Split('=');
                if (pair.Length != 2)
                    continue;
                string value = pair[1].Trim();
                switch (pair[0].Trim())
                {
                    case "Version": version = value; break;
                    case "Culture": culture = value == "neutral" ? "" : value; break;
                    case "PublicKeyToken": token = value == "null" ? "" : value; break;
                }
            }
            string path = Path.Combine(Path.Combine(Path.Combine(CacheFolder, name), version + "_" + culture + "_" + token), name + ".dll");
            return File.Exists(path) ? path : null;
        }

        internal static IEnumerable<string> GetDisplayNames(string assemblyName)
        {
            if (!Directory.Exists(CacheFolder))
                yield break;
            foreach (string nameFolder in Directory.GetDirectories(CacheFolder))
            {
                string name = Path.GetFileName(nameFolder);
                if (assemblyName != null && !string.Equals(name, assemblyName, StringComparison.OrdinalIgnoreCase))
                    continue;
                foreach (string versionFolder in Directory.GetDirectories(nameFolder))
                {
                    string[] parts = Path.GetFileName(versionFolder).Split('_');
                    if (parts.Length != 3 || !File.Exists(Path.Combine(versionFolder, name + ".dll")))
                        continue;
                    yield return name + ", Version=" + parts[0] + ", Culture=" + (parts[1].Length == 0 ? "neutral" : parts[1]) +
                        ", PublicKeyToken=" + (parts[2].Length == 0 ? "null" : parts[2]);
                }
            }
        }
    }
}
