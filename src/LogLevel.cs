namespace SeldaNex
{
    /// <summary>
    /// How much Log writes; its first member turns logging off.
    /// </summary>
    enum LogLevel
    {
        None
    }
}
