using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace SeldaNex
{
    /// <summary>
    /// The namespaces and types of the loaded assemblies, one node per full name, each found by
    /// the hash code of its full name. The root is the empty name and holds the namespace "".
    /// </summary>
    class TypesTree
    {
        private Dictionary<int, Node<ObjectPropertiesCollection>> nodes = new Dictionary<int, Node<ObjectPropertiesCollection>>();

        private Node<ObjectPropertiesCollection> root;

        internal TypesTree()
        {
            ObjectPropertiesCollection rootData = new ObjectPropertiesCollection("");
            rootData.Add(new NamespaceProperties("", null));
            root = new Node<ObjectPropertiesCollection>("".GetHashCode(), rootData, null, nodes);
        }

        /// <summary>
        /// The node of the full name whose hash code is key, or null.
        /// </summary>
        internal Node<ObjectPropertiesCollection> GetNode(int key)
        {
            Node<ObjectPropertiesCollection> node;
            nodes.TryGetValue(key, out node);
            return node;
        }

        /// <summary>
        /// Adds op to the node of its full name, which is made under parentNode when there is none
        /// yet, and returns that node.
        /// </summary>
        internal Node<ObjectPropertiesCollection> Add(Node<ObjectPropertiesCollection> parentNode, ObjectProperties op)
        {
            Node<ObjectPropertiesCollection> node = GetNode(op.getKey());
            if (node == null)
            {
                node = parentNode.AddChild(op.getKey(), new ObjectPropertiesCollection(op.FullName));
            }
            node.Data.Add(op);
            return node;
        }

        /// <summary>
        /// False when the node's name is a type of more than one loaded assembly.
        /// </summary>
        internal bool isValid(Node<ObjectPropertiesCollection> node)
        {
            return node.Data.isValid;
        }

        /// <summary>
        /// The tree as XML: each node an element inside its parent's element.
        /// </summary>
        internal string getTypesTreeXML()
        {
            XmlDocument document = new XmlDocument();
            addNodeXML(document, document, root);
            StringWriter writer = new StringWriter();
            XmlTextWriter xmlWriter = new XmlTextWriter(writer);
            xmlWriter.Formatting = Formatting.Indented;
            document.WriteTo(xmlWriter);
            return writer.ToString();
        }

        private static void addNodeXML(XmlDocument document, XmlNode parent, Node<ObjectPropertiesCollection> node)
        {
            XmlElement element = document.CreateElement("Node");
            element.SetAttribute("name", node.Data.FullName);
            element.SetAttribute("data", node.Data.Describe());
            parent.AppendChild(element);
            foreach (Node<ObjectPropertiesCollection> child in node.Children)
            {
                addNodeXML(document, element, child);
            }
        }
    }
}
