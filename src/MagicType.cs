using System;
using System.Collections.Generic;

namespace SeldaNex
{
    /// <summary>
    /// The type of a host value: a simple storage, a vector or a .NET object. Decides what can be
    /// assigned to what, with a weight that is 0 for an exact fit and grows as the fit gets worse.
    /// </summary>
    abstract class MagicType
    {
        /// <summary>
        /// The weight of a fit to System.Object, the worst of the implicit fits.
        /// </summary>
        protected const int OBJECT_WEIGHT = 1000;

        /// <summary>
        /// The weight of a fit that only a cast allows.
        /// </summary>
        protected const int EXPLICIT_WEIGHT = 2000;

        /// <summary>
        /// The .NET numeric types in the order that a host number prefers them.
        /// </summary>
        protected static readonly Type[] NUMERIC_TYPES = { typeof(int), typeof(long), typeof(double), typeof(decimal),
            typeof(float), typeof(short), typeof(uint), typeof(ulong), typeof(ushort), typeof(byte), typeof(sbyte) };

        internal StorageAttr StorageAttr { get; private set; }

        /// <summary>
        /// A ref or out parameter, or a value that is passed by reference.
        /// </summary>
        internal bool byRef;

        protected MagicType(StorageAttr storageAttr, bool byRef)
        {
            StorageAttr = storageAttr;
            this.byRef = byRef;
        }

        /// <summary>
        /// Whether a value of source can be assigned to this; a by-ref target takes only a by-ref
        /// source.
        /// </summary>
        internal bool isAssignableFrom(MagicType source, bool isExplicit, out int weight)
        {
            weight = 0;
            if (byRef && !source.byRef)
                return false;
            return isValueAssignableFrom(source, isExplicit, out weight);
        }

        /// <summary>
        /// Whether a value of source can be assigned to this, by-ref aside.
        /// </summary>
        internal abstract bool isValueAssignableFrom(MagicType source, bool isExplicit, out int weight);

        /// <summary>
        /// The storage char of a .NET type.
        /// </summary>
        internal static char getMagicStorage(Type type)
        {
            StorageAttr storage = StorageAttr.BlobDotNet;
            if (type.IsEnum || Array.IndexOf(NUMERIC_TYPES, type) >= 0)
                storage = StorageAttr.Numeric;
            else if (type == typeof(string) || type == typeof(char))
                storage = StorageAttr.Unicode;
            else if (type == typeof(bool))
                storage = StorageAttr.Boolean;
            else if (type == typeof(DateTime))
                storage = StorageAttr.Date;
            else if (type == typeof(TimeSpan))
                storage = StorageAttr.Time;
            else if (type.IsArray)
                storage = StorageAttr.BlobVector;
            return (char)storage;
        }

        /// <summary>
        /// The picture that shows a value of a .NET type: for a number the digits that its range
        /// needs and its decimals, for text a width, for dates and times a mask; empty for others.
        /// </summary>
        internal static string getPicture(Type type)
        {
            if (type.IsEnum)
                type = Enum.GetUnderlyingType(type);
            if (type == typeof(float))
                return "39.7";
            if (type == typeof(double))
                return "309.15";
            if (type == typeof(decimal))
                return "29.28";
            if (Array.IndexOf(NUMERIC_TYPES, type) >= 0)
                return type.GetField("MaxValue").GetValue(null).ToString().Length.ToString();
            if (type == typeof(string))
                return "255";
            if (type == typeof(char))
                return "1";
            if (type == typeof(DateTime))
                return "DD/MM/YYYY";
            if (type == typeof(TimeSpan))
                return "HH:MM:SS";
            return "";
        }
    }

    /// <summary>
    /// A .NET type.
    /// </summary>
    class DotNetType : MagicType
    {
        /// <summary>
        /// C#'s implicit numeric conversions: for each type, the types it widens to, the nearest
        /// first.
        /// </summary>
        private static readonly Dictionary<Type, Type[]> WIDENINGS = new Dictionary<Type, Type[]>
        {
            { typeof(sbyte), new[] { typeof(short), typeof(int), typeof(long), typeof(float), typeof(double), typeof(decimal) } },
            { typeof(byte), new[] { typeof(short), typeof(ushort), typeof(int), typeof(uint), typeof(long), typeof(ulong), typeof(float), typeof(double), typeof(decimal) } },
            { typeof(short), new[] { typeof(int), typeof(long), typeof(float), typeof(double), typeof(decimal) } },
            { typeof(ushort), new[] { typeof(int), typeof(uint), typeof(long), typeof(ulong), typeof(float), typeof(double), typeof(decimal) } },
            { typeof(int), new[] { typeof(long), typeof(float), typeof(double), typeof(decimal) } },
            { typeof(uint), new[] { typeof(long), typeof(ulong), typeof(float), typeof(double), typeof(decimal) } },
            { typeof(long), new[] { typeof(float), typeof(double), typeof(decimal) } },
            { typeof(ulong), new[] { typeof(float), typeof(double), typeof(decimal) } },
            { typeof(char), new[] { typeof(ushort), typeof(int), typeof(uint), typeof(long), typeof(ulong), typeof(float), typeof(double), typeof(decimal) } },
            { typeof(float), new[] { typeof(double) } }
        };

        internal Type type;

        internal DotNetType(Type type, bool byRef)
            : base(StorageAttr.BlobDotNet, byRef)
        {
            this.type = type;
        }

        internal override bool isValueAssignableFrom(MagicType source, bool isExplicit, out int weight)
        {
            weight = 0;
            if (source is DotNetType)
                return isAssignableFromType(((DotNetType)source).type, isExplicit, out weight);
            if (type == typeof(object))
            {
                weight = OBJECT_WEIGHT;
                return true;
            }
            if (source is VectorType)
            {
                VectorType vector = (VectorType)source;
                return type.IsArray && type.GetArrayRank() == vector.rank &&
                    new DotNetType(type.GetElementType(), false).isValueAssignableFrom(vector.cellType, isExplicit, out weight);
            }
            switch (source.StorageAttr)
            {
                case StorageAttr.Numeric:
                    weight = Array.IndexOf(NUMERIC_TYPES, type);
                    return weight >= 0;
                case StorageAttr.Alpha:
                case StorageAttr.Unicode:
                    weight = type == typeof(char) ? 1 : 0;
                    return type == typeof(string) || type == typeof(char);
                case StorageAttr.Boolean:
                    return type == typeof(bool);
                case StorageAttr.Date:
                    return type == typeof(DateTime);
                case StorageAttr.Time:
                    return type == typeof(TimeSpan);
                case StorageAttr.Blob:
                    return type == typeof(byte[]);
            }
            return false;
        }

        /// <summary>
        /// The same type fits with 0, a widening by its place in WIDENINGS, a base class by its
        /// distance, an interface past every base class, System.Object last; with isExplicit also
        /// a narrowing between numbers and a cast to a type that derives from the source.
        /// </summary>
        private bool isAssignableFromType(Type source, bool isExplicit, out int weight)
        {
            weight = 0;
            if (type == source)
                return true;
            if (type == typeof(object))
            {
                weight = OBJECT_WEIGHT;
                return true;
            }
            Type[] widenings;
            if (WIDENINGS.TryGetValue(source, out widenings) && Array.IndexOf(widenings, type) >= 0)
            {
                weight = Array.IndexOf(widenings, type) + 1;
                return true;
            }
            if (type.IsAssignableFrom(source))
            {
                for (Type ancestor = source; ancestor != null && ancestor != type; ancestor = ancestor.BaseType)
                {
                    weight++;
                }
                return true;
            }
            weight = EXPLICIT_WEIGHT;
            return isExplicit && ((Array.IndexOf(NUMERIC_TYPES, type) >= 0 && Array.IndexOf(NUMERIC_TYPES, source) >= 0) ||
                source.IsAssignableFrom(type));
        }
    }

    /// <summary>
    /// A simple storage of the host.
    /// </summary>
    class SimpleMagicType : MagicType
    {
        internal SimpleMagicType(StorageAttr storageAttr, bool byRef)
            : base(storageAttr, byRef)
        {
        }

        /// <summary>
        /// The same storage fits, a .NET type by the storage of its type; alpha and unicode take
        /// each other.
        /// </summary>
        internal override bool isValueAssignableFrom(MagicType source, bool isExplicit, out int weight)
        {
            StorageAttr sourceStorage = source.StorageAttr;
            if (source is DotNetType)
                sourceStorage = (StorageAttr)getMagicStorage(((DotNetType)source).type);
            weight = sourceStorage == StorageAttr ? 0 : 1;
            return sourceStorage == StorageAttr || (isText(sourceStorage) && isText(StorageAttr));
        }

        private static bool isText(StorageAttr storage)
        {
            return storage == StorageAttr.Alpha || storage == StorageAttr.Unicode;
        }
    }

    /// <summary>
    /// A vector of the host.
    /// </summary>
    class VectorType : MagicType
    {
        internal int rank;

        internal MagicType cellType;

        internal VectorType(int rank, MagicType cellType, bool byRef)
            : base(StorageAttr.BlobVector, byRef)
        {
            this.rank = rank;
            this.cellType = cellType;
        }

        /// <summary>
        /// A vector or a .NET array of the same rank whose cells fit the cells of this.
        /// </summary>
        internal override bool isValueAssignableFrom(MagicType source, bool isExplicit, out int weight)
        {
            weight = 0;
            if (source is VectorType)
                return ((VectorType)source).rank == rank && cellType.isValueAssignableFrom(((VectorType)source).cellType, isExplicit, out weight);
            Type type = source is DotNetType ? ((DotNetType)source).type : null;
            return type != null && type.IsArray && type.GetArrayRank() == rank &&
                cellType.isValueAssignableFrom(new DotNetType(type.GetElementType(), false), isExplicit, out weight);
        }
    }
}
