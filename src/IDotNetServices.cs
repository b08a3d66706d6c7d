namespace SeldaNex
{
    /// <summary>
    /// The .NET services that the host calls; every call that answers the host in XML answers
    /// with a serialized Reply.
    /// </summary>
    public interface IDotNetServices
    {
        /// <summary>
        /// The assemblies of the global assembly cache.
        /// </summary>
        string AssembliesList();

        /// <summary>
        /// Loads the assembly file at path.
        /// </summary>
        string LoadAssembly(string path, bool sync);

        /// <summary>
        /// Whether the file at path is an assembly.
        /// </summary>
        bool IsValidAssembly(string path);

        /// <summary>
        /// Unloads the loaded assembly of that name.
        /// </summary>
        string UnLoadAssembly(string name);

        /// <summary>
        /// The elements under a namespace or type, filtered by ElementTypes flags.
        /// </summary>
        string GetTypesList(string typeName, int filter, bool isStatic, bool wait);

        /// <summary>
        /// The properties of a loaded assembly.
        /// </summary>
        string AssemblyProperties(string name);

        /// <summary>
        /// Describes a type, a namespace or a member, an overload picked by the signature.
        /// </summary>
        string GetTypeDescription(string typeName, string name, string signature);

        /// <summary>
        /// The signatures of a member.
        /// </summary>
        string GetSignature(string typeName, string name, int elementType, bool isStatic, bool wait);

        /// <summary>
        /// The browsable properties of a type.
        /// </summary>
        string GetBrowsableProperties(string typeName);

        /// <summary>
        /// Whether a value of the second type can be assigned to the first.
        /// </summary>
        string IsAssignableFrom(string typeName1xml, string typeName2xml, bool isExplicit);

        /// <summary>
        /// Compiles code.
        /// </summary>
        string CompileCode(string code, bool checkOnly, string language, bool mobile, string compactFrameworkPath);

        /// <summary>
        /// Whether str is a valid identifier in every language.
        /// </summary>
        bool IsValidLanguageIndependentIdentifier(string str);

        /// <summary>
        /// The types tree as XML, for debugging.
        /// </summary>
        string getTreeXML();
    }
}
