/*
 * Checks the compiling services: code compiles to an assembly or fails with errors and warnings.
 * Compiling can also be a check only, and an unknown language is refused. The loaded assemblies
 * are added as references, and a compact framework folder is used for mobile code.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;
using static SeldaNex.Tests.Host;

namespace SeldaNex.Tests
{
    public class CompileTests
    {
        /// <summary>
        /// Defaults give a full C# compile for the desktop framework, so each test names only what
        /// it changes.
        /// </summary>
        private static XElement Compile(IDotNetServices services, string code, bool checkOnly = false, string language = "CSharp", bool mobile = false, string compactFrameworkPath = null)
        {
            return Reply(services.CompileCode(code, checkOnly, language, mobile, compactFrameworkPath));
        }

        [Fact]
        public void CompileCodeAnswersTheAssemblyOrTheErrors()
        {
            IDotNetServices services = new SeldaNex();
            XElement compiled = Compile(services, "public class A { public int F() { return 1; } }");
            Assert.Equal("OK", Code(compiled));
            // The assembly comes back base64-encoded, and a PE file begins with the bytes 'M' and
            // 'Z'.
            Assert.Equal("MZ", new string(Convert.FromBase64String((string)compiled.Descendants("assembly").Single()).Take(2).Select(b => (char)b).ToArray()));

            // One source causes both an obsolete-member warning and an undefined-name error, so
            // the reply must carry both lists even though the compile failed.
            XElement failed = Compile(services, "public class A { [System.Obsolete] public void G() { } public void F() { G(); Undefined(); } }");
            Assert.Equal("COMPILE_ERROR", Code(failed));
            Assert.Contains("Undefined", (string)failed.Descendants("compileErrors").Single());
            Assert.Contains("obsolete", (string)failed.Descendants("compileWarnings").Single());

            // With checkOnly set, success is reported without any assembly bytes.
            XElement checkedOnly = Compile(services, "public class A { }", true);
            Assert.Equal("OK", Code(checkedOnly));
            Assert.Empty(checkedOnly.Descendants("assembly"));

            Assert.Equal("PROVIDER_NOT_CONFIGURED", Code(Compile(services, "x", language: "NoSuchLanguage")));
        }

        [Fact]
        public void CompileCodeReferencesTheLoadedAssemblies()
        {
            IDotNetServices services = new SeldaNex();
            // The hashCode from the load reply is the value expected back as the one referenced
            // assembly.
            int hashCode = (int)Reply(services.LoadAssembly(SamplePlain, true)).Descendants("hashCode").Single();
            XElement compiled = Compile(services, "public class A { public Plain.Thing T = new Plain.Thing(); }");
            Assert.Equal("OK", Code(compiled));
            // Only SamplePlain is listed, though the compile also needs the framework's own
            // assemblies.
            Assert.Equal(new[] { hashCode }, compiled.Descendants("referencedAssemblies").Elements().Select(e => (int)e));
        }

        [Fact]
        public void CompileCodeForMobileUsesTheCompactFramework()
        {
            // The mobile compile reads WindowsCE\mscorlib.dll under the given path. A copy of the
            // running mscorlib stands in for it, in a fresh folder so the copy never meets an
            // existing file.
            string compactFramework = Folder();
            Directory.CreateDirectory(Path.Combine(compactFramework, "WindowsCE"));
            File.Copy(typeof(object).Assembly.Location, Path.Combine(compactFramework, "WindowsCE", "mscorlib.dll"));
            XElement compiled = Compile(new SeldaNex(), "public class A { }", mobile: true, compactFrameworkPath: compactFramework);
            Assert.Equal("OK", Code(compiled));
        }

        [Fact]
        public void IsValidLanguageIndependentIdentifierChecksIdentifiers()
        {
            IDotNetServices services = new SeldaNex();
            Assert.True(services.IsValidLanguageIndependentIdentifier("abc"));
            // An identifier may not begin with a digit.
            Assert.False(services.IsValidLanguageIndependentIdentifier("1abc"));
        }
    }
}
