namespace SeldaNex
{
    /// <summary>
    /// The result code of a reply.
    /// </summary>
    public enum ResultCode
    {
        /// <summary>
        /// The call succeeded.
        /// </summary>
        OK = 0,

        /// <summary>
        /// An unexpected exception; the description holds its message.
        /// </summary>
        EXCEPTION,

        /// <summary>
        /// The code did not compile.
        /// </summary>
        COMPILE_ERROR,

        /// <summary>
        /// The assembly could not be loaded.
        /// </summary>
        LOAD_FAILED,

        /// <summary>
        /// An assembly of that name is loaded already.
        /// </summary>
        ALREADY_LOADED,

        /// <summary>
        /// No loaded assembly has that name.
        /// </summary>
        ASSEMBLY_NOT_FOUND,

        /// <summary>
        /// No loaded type or namespace has that name.
        /// </summary>
        TYPE_NOT_FOUND,

        /// <summary>
        /// More than one loaded assembly defines the type.
        /// </summary>
        AMBIGIOUS_TYPE,

        /// <summary>
        /// The type has no member of that name.
        /// </summary>
        MEMBER_NOT_FOUND,

        /// <summary>
        /// The name does not stand for what the call needs.
        /// </summary>
        INVALID_TYPE,

        /// <summary>
        /// A static class has no constructor.
        /// </summary>
        NO_CONSTRUCTOR_FOR_STATIC_CLASS,

        /// <summary>
        /// An abstract class has no constructor that can be called.
        /// </summary>
        NO_CONSTRUCTOR_FOR_ABSTRACT_CLASS,

        /// <summary>
        /// No public constructor fits.
        /// </summary>
        NO_PUBLIC_CONSTRUCTOR,

        /// <summary>
        /// The member needs a signature and none was given.
        /// </summary>
        SIGNATURE_NOT_SUPPLIED,

        /// <summary>
        /// No overload fits the signature.
        /// </summary>
        NO_SIGNATURE_MATCH,

        /// <summary>
        /// More than one overload fits the signature equally well.
        /// </summary>
        AMBIGIOUS_SIGNATURE_MATCH,

        /// <summary>
        /// No code provider is configured for the language.
        /// </summary>
        PROVIDER_NOT_CONFIGURED
    }
}
