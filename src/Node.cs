using System.Collections.Generic;

namespace SeldaNex
{
    /// <summary>
    /// A node of a tree whose nodes are also found by key in an index that the tree keeps.
    /// </summary>
    class Node<T>
    {
        /// <summary>
        /// What the node holds.
        /// </summary>
        internal T Data { get; private set; }

        /// <summary>
        /// The node's key in the tree's index.
        /// </summary>
        internal int Key { get; private set; }

        internal Node<T> Parent { get; private set; }

        private List<Node<T>> children = new List<Node<T>>();

        /// <summary>
        /// The tree's index of its nodes by key, shared by all of its nodes.
        /// </summary>
        private Dictionary<int, Node<T>> index;

        internal Node(int key, T data, Node<T> parent, Dictionary<int, Node<T>> index)
        {
            Key = key;
            Data = data;
            Parent = parent;
            this.index = index;
            index.Add(key, this);
        }

        internal bool HasChildren
        {
            get { return children.Count > 0; }
        }

        internal List<Node<T>> Children
        {
            get { return children; }
        }

        /// <summary>
        /// Adds a child that holds data under key.
        /// </summary>
        internal Node<T> AddChild(int key, T data)
        {
            Node<T> child = new Node<T>(key, data, this, index);
            children.Add(child);
            return child;
        }

        /// <summary>
        /// Takes the node out of its parent and out of the index.
        /// </summary>
        internal void Remove()
        {
            if (Parent != null)
                Parent.children.Remove(this);
            index.Remove(Key);
        }

        /// <summary>
        /// The data of the node's children.
        /// </summary>
        internal List<T> GetChildrenData()
        {
            return children.ConvertAll(child => child.Data);
        }
    }
}
