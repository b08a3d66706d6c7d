using System.Collections.Generic;
using System.Reflection;

namespace SeldaNex
{
    /// <summary>
    /// A loaded assembly and the nodes of the types tree that hold its entries.
    /// </summary>
    class AssemblyProperty
    {
        /// <summary>
        /// The nodes that hold this assembly's entries, each once.
        /// </summary>
        private List<Node<ObjectPropertiesCollection>> nodes = new List<Node<ObjectPropertiesCollection>>();

        internal AssemblyProperty(Assembly assembly, AssemblyName assemblyName)
        {
            Assembly = assembly;
            AssemblyName = assemblyName;
        }

        internal Assembly Assembly { get; private set; }

        internal AssemblyName AssemblyName { get; private set; }

        internal void addNode(Node<ObjectPropertiesCollection> node)
        {
            if (!nodes.Contains(node))
                nodes.Add(node);
        }

        /// <summary>
        /// Takes this assembly's entries out of its nodes and drops from the tree the nodes left
        /// with nothing.
        /// </summary>
        internal void removeAllNodes()
        {
            foreach (Node<ObjectPropertiesCollection> node in nodes)
            {
                node.Data.RemoveAll(this);
            }
            foreach (Node<ObjectPropertiesCollection> node in nodes)
            {
                prune(node);
            }
            nodes.Clear();
        }

        /// <summary>
        /// Drops an empty node once its empty children are dropped. A namespace that still holds
        /// what another assembly defines stays, as a namespace of that assembly.
        /// </summary>
        private static void prune(Node<ObjectPropertiesCollection> node)
        {
            if (node.Data.Count > 0)
                return;
            foreach (Node<ObjectPropertiesCollection> child in node.Children.ToArray())
            {
                prune(child);
            }
            if (node.HasChildren)
            {
                AssemblyProperty other = node.GetChildrenData()[0][0].AssemblyProperty;
                node.Data.Add(new NamespaceProperties(node.Data.FullName, other));
                other.addNode(node);
            }
            else
            {
                node.Remove();
            }
        }
    }
}
