namespace zaldarel.Stream
{
    /// <summary>
    /// Forward-only character source for the Json reader.
    /// </summary>
    public interface IStringReader
    {
        /// <summary>Steps to the next character; false when the input runs out.</summary>
        bool MoveNext();
        char Current { get; }
        /// <summary>Starts capturing the text from Current on.</summary>
        void Record();
        /// <summary>The text captured since Record, up to but not including Current.</summary>
        string Recorded { get; }
    }
}
