namespace zaldarel.Stream
{
    public static class StringWriter
    {
        /// <summary>
        /// IStringWriter onto a StreamWriter, or, given null, into memory where Value holds the
        /// text.
        /// </summary>
        public class ToStream : IStringWriter
        {
            private readonly System.IO.TextWriter Writer;

            public ToStream(System.IO.StreamWriter s) => Writer = (System.IO.TextWriter)s ?? new System.IO.StringWriter();

            public void Write(char value) => Writer.Write(value);
            public void Write(string value) => Writer.Write(value);
            public string Value => (Writer as System.IO.StringWriter)?.ToString();
        }
    }
}
