/*
 * Checks how the services match host values against .NET types: which assignments are allowed,
 * with and without an explicit conversion, and which overload a signature selects. Two helpers
 * turn each reply into one string, either the answer or the refusal code, so every assertion is a
 * single string comparison.
 */
using System.Xml.Linq;
using Xunit;
using static SeldaNex.Tests.Host;

namespace SeldaNex.Tests
{
    public class MatchTests
    {
        /// <summary>
        /// On success this returns the text of IsAssignableFrom ("true" or "false"), otherwise the
        /// result code.
        /// </summary>
        private static string Assignable(IDotNetServices services, string target, string source, bool isExplicit = false)
        {
            XElement reply = Reply(services.IsAssignableFrom(target, source, isExplicit));
            // Returning the code in place of an answer lets a refusal and a false answer be told
            // apart.
            return Code(reply) == "OK" ? (string)reply.Element("IsAssignableFrom") : Code(reply);
        }

        /// <summary>
        /// The hashCode of the described member identifies the overload that was chosen, so two
        /// calls can be compared for whether they picked the same one.
        /// </summary>
        private static string Described(IDotNetServices services, string typeName, string name, string signature)
        {
            XElement reply = Reply(services.GetTypeDescription(typeName, name, signature));
            return Code(reply) == "OK" ? (string)reply.Element("ElementDetailedInfo").Attribute("hashCode") : Code(reply);
        }

        [Fact]
        public void IsAssignableFromFollowsTheHostsAndDotNetsRules()
        {
            IDotNetServices services = Load(SampleGui);
            // The arguments run target then source: a host Numeric value is expected to go into an
            // Int32, but a String does not go into Numeric.
            Assert.Equal("true", Assignable(services, Net("System.Int32"), Magic("Numeric")));
            Assert.Equal("false", Assignable(services, Magic("Numeric"), Net("System.String")));
            Assert.Equal("true", Assignable(services, Magic("Alpha"), Net("System.String")));
            // A one-dimensional Numeric vector fits Int32[], but not Int32[,], whose rank is 2.
            Assert.Equal("true", Assignable(services, Net("System.Int32[]"), Magic("BlobVector", rank: 1, cell: "Numeric")));
            Assert.Equal("false", Assignable(services, Net("System.Int32[,]"), Magic("BlobVector", rank: 1, cell: "Numeric")));
            Assert.Equal("true", Assignable(services, Magic("BlobVector", rank: 1, cell: "Unicode"), Net("System.String[]")));
            Assert.Equal("true", Assignable(services, Net("System.Object"), Net("System.String")));
            Assert.Equal("false", Assignable(services, Net("System.String"), Net("System.Object")));
            // The explicit flag allows the downcast from Object to String, and below it the
            // narrowing from Int64 to Int32.
            Assert.Equal("true", Assignable(services, Net("System.String"), Net("System.Object"), true));
            Assert.Equal("true", Assignable(services, Net("System.Int64"), Net("System.Int32")));
            Assert.Equal("false", Assignable(services, Net("System.Int32"), Net("System.Int64")));
            Assert.Equal("true", Assignable(services, Net("System.Int32"), Net("System.Int64"), true));
            // A by-reference target does not accept a plain value of the same storage.
            Assert.Equal("false", Assignable(services, Magic("Numeric", byRef: true), Magic("Numeric")));
            Assert.Equal("TYPE_NOT_FOUND", Assignable(services, Net("No.Such"), Magic("Numeric")));
            // The type is found by its non-ASCII name.
            Assert.Equal("true", Assignable(services, Net("System.Object"), Net("Other.Größe")));
        }

        [Fact]
        public void GetTypeDescriptionPicksTheOverloadThatFitsBest()
        {
            IDotNetServices services = Load(SampleGui);
            // A Unicode argument is expected to pick the same Append overload as a String, and a
            // Numeric argument the same as an Int32.
            Assert.Equal(Described(services, "System.Text.StringBuilder", "Append", Signature(Net("System.String"))),
                Described(services, "System.Text.StringBuilder", "Append", Signature(Magic("Unicode"))));
            Assert.Equal(Described(services, "System.Text.StringBuilder", "Append", Signature(Net("System.Int32"))),
                Described(services, "System.Text.StringBuilder", "Append", Signature(Magic("Numeric"))));
            // Two Unicode arguments pick Concat(string, string), not the params string[] overload.
            Assert.NotEqual(Described(services, "System.String", "Concat", Signature(Net("System.String[]"))),
                Described(services, "System.String", "Concat", Signature(Magic("Unicode"), Magic("Unicode"))));
            Assert.Equal(Described(services, "System.String", "Concat", Signature(Net("System.String"), Net("System.String"))),
                Described(services, "System.String", "Concat", Signature(Magic("Unicode"), Magic("Unicode"))));
            // Twice takes an int, which a Date argument cannot fill.
            Assert.Equal("NO_SIGNATURE_MATCH", Described(services, "Sample.Shapes.Tools", "Twice", Signature(Magic("Date"))));
            // Title is a string property, so a Unicode argument matches it but a Numeric one does
            // not.
            Assert.NotEqual("NO_SIGNATURE_MATCH", Described(services, "Sample.Shapes.Outer", "Title", Signature(Magic("Unicode"))));
            Assert.Equal("NO_SIGNATURE_MATCH", Described(services, "Sample.Shapes.Outer", "Title", Signature(Magic("Numeric"))));
        }
    }
}
