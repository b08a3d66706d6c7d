/*
 * Checks the assembly services of a new SeldaNex object end to end. The tests list the runtime's
 * cache, tell assembly files from other files, and load the sample assemblies built by Host. They
 * then unload those assemblies and read the properties and tree XML of what is loaded. Each test
 * starts from its own services object, so a load in one test never changes what another sees.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;
using static SeldaNex.Tests.Host;

namespace SeldaNex.Tests
{
    public class AssemblyTests
    {
        [Fact]
        public void AssembliesListListsTheCacheSortedWithPaths()
        {
            // The reply is expected to hold one AssemblyDetails element for each assembly in the
            // cache, each with its name, version and path.
            XElement reply = Reply(new SeldaNex().AssembliesList());
            Assert.Equal("OK", Code(reply));
            XElement[] assemblies = reply.Descendants("AssemblyDetails").ToArray();
            string[] names = assemblies.Select(a => (string)a.Attribute("name")).ToArray();
            // OrderBy is a stable sort, so the two sequences are equal only when the reply already
            // lists the names in current-culture order.
            Assert.Equal(names.OrderBy(n => n, StringComparer.CurrentCulture), names);
            XElement xml = assemblies.Single(a => (string)a.Attribute("name") == "System.Xml");
            // This depends on the runtime's cache holding System.Xml at version 4.0.0.0.
            Assert.Equal("4.0.0.0", (string)xml.Attribute("version"));
            Assert.True(File.Exists((string)xml.Attribute("path")));
        }

        [Fact]
        public void IsValidAssemblyTellsAssemblyFilesFromOthers()
        {
            // Typed as the interface, so the call goes through the members that the host uses.
            IDotNetServices services = new SeldaNex();
            Assert.True(services.IsValidAssembly(SamplePlain));
            // The sample's C# source, copied beside the test binaries, is a real file but not an
            // assembly, so it must be refused.
            Assert.False(services.IsValidAssembly(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Samples", "SamplePlain.cs")));
        }

        [Fact]
        public void LoadAssemblyAnswersNameHashAndGuiAndRefusesRepeatsAndOtherFiles()
        {
            IDotNetServices services = new SeldaNex();
            // SampleGui references System.Windows.Forms and is expected to ask for the GUI thread.
            // SamplePlain references nothing and is expected not to.
            XElement gui = Reply(services.LoadAssembly(SampleGui, true));
            Assert.Equal("OK", Code(gui));
            Assert.Equal("SampleGui", (string)gui.Descendants("name").Single());
            Assert.StartsWith("SampleGui, Version=0.0.0.0", (string)gui.Descendants("fullName").Single());
            // The hashCode identifies the loaded assembly in later replies, such as
            // referencedAssemblies in CompileTests.
            Assert.NotEqual(0, (int)gui.Descendants("hashCode").Single());
            Assert.True((bool)gui.Descendants("isGuiThreadExecution").Single());

            XElement plain = Reply(services.LoadAssembly(SamplePlain, true));
            Assert.False((bool)plain.Descendants("isGuiThreadExecution").Single());
            // A second load of the same path is refused rather than loaded twice.
            Assert.Equal("ALREADY_LOADED", Code(Reply(services.LoadAssembly(SamplePlain, true))));

            string text = Path.Combine(Folder(), "text.dll");
            // The text file is written into a fresh folder, so the refusal can only come from its
            // content and not from an earlier load.
            File.WriteAllText(text, "not an assembly");
            Assert.Equal("LOAD_FAILED", Code(Reply(services.LoadAssembly(text, true))));
        }

        [Fact]
        public void UnLoadAssemblyRemovesItsNamespacesAndTypes()
        {
            IDotNetServices services = Load(SamplePlain);
            // An empty name with the Namespace flag lists the top-level namespaces.
            Assert.Contains("Plain", Names(Reply(services.GetTypesList("", Namespace, false, true))));

            // Unloading goes by the assembly's simple name, not by its path.
            Assert.Equal("OK", Code(Reply(services.UnLoadAssembly("SamplePlain"))));
            string[] namespaces = Names(Reply(services.GetTypesList("", Namespace, false, true)));
            Assert.DoesNotContain("Plain", namespaces);
            // The test expects System to stay after the unload.
            Assert.Contains("System", namespaces);
            Assert.Equal("TYPE_NOT_FOUND", Code(Reply(services.GetTypesList("Plain.Thing", Method, false, true))));
            // A second unload of the same name finds nothing to remove.
            Assert.Equal("ASSEMBLY_NOT_FOUND", Code(Reply(services.UnLoadAssembly("SamplePlain"))));
        }

        [Fact]
        public void TypeOfTwoAssembliesIsAmbiguousUntilOneIsUnloaded()
        {
            IDotNetServices services = Load(SampleGui, SamplePlain);
            // Both samples define Sample.Shared.Twin, so the type is ambiguous, while the shared
            // namespace itself still resolves.
            Assert.Equal("AMBIGIOUS_TYPE", Code(Reply(services.GetTypeDescription("Sample.Shared.Twin", "", null))));
            Assert.Equal("OK", Code(Reply(services.GetTypeDescription("Sample.Shared", "", null))));

            // Only SampleGui added the namespace Sample; what SamplePlain defines under it stays.
            services.UnLoadAssembly("SampleGui");
            // Shapes came only from SampleGui, so after the unload Shared is the only child left
            // under Sample.
            Assert.Equal(new[] { "Shared" }, Names(Reply(services.GetTypesList("Sample", Namespace, false, true))));
            Assert.Equal("OK", Code(Reply(services.GetTypeDescription("Sample.Shared.Twin", "", null))));
            Assert.Equal("TYPE_NOT_FOUND", Code(Reply(services.GetTypesList("Sample.Shapes", TypeInfo, false, true))));
        }

        [Fact]
        public void AssemblyPropertiesDescribesALoadedAssembly()
        {
            IDotNetServices services = Load(SamplePlain);
            XElement properties = Reply(services.AssemblyProperties("SamplePlain")).Element("AssemblyProperties");
            Assert.Equal("SamplePlain", (string)properties.Element("identity"));
            Assert.Equal("0.0.0.0", (string)properties.Element("version"));
            // Both the samples and mscorlib are compiled for the runtime the tests run on, so
            // their image runtime versions match.
            Assert.Equal(typeof(object).Assembly.ImageRuntimeVersion, (string)properties.Element("runtimeVersion"));
            // Build signs nothing, so the sample has no strong name, and its culture is neutral,
            // which is reported as an empty string.
            Assert.False((bool)properties.Element("strongName"));
            Assert.Equal("", (string)properties.Element("culture"));
            Assert.Equal(SamplePlain, (string)properties.Element("path"));
            Assert.Equal("ASSEMBLY_NOT_FOUND", Code(Reply(services.AssemblyProperties("NoSuchAssembly"))));
        }

        [Fact]
        public void TreeXmlNestsNamespacesAndTypes()
        {
            // Namespaces form the outer Node elements, and each type is a child Node whose data
            // attribute holds its kind and full name.
            XElement tree = XElement.Parse(Load(SamplePlain).getTreeXML());
            XElement plain = tree.Elements("Node").Single(n => (string)n.Attribute("name") == "Plain");
            Assert.Equal("Class Plain.Thing", (string)plain.Element("Node").Attribute("data"));
        }
    }
}
