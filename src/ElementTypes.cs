using System;
using System.Reflection;

namespace SeldaNex
{
    /// <summary>
    /// The kinds of elements that the services list and describe; used as flags in GetTypesList's
    /// filter. The members that stand for reflection members keep MemberTypes' values, since
    /// MemberTypes is cast to this type.
    /// </summary>
    [Flags]
    public enum ElementTypes
    {
        /// <summary>
        /// A constructor.
        /// </summary>
        Constructor = MemberTypes.Constructor,

        /// <summary>
        /// An event.
        /// </summary>
        Event = MemberTypes.Event,

        /// <summary>
        /// A field.
        /// </summary>
        Field = MemberTypes.Field,

        /// <summary>
        /// A method.
        /// </summary>
        Method = MemberTypes.Method,

        /// <summary>
        /// A property.
        /// </summary>
        Property = MemberTypes.Property,

        /// <summary>
        /// A type.
        /// </summary>
        TypeInfo = MemberTypes.TypeInfo,

        /// <summary>
        /// A nested type.
        /// </summary>
        NestedType = MemberTypes.NestedType,

        /// <summary>
        /// A namespace.
        /// </summary>
        Namespace = 0x100
    }
}
