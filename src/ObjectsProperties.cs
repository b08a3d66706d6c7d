/*
 * Models reflected namespaces and types as nodes of a tree whose links are derived purely from
 * dotted full names. ObjectProperties keeps the full name and owning assembly, computes the
 * parent's full name from the name itself, converts a node to the serializable ElementInfo or
 * ElementDetailedInfo, and orders nodes by a per-subclass index. NamespaceProperties and
 * TypeProperties supply the short name, element type, type description and that index.
 */
using System;

namespace SeldaNex
{
    abstract class ObjectProperties : IComparable<ObjectProperties>
    {
        #region properties
        internal string FullName { get; private set; }
        internal string Name { get; set; }
       
        internal AssemblyProperty AssemblyProperty { get; private set; }
        internal ElementTypes ElementType { get; set; }
        #endregion

        #region ctors
        protected ObjectProperties(string FullName, AssemblyProperty assemblyProperty)
        {
            AssemblyProperty = assemblyProperty;
            this.FullName = FullName;
        }
        #endregion

        #region methods

        /// <summary>
        /// The parent's full name, boxed, so a node can be grouped under the node whose FullName
        /// equals it.
        /// </summary>
        internal object ParentKey
        {
            get
            {
                return ParentFullName;
            }
        }

        internal virtual string ParentFullName
        {
            get
            {
                // "A.B.C" gives "A.B"; a name with no dot gives "", so every top-level node shares
                // the empty parent.
                int i = FullName.LastIndexOf('.');
                if (i < 0)
                    return "";
                return FullName.Substring(0, i);
            }
        }

        internal virtual ElementInfo ToElementInfo()
        {
            return new ElementInfo(Name, ElementType);
        }

        internal virtual ElementDetailedInfo ToElementDetailedInfo()
        {
            return new ElementDetailedInfo(Name, ElementType, FullName);
        }

        #endregion

        #region IReflectableData Members

        /// <summary>
        /// Equal full names always give equal keys, but different names can collide.
        /// </summary>
        public int getKey()
        {
            return FullName.GetHashCode();
        }

        public override string ToString()
        {
            return getTypeDescr() + " " + FullName;
        }

        #endregion

        #region IComparable<IReflectableData> Members

        public int CompareTo(ObjectProperties other)
        {
            // Higher index sorts first: a namespace (1) against a type (0) gives 0 - 1 = -1, so
            // namespaces come before types; two nodes of the same kind compare equal.
            return other.getCompareIdx() - getCompareIdx();
        }

        protected abstract int getCompareIdx();

        #endregion

        internal abstract string getTypeDescr();

    }


    

    class NamespaceProperties : ObjectProperties
    {
        internal NamespaceProperties(string FullName, AssemblyProperty assemblyProperty)
            : base(FullName, assemblyProperty)
        {
            // The short name is the last dotted segment: "System.Collections" gives "Collections".
            int index = FullName.LastIndexOf('.');
            if (index < 0)
                Name = FullName;
            else
                Name = FullName.Substring(index + 1);
            ElementType = ElementTypes.Namespace;
        }

        protected override int getCompareIdx()
        {
            return 1;
        }

        #region IReflectableData Members

        internal override string getTypeDescr()
        {
            return "Namespace";
        }

        #endregion

    }

    class TypeProperties : ObjectProperties
    {
        #region properties
        internal System.Type Type { get; private set; }
        #endregion

        #region ctors

        internal TypeProperties(string FullName, AssemblyProperty assemblyProperty, Type Type, string Name)
            : base(FullName, assemblyProperty)
        {
            this.Type = Type;
            this.Name = Name;
            // The numeric MemberTypes value (TypeInfo or NestedType) is reinterpreted as an
            // ElementTypes value.
            ElementType = (ElementTypes)Type.MemberType; 
        }

        internal override string ParentFullName
        {
            get
            {
                // Nested types are separated by '+': "Ns.Outer+Inner+Deep" gives "Ns.Outer+Inner",
                // while "Ns.Outer" has no '+' and falls back to the dot rule, giving "Ns".
                int i = FullName.LastIndexOf('+');
                if (i < 0)
                    return base.ParentFullName;
                return FullName.Substring(0, i);
            }
        }
        #endregion

        protected override int getCompareIdx()
        {
            return 0;
        }

        /// <summary>
        /// Built from the Type itself so the enum, interface and value-type flags get filled in.
        /// </summary>
        internal override ElementInfo ToElementInfo()
        {
            return new ElementInfo(Type);
        }

        internal override ElementDetailedInfo ToElementDetailedInfo()
        {
            return new ElementDetailedInfo(Type);
        }

        #region IReflectableData Members

        internal override string getTypeDescr()
        {
            // Enums are value types too, so Enum must be tested before Valuetype; a type matching
            // none of the checks gets an empty description.
            if (Type.IsInterface)
                return "Interface";
            if (Type.IsEnum)
                return "Enum";
            if (Type.IsClass)
                return "Class";
            if (Type.IsValueType)
                return "Valuetype";
            return "";
        }

        #endregion

    }
}
