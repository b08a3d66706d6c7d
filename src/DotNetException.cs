using System;

namespace SeldaNex
{
    /// <summary>
    /// An exception that carries the result to reply with.
    /// </summary>
    public class DotNetException : Exception
    {
        /// <summary>
        /// The result to reply with.
        /// </summary>
        public Result Result { get; private set; }

        /// <summary>
        /// ctor
        /// </summary>
        public DotNetException(Result result)
            : base(result.description)
        {
            Result = result;
        }
    }
}
