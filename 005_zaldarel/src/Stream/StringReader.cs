using System.Collections.Generic;
using System.Text;

namespace zaldarel.Stream
{
    /// <summary>
    /// IStringReader over a string, a char sequence or a stream. MoveNext answers false when the
    /// input runs out; reading on after that (Current or MoveNext) throws EndOfStreamException, so
    /// a reader waiting for a closing character of truncated input fails instead of looping.
    /// </summary>
    public abstract class StringReader : IStringReader
    {
        private readonly IEnumerator<char> Source;
        private bool HasCurrent;
        private bool Ended;
        private char current;
        private StringBuilder Recording;

        protected StringReader(IEnumerable<char> Source) => this.Source = Source.GetEnumerator();

        public char Current => Ended ? throw PastTheEnd() : current;

        public bool MoveNext()
        {
            if (Ended) throw PastTheEnd();
            if (HasCurrent) Recording?.Append(current);
            HasCurrent = Source.MoveNext();
            Ended = !HasCurrent;
            if (HasCurrent) current = Source.Current;
            return HasCurrent;
        }

        private static System.IO.EndOfStreamException PastTheEnd() => new System.IO.EndOfStreamException("The input ended before the value did.");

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
