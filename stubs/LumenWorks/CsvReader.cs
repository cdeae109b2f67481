// Stands in for LumenWorks.Framework.IO.Csv.CsvReader (LumenWorksCsvReader), which no registry here
// serves. Only the members the SellaLor SDK calls: a forward-only CSV reader with quoted fields,
// doubled quotes, a chosen delimiter, multiline quoted fields, empty-line skipping and the
// missing-field action.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace LumenWorks.Framework.IO.Csv
{
    /// <summary>
    /// This stub has only two actions; LumenWorks also offers ReplaceByEmpty.
    /// </summary>
    public enum MissingFieldAction
    {
        ParseError,
        ReplaceByNull
    }

    public class CsvReader : IDisposable
    {
        private TextReader _reader;
        private readonly bool _hasHeaders;
        private readonly char _delimiter;
        private bool _initialized;
        private int _fieldCount;
        private List<string> _pending;
        private string[] _current;

        public CsvReader(TextReader reader, bool hasHeaders) : this(reader, hasHeaders, ',')
        {
        }

        public CsvReader(TextReader reader, bool hasHeaders, char delimiter)
        {
            _reader = reader ?? throw new ArgumentNullException(nameof(reader));
            _hasHeaders = hasHeaders;
            _delimiter = delimiter;
            SupportsMultiline = true;
            SkipEmptyLines = true;
            MissingFieldAction = MissingFieldAction.ParseError;
        }

        public bool SupportsMultiline { get; set; }
        public bool SkipEmptyLines { get; set; }
        public MissingFieldAction MissingFieldAction { get; set; }

        /// <summary>Number of fields of the first record (the header row when hasHeaders).</summary>
        public int FieldCount
        {
            get
            {
                EnsureInitialized();
                return _fieldCount;
            }
        }

        public bool ReadNextRecord()
        {
            EnsureInitialized();
            var record = _pending ?? ParseRecord();
            _pending = null;
            if (record == null)
            {
                _current = null;
                return false;
            }

            // Too many or too few fields throw InvalidDataException here. LumenWorks raises
            // MalformedCsvException instead, or MissingFieldCsvException for a short record,
            // through its parse-error handling.
            if (record.Count > _fieldCount || record.Count < _fieldCount && MissingFieldAction == MissingFieldAction.ParseError)
                throw new InvalidDataException(string.Format("A record has {0} fields where {1} are expected.", record.Count, _fieldCount));
            while (record.Count < _fieldCount)
                record.Add(null);

            _current = record.ToArray();
            return true;
        }

        public void CopyCurrentRecordTo(string[] array)
        {
            if (_current == null)
                throw new InvalidOperationException("No current record.");
            if (array.Length < _current.Length)
                throw new ArgumentException("The array is shorter than the record.", nameof(array));
            Array.Copy(_current, array, _current.Length);
        }

        private void EnsureInitialized()
        {
            if (_initialized) return;
            _initialized = true;
            var first = ParseRecord();
            _fieldCount = first == null ? 0 : first.Count;
            if (!_hasHeaders) _pending = first;
        }

        /// <summary>Reads one record; null at the end of the input.</summary>
        private List<string> ParseRecord()
        {
            // No character marks a comment line in this stub, so a line starting with '#' is read
            // as data; LumenWorks skips such lines by default.
            if (SkipEmptyLines)
            {
                while (_reader.Peek() == '\r' || _reader.Peek() == '\n')
                    _reader.Read();
            }
            if (_reader.Peek() == -1) return null;

            var fields = new List<string>();
            var value = new StringBuilder();
            var quoted = false;
            while (true)
            {
                int c = _reader.Read();
                if (c == '"' && !quoted && value.ToString().Trim().Length == 0)
                {
                    quoted = true;
                    value.Clear();
                    while (true)
                    {
                        int q = _reader.Read();
                        if (q == -1)
                            throw new InvalidDataException("A quoted field is not closed.");
                        if (q == '"')
                        {
                            if (_reader.Peek() != '"') break;
                            _reader.Read();
                        }
                        else if (!SupportsMultiline && (q == '\r' || q == '\n'))
                            throw new InvalidDataException("A quoted field spans lines but multiline is off.");
                        value.Append((char)q);
                    }
                }
                else if (c == _delimiter || c == '\r' || c == '\n' || c == -1)
                {
                    fields.Add(quoted ? value.ToString() : value.ToString().Trim(' ', '\t'));
                    value.Clear();
                    quoted = false;
                    if (c == _delimiter) continue;
                    if (c == '\r' && _reader.Peek() == '\n') _reader.Read();
                    return fields;
                }
                else if (!quoted)
                {
                    value.Append((char)c);
                }
            }
        }

        public void Dispose()
        {
            if (_reader != null)
            {
                _reader.Dispose();
                _reader = null;
            }
        }
    }
}
