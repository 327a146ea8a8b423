using System.Collections.Generic;
using System.Text;

namespace zaldarel.Stream
{
    /// <summary>
    /// IStringReader over a string, a char sequence or a stream. After the input has run out
    /// Current is '\0'.
    /// </summary>
    public abstract class StringReader : IStringReader
    {
        private readonly IEnumerator<char> Source;
        private bool HasCurrent;
        private StringBuilder Recording;

        protected StringReader(IEnumerable<char> Source) => this.Source = Source.GetEnumerator();

        public char Current { get; private set; }

        public bool MoveNext()
        {
            if (HasCurrent) Recording?.Append(Current);
            HasCurrent = Source.MoveNext();
            Current = HasCurrent ? Source.Current : '\0';
            return HasCurrent;
        }

        public void Record() => Recording = new StringBuilder();

        /// <summary>
        /// Reading the capture also ends it.
        /// </summary>
        public string Recorded
        {
            get
            {
                var recorded = Recording?.ToString() ?? "";
                Recording = null;
                return recorded;
            }
        }

        public class FromString : StringReader
        {
            public FromString(string s) : base(s) { }
        }

        public class FromEnumerator : StringReader
        {
            public FromEnumerator(IEnumerable<char> enumerable) : base(enumerable) { }
        }

        /// <summary>
        /// Decodes the stream as UTF-8 (or as its byte order mark says).
        /// </summary>
        public class FromStream : StringReader
        {
            public FromStream(System.IO.Stream stream) : base(Chars(new System.IO.StreamReader(stream))) { }

            private static IEnumerable<char> Chars(System.IO.TextReader reader)
            {
                for (var c = reader.Read(); c >= 0; c = reader.Read())
                    yield return (char)c;
            }
        }
    }
}
