/*
 * Converts Reply objects to XML strings and XML strings back to objects, keeping every
 * XmlSerializer it builds in one static dictionary. For replies, attribute overrides make the
 * untyped data field serialize as an element named dataName of type dataType. The same dictionary
 * holds reply serializers keyed by dataName and deserializers keyed by a type's full name.
 */
using System;
using System.Xml.Serialization;
using System.Text;
using System.Collections.Generic;
using System.IO;

namespace SeldaNex
{
    public static class XMLUtils
    {
        /// <summary>
        /// Caching serializers for better performance.
        /// </summary>
        private static Dictionary<string, XmlSerializer> serializers = new Dictionary<string, XmlSerializer>();

        /// <summary>
        /// Maps Reply's data member to an element called dataName whose content is typed as
        /// dataType, so XmlSerializer knows the concrete type behind the object field.
        /// </summary>
        internal static XmlAttributeOverrides getAttrOverride(Type type, string dataName)
        {
            XmlAttributes attrs1 = new XmlAttributes();
            XmlElementAttribute attr1 = new XmlElementAttribute();
            attr1.ElementName = dataName;
            attr1.Type = type;
            attrs1.XmlElements.Add(attr1);
            XmlAttributeOverrides overrides = new XmlAttributeOverrides();
            overrides.Add(typeof(Reply), "data", attrs1);
            return overrides;
        }


        internal static string SerializeReply(Reply reply, Type dataType, string dataName)
        {
            // The serializer writes UTF-8, with no byte order mark.
            return SerializeReply(reply, dataType, dataName, Encoding.UTF8);
        }

        internal static string SerializeReply(Reply reply, Type dataType, string dataName, Encoding enc)
        {
            XmlSerializer serializer = getTypeSerializer(dataType, dataName);
            MemoryStream memStream = new MemoryStream();
            serializer.Serialize(memStream, reply);
            // GetBuffer returns the stream's internal buffer, which can be longer than the written
            // data, so only Length bytes are decoded; decoding with an encoding other than the one
            // written garbles non-ASCII text.
            return enc.GetString(memStream.GetBuffer(), 0, (int)memStream.Length);
        }

        /// <summary>
        /// used for serialization, do not mamodify !!!
        /// </summary>
        public static XmlSerializer getTypeSerializer(Type dataType, string dataName)
        {
            XmlSerializer s;
            // The lookup uses dataName alone, so a later call with the same dataName but a
            // different dataType, or a null one, gets the serializer built by the first call.
            if (serializers.TryGetValue(dataName, out s))
                return s;

            if (dataType != null)
            {
                XmlAttributeOverrides overrides = getAttrOverride(dataType, dataName);
                s = new XmlSerializer(typeof(Reply), overrides);
            }
            else
                s = new XmlSerializer(typeof(Reply));
            serializers.Add(dataName, s);
            return s;
        }

        internal static object Deserialze(string inputXML, Type type)
        {
            XmlSerializer s;
            // Deserializers share the dictionary with reply serializers, so a dataName equal to a
            // type's full name maps to the same entry.
            if (!serializers.TryGetValue(type.FullName, out s))
            {
                s = new XmlSerializer(type);
                serializers.Add(type.FullName, s);
            }

            // The text is turned into UTF-8 bytes in a read-only stream before deserializing.
            MemoryStream memStream = new MemoryStream(Encoding.UTF8.GetBytes(inputXML), false);
            return s.Deserialize(memStream);
        }


    }
}
