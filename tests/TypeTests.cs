/*
 * Checks how the services list and describe what the loaded assemblies contain. GetTypesList lists
 * a namespace's children or a type's members under a flag filter. GetSignature lists overloads,
 * constructors, indexers and events with their parameters. GetTypeDescription describes one
 * element or refuses it. GetBrowsableProperties gives a component's properties with categories,
 * storage and defaults. Each test loads SampleGui into a new services object.
 */
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Xunit;
using static SeldaNex.Tests.Host;

namespace SeldaNex.Tests
{
    public class TypeTests
    {
        [Fact]
        public void GetTypesListOnANamespaceListsItsChildrenByFilter()
        {
            IDotNetServices services = Load(SampleGui);
            // Names are sorted, and only the child namespaces of Sample appear, not the types
            // below them.
            Assert.Equal(new[] { "Shapes", "Shared" }, Names(Reply(services.GetTypesList("Sample", Namespace | TypeInfo, false, true))));
            // Only types count here, so the nested Inner is absent.
            Assert.Equal(new[] { "ILabel", "INamed", "Outer", "Point", "Shade", "Shape", "Tools", "Widget" },
                Names(Reply(services.GetTypesList("Sample.Shapes", TypeInfo | Method, false, true))));
            // Only the first part of each namespace appears at the top level, so Shapes stays
            // under Sample.
            string[] topLevel = Names(Reply(services.GetTypesList("", Namespace, false, true)));
            Assert.Contains("Sample", topLevel);
            Assert.Contains("System", topLevel);
            Assert.DoesNotContain("Shapes", topLevel);
            Assert.Equal("TYPE_NOT_FOUND", Code(Reply(services.GetTypesList("Sample.Nothing", Namespace, false, true))));
        }

        [Fact]
        public void GetTypesListOnATypeListsItsMembersOnceSorted()
        {
            IDotNetServices services = Load(SampleGui);
            // Every member kind except constructors and types.
            int members = Event | Field | Method | Property | NestedType;
            // Inherited object methods are listed, and Move's two overloads appear as one name.
            Assert.Equal(new[] { "Changed", "Equals", "GetHashCode", "GetType", "Inner", "Move", "Title", "ToString" },
                Names(Reply(services.GetTypesList("Sample.Shapes.Outer", members, false, true))));
            // With the static flag set, the static method Create and the const Size appear, and
            // the instance method Move does not.
            string[] statics = Names(Reply(services.GetTypesList("Sample.Shapes.Outer", members, true, true)));
            Assert.Contains("Create", statics);
            Assert.Contains("Size", statics);
            Assert.DoesNotContain("Move", statics);
            // An interface lists its own Label and the inherited Name, and no object members.
            Assert.Equal(new[] { "Label", "Name" }, Names(Reply(services.GetTypesList("Sample.Shapes.ILabel", Method | Property, false, true))));
            Assert.Equal(new[] { "Maß" }, Names(Reply(services.GetTypesList("Other.Größe", Field, false, true))));
        }

        [Fact]
        public void GetSignatureListsOverloadsConstructorsIndexersAndEvents()
        {
            IDotNetServices services = Load(SampleGui);
            // Both Move overloads come back, each with its own parameters.
            XElement[] moves = Reply(services.GetSignature("Sample.Shapes.Outer", "Move", Method, false, true)).Descendants("Signature").ToArray();
            Assert.Equal(2, moves.Length);
            // Parameter order follows the declaration: dx, out x, ref inner, params rest.
            XElement[] parameters = moves.Single(m => m.Descendants("Parameter").Count() == 4).Descendants("Parameter").ToArray();
            Assert.Equal("true", (string)parameters[1].Attribute("isOut"));
            Assert.Equal("true", (string)parameters[2].Attribute("isByRef"));
            // The nested type is named with dots throughout, not with the runtime's '+'.
            Assert.Equal("Sample.Shapes.Outer.Inner", (string)parameters[2].Attribute("displayTypeName"));
            Assert.Equal("true", (string)parameters[3].Attribute("isParams"));
            // A plain parameter has no isByRef attribute at all, rather than one set to false.
            Assert.Null(parameters[0].Attribute("isByRef"));
            Assert.Equal("System.Void", (string)moves[0].Element("Retval").Attribute("displayTypeName"));
            // Only one ToString signature is expected for Widget.
            Assert.Single(Reply(services.GetSignature("Sample.Shapes.Widget", "ToString", Method, false, true)).Descendants("Signature"));

            XElement[] constructors = Reply(services.GetSignature("Sample.Shapes.Point", ".ctor", Constructor, false, true)).Descendants("Signature").ToArray();
            // The struct's implicit parameterless constructor is expected first, then Point(int).
            Assert.Equal(new[] { 0, 1 }, constructors.Select(c => c.Descendants("Parameter").Count()));

            XElement[] indexers = Reply(services.GetSignature("Sample.Shapes.Outer", "Item", Property, false, true)).Descendants("Signature").ToArray();
            // Indexers are looked up under the name Item, one signature for each, in the order
            // Int32 then String.
            Assert.Equal(new[] { "System.Int32", "System.String" }, indexers.Select(i => (string)i.Descendants("Parameter").Single().Attribute("displayTypeName")));

            XElement changed = Reply(services.GetSignature("Sample.Shapes.Outer", "Changed", Event, false, true)).Descendants("Signature").Single();
            // The event's signature takes its parameters from the EventHandler delegate, and its
            // Description attribute fills Desciption.
            Assert.Equal(new[] { "sender", "e" }, changed.Descendants("Parameter").Select(p => (string)p.Attribute("name")));
            Assert.Equal("Fires on change", (string)changed.Element("Desciption"));
        }

        [Fact]
        public void GetTypeDescriptionDescribesTypesMembersAndConstructors()
        {
            IDotNetServices services = Load(SampleGui);
            // An empty member name describes the type itself. The indexers make hasIndexer true.
            XElement outer = Reply(services.GetTypeDescription("Sample.Shapes.Outer", "", null)).Element("ElementDetailedInfo");
            Assert.Equal("TypeInfo", (string)outer.Attribute("elementType"));
            Assert.Equal("true", (string)outer.Attribute("hasIndexer"));
            XElement size = Reply(services.GetTypeDescription("Sample.Shapes.Outer", "Size", null)).Element("ElementDetailedInfo");
            Assert.Equal("Field", (string)size.Attribute("elementType"));
            // A const field is described as read-only.
            Assert.Equal("true", (string)size.Attribute("isReadOnly"));
            XElement title = Reply(services.GetTypeDescription("Sample.Shapes.Outer", "Title", null)).Element("ElementDetailedInfo");
            Assert.Equal("System.String", (string)title.Attribute("fullTypeName"));
            Assert.Equal("true", (string)title.Attribute("canWrite"));
            Assert.Equal("NestedType", (string)Reply(services.GetTypeDescription("Sample.Shapes.Outer", "Inner", null)).Element("ElementDetailedInfo").Attribute("elementType"));
            Assert.Equal("Namespace", (string)Reply(services.GetTypeDescription("Sample", "Shapes", null)).Element("ElementDetailedInfo").Attribute("elementType"));
            // An empty name together with a signature selects a constructor, here Outer(int) for a
            // Numeric argument.
            Assert.Equal("Constructor", (string)Reply(services.GetTypeDescription("Sample.Shapes.Outer", "", Signature(Magic("Numeric")))).Element("ElementDetailedInfo").Attribute("elementType"));
            // The member "[]" of an array type describes its element type.
            Assert.Equal("System.Int32", (string)Reply(services.GetTypeDescription("System.Int32[]", "[]", null)).Element("ElementDetailedInfo").Attribute("fullTypeName"));
        }

        [Fact]
        public void GetTypeDescriptionRefusesWhatCannotBeDescribed()
        {
            IDotNetServices services = Load(SampleGui);
            // Move has two overloads, so it can't be described without a signature.
            Assert.Equal("SIGNATURE_NOT_SUPPLIED", Code(Reply(services.GetTypeDescription("Sample.Shapes.Outer", "Move", null))));
            Assert.Equal("MEMBER_NOT_FOUND", Code(Reply(services.GetTypeDescription("Sample.Shapes.Outer", "Nothing", null))));
            // Signature() asks for a parameterless constructor, which a static class or an
            // abstract class can't supply.
            Assert.Equal("NO_CONSTRUCTOR_FOR_STATIC_CLASS", Code(Reply(services.GetTypeDescription("Sample.Shapes.Tools", "", Signature()))));
            Assert.Equal("NO_CONSTRUCTOR_FOR_ABSTRACT_CLASS", Code(Reply(services.GetTypeDescription("Sample.Shapes.Shape", "", Signature()))));
        }

        [Fact]
        public void GetBrowsablePropertiesListsAComponentsProperties()
        {
            IDotNetServices services = Load(SampleGui);
            XElement data = Reply(services.GetBrowsableProperties("Sample.Shapes.Widget")).Element("BrowsableData");
            // Categories are sorted, and Host, which has no category, falls into Misc. Hidden is
            // left out of the properties.
            Assert.Equal(new[] { "Data", "Look", "Misc" }, data.Descendants("Category").Select(c => (string)c.Attribute("name")));
            XElement[] properties = data.Descendants("BrowsableProperty").ToArray();
            Assert.Equal(new[] { "Caption", "Count", "Host", "Shade" }, properties.Select(p => (string)p.Attribute("name")));
            // Each property gets its own id.
            Assert.Equal(4, properties.Select(p => (int)p.Attribute("id")).Distinct().Count());
            XElement count = properties[1];
            // For Count, the category index 0 points at Data, the storage is the character 'N',
            // the picture is "10", and the default 7 is read from a new Widget.
            Assert.Equal(new[] { "0", "N", "10", "7" }, new[] { "categoryIdx", "storageAttr", "picture", "defaultValue" }.Select(a => a == "storageAttr" ? ((char)(int)count.Attribute(a)).ToString() : (string)count.Attribute(a)));
            // A string property has the storage 'U'.
            Assert.Equal('U', (char)(int)properties[0].Attribute("storageAttr"));
            XElement shade = properties[3];
            // Category index 1 points at Look. The enum lists one name per value, and its default
            // is 5 (Dark), set by Widget's constructor.
            Assert.Equal("1", (string)shade.Attribute("categoryIdx"));
            Assert.Equal("Light,Dark", (string)shade.Attribute("enumNames"));
            Assert.Equal("0,5", (string)shade.Attribute("enumValues"));
            Assert.Equal("5", (string)shade.Attribute("defaultValue"));
            Assert.Equal("TYPE_NOT_FOUND", Code(Reply(services.GetBrowsableProperties("Sample.Shapes.Nothing"))));

            // No parameterless constructor: the values are left out.
            XElement pen = Reply(services.GetBrowsableProperties("Other.Pen")).Descendants("BrowsableProperty").Single();
            // The enum's names are still listed even though the values are left out.
            Assert.Equal("Light,Dark", (string)pen.Attribute("enumNames"));
            Assert.Null(pen.Attribute("defaultValue"));
            // Both names hash to the id 13333.
            string tally = null;
            // The call runs on a task with a 10-second limit, so a hang fails this test instead of
            // blocking the run.
            Assert.True(Task.Run(() => tally = services.GetBrowsableProperties("Other.Tally")).Wait(10000));
            // The two colliding names must still end up with two distinct ids.
            Assert.Equal(2, Reply(tally).Descendants("BrowsableProperty").Select(p => (int)p.Attribute("id")).Distinct().Count());
        }
    }
}
