namespace zaldarel.Stream
{
    /// <summary>
    /// Character sink for the Json writer. Value is the text written so far when the sink is in
    /// memory.
    /// </summary>
    public interface IStringWriter : IStreamWriter<char>
    {
        void Write(string value);
        string Value { get; }
    }
}
