namespace SeldaNex
{
    /// <summary>
    /// The host's storage of a value; each member's value is the char that stands for it.
    /// </summary>
    public enum StorageAttr
    {
        /// <summary>
        /// Text of single-byte characters.
        /// </summary>
        Alpha = 'A',

        /// <summary>
        /// Text of Unicode characters.
        /// </summary>
        Unicode = 'U',

        /// <summary>
        /// A number.
        /// </summary>
        Numeric = 'N',

        /// <summary>
        /// A date.
        /// </summary>
        Date = 'D',

        /// <summary>
        /// A time of day.
        /// </summary>
        Time = 'T',

        /// <summary>
        /// True or false.
        /// </summary>
        Boolean = 'B',

        /// <summary>
        /// Binary data.
        /// </summary>
        Blob = 'O',

        /// <summary>
        /// A vector, described by its rank and the storage of its cells.
        /// </summary>
        BlobVector = 'V',

        /// <summary>
        /// A .NET object, described by its type's name.
        /// </summary>
        BlobDotNet = 'E'
    }
}
