using System.Collections.Generic;

namespace SeldaNex
{
    /// <summary>
    /// The entries that loaded assemblies define under one full name: a namespace can be added by
    /// many types and assemblies, and a type name by every assembly that defines it. Namespaces
    /// are kept before types, each kind in the order it was added.
    /// </summary>
    class ObjectPropertiesCollection
    {
        private List<ObjectProperties> list = new List<ObjectProperties>();

        internal ObjectPropertiesCollection(string fullName)
        {
            FullName = fullName;
        }

        internal string FullName { get; private set; }

        internal ObjectProperties this[int index]
        {
            get { return list[index]; }
        }

        internal int Count
        {
            get { return list.Count; }
        }

        /// <summary>
        /// A name is valid unless more than one loaded assembly defines it as a type.
        /// </summary>
        internal bool isValid
        {
            get { return list.FindAll(op => op is TypeProperties).Count <= 1; }
        }

        internal void Add(ObjectProperties op)
        {
            int i = list.FindIndex(other => other.CompareTo(op) > 0);
            list.Insert(i < 0 ? list.Count : i, op);
        }

        /// <summary>
        /// Removes the entries of one assembly.
        /// </summary>
        internal void RemoveAll(AssemblyProperty assemblyProperty)
        {
            list.RemoveAll(op => op.AssemblyProperty == assemblyProperty);
        }

        /// <summary>
        /// The entries as text, separated by semicolons.
        /// </summary>
        internal string Describe()
        {
            return string.Join("; ", list.ConvertAll(op => op.ToString()).ToArray());
        }

        public override string ToString()
        {
            return FullName;
        }
    }
}
