/*
 * Writes CSV rows to a stream or file, one line per WriteRecord call. It reuses one StringBuilder
 * between calls, so calls on the same instance must not overlap across threads.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace SellaLor.Utils
{
    public class CsvWriter : StreamWriter
    {
        private readonly StringBuilder _builder = new StringBuilder();

        public CsvWriter(Stream stream) : base(stream) { }

        public CsvWriter(Stream stream, Encoding encoding) : base(stream, encoding) { }

        public CsvWriter(string filename) : base(filename) { }

        public CsvWriter(string filename, bool append) : base(filename, append) { }

        public CsvWriter(string filename, bool append, Encoding encoding) : base(filename, append, encoding) { }

        /// <summary>
        /// Quotes every field. Null becomes an empty quoted field, and embedded quotes are doubled,
        /// so a"b is written as "a""b". The return value is the character count of the line without
        /// its terminator, not the number of bytes written.
        /// </summary>
        public long WriteRecord(IEnumerable<object> row)
        {
            _builder.Clear();

            var first = true;
            foreach (var field in row)
            {
                string str = field?.ToString();
                if (!first)
                {
                    _builder.Append(',');
                }

                // Fields without a quote or comma still get quotes. This branch differs from the
                // other only in doubling the quotes.
                if (str != null && str.IndexOfAny(new[] {'"', ','}) != -1)
                {
                    _builder.AppendFormat("\"{0}\"", str.Replace("\"", "\"\""));
                }
                else
                {
                    _builder.AppendFormat("\"{0}\"", str);
                }

                first = false;
            }

            WriteLine(_builder.ToString());
            return _builder.Length;
        }
    }
}
