namespace DBM.Services.Online
{
    /// <summary>
    /// Keys of the content of a DBM event.
    /// </summary>
    public enum DBMEventContentCode : byte
    {
        /// <summary>
        /// These byte values are keys in an event's Data table, so every client must use the same
        /// numbers.
        /// </summary>
        Unknown, // = 0
        EventOrderIndex, // = 1
        Content, // = 2
    }
}
