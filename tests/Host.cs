/*
 * Plays the host for every test class. It builds the two sample assemblies once from the C#
 * sources copied beside the test binaries, and creates services objects with assemblies loaded. It
 * parses the XML replies and picks out their codes and names. It also writes the type and
 * signature XML the host sends. The sample paths are static fields, so the samples are compiled
 * when Host is first used. A compile error there fails every test that uses them.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.CSharp;
using Xunit;

// The host calls the services from one thread; XMLUtils' cache of serializers is not shared
// between threads.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SeldaNex.Tests
{
    /// <summary>
    /// Plays the host: builds the sample assemblies, calls a new services object and reads its
    /// XML replies.
    /// </summary>
    static class Host
    {
        /// <summary>
        /// Bit flags, combined with | to choose which kinds of elements a call covers. For example,
        /// Namespace | TypeInfo is 256 + 32 = 288.
        /// </summary>
        internal const int Constructor = 1, Event = 2, Field = 4, Method = 8, Property = 16, TypeInfo = 32, NestedType = 128, Namespace = 256;

        /// <summary>
        /// SampleGui uses Component and Control, so it needs System.dll and
        /// System.Windows.Forms.dll as references.
        /// </summary>
        internal static readonly string SampleGui = Build("SampleGui", "System.dll", "System.Windows.Forms.dll");

        internal static readonly string SamplePlain = Build("SamplePlain");

        internal static string Folder()
        {
            // The "N" format gives 32 hex digits without dashes, so each call gets a folder that
            // no earlier run or test has used.
            string folder = Path.Combine(Path.GetTempPath(), "seldanex-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        private static string Build(string name, params string[] references)
        {
            // The output goes to a fresh folder, so the two samples and repeated runs never
            // overwrite each other.
            CompilerParameters parameters = new CompilerParameters(references, Path.Combine(Folder(), name + ".dll"));
            string source = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Samples", name + ".cs");
            CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromFile(parameters, source);
            // All compile errors are joined into one exception, so a broken sample source shows
            // every message at once.
            if (results.Errors.HasErrors)
                throw new InvalidOperationException(string.Join("\n", results.Errors.Cast<CompilerError>()));
            return results.PathToAssembly;
        }

        /// <summary>
        /// A new services object with the assemblies at paths loaded.
        /// </summary>
        internal static IDotNetServices Load(params string[] paths)
        {
            IDotNetServices services = new SeldaNex();
            foreach (string path in paths)
                Assert.Equal("OK", Code(Reply(services.LoadAssembly(path, true))));
            return services;
        }

        internal static XElement Reply(string xml)
        {
            return XElement.Parse(xml);
        }

        internal static string Code(XElement reply)
        {
            // Every reply is expected to carry a result element whose code attribute tells success
            // ("OK") or the kind of refusal.
            return (string)reply.Element("result").Attribute("code");
        }

        internal static string[] Names(XElement reply)
        {
            // Names keep document order, which the tests compare against sorted lists.
            return reply.Descendants("ElementInfo").Select(e => (string)e.Attribute("name")).ToArray();
        }

        /// <summary>
        /// The host's description of a simple storage, a .NET type or a vector.
        /// </summary>
        internal static string Magic(string storage, string dotNetTypeName = null, int rank = 0, string cell = null, bool byRef = false)
        {
            // Values go in unescaped. Rank is written only together with a cell storage. For
            // example, Magic("BlobVector", rank: 1, cell: "Numeric") gives
            // <MagicTypeDesciption><storageAttr>BlobVector</storageAttr><cellStorageAttr>Numeric</cellStorageAttr><rank>1</rank></MagicTypeDesciption>.
            return "<MagicTypeDesciption><storageAttr>" + storage + "</storageAttr>" +
                (byRef ? "<byRef>true</byRef>" : "") +
                (cell != null ? "<cellStorageAttr>" + cell + "</cellStorageAttr><rank>" + rank + "</rank>" : "") +
                (dotNetTypeName != null ? "<DotNetTypeName>" + dotNetTypeName + "</DotNetTypeName>" : "") +
                "</MagicTypeDesciption>";
        }

        internal static string Net(string dotNetTypeName)
        {
            return Magic("BlobDotNet", dotNetTypeName);
        }

        internal static string Signature(params string[] arguments)
        {
            // Signature() gives an empty list, meaning no arguments, which is not the same as
            // passing null for the signature.
            return "<ParametersSiganture><list>" + string.Concat(arguments) + "</list></ParametersSiganture>";
        }
    }
}
