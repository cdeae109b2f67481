// Stands in for Excel's interop query tables and sheet custom properties
// (Microsoft.Office.Interop.Excel): a "TEXT;<file>" query reads the delimited text file into the
// sheet's cells on Refresh; custom properties are name/value pairs kept with the sheet.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlTextParsingType
    {
        xlDelimited = 1
    }

    public enum XlTextQualifier
    {
        xlTextQualifierDoubleQuote = 1
    }

    public class QueryTables
    {
        public QueryTable Add(object Connection, Range Destination, object Sql = null) => new QueryTable(Connection, Destination);
    }

    public class QueryTable
    {
        internal QueryTable(object connection, Range destination)
        {
            Connection = connection;
            Destination = destination;
        }

        public object Connection { get; }

        public Range Destination { get; }

        public bool AdjustColumnWidth { get; set; } = true;

        public XlTextParsingType TextFileParseType { get; set; } = XlTextParsingType.xlDelimited;

        public XlTextQualifier TextFileTextQualifier { get; set; } = XlTextQualifier.xlTextQualifierDoubleQuote;

        public bool TextFileCommaDelimiter { get; set; }

        /// <summary>
        /// Reads the text file of a "TEXT;" connection into the cells from Destination on: one line a
        /// row, split at commas when TextFileCommaDelimiter is set; a field wrapped in double quotes
        /// (the only text qualifier) may hold delimiters, line breaks and doubled quotes. Each field is stored
        /// as typed input, except that a leading ' stays part of the text, as Excel's import keeps it.
        /// </summary>
        public bool Refresh(object BackgroundQuery = null)
        {
            string connection = Connection as string;
            if (connection == null || !connection.StartsWith("TEXT;", StringComparison.OrdinalIgnoreCase))
                throw new NotSupportedException("Only \"TEXT;<file>\" query tables can be read: " + Connection);

            string text;
            using (var reader = new StreamReader(connection.Substring(5), Encoding.UTF8, true))
                text = reader.ReadToEnd();

            const char qualifier = '"';
            Worksheet sheet = Destination.Worksheet;
            int row = 0, column = 0, lastColumn = 0;
            var field = new StringBuilder();
            bool quoted = false, lineStarted = false;
            for (int i = 0; i <= text.Length; i++)
            {
                bool end = i == text.Length;
                char ch = end ? '\n' : text[i];
                if (quoted && !end)
                {
                    if (ch != qualifier)
                        field.Append(ch);
                    else if (i + 1 < text.Length && text[i + 1] == qualifier)
                        field.Append(text[++i]);
                    else
                        quoted = false;
                }
                else if (ch == '\r' || ch == '\n')
                {
                    if (end && !lineStarted)
                        break;
                    if (ch == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                        i++;
                    sheet.SetValue(Destination.Row + row++, Destination.Column + column, Imported(field));
                    lastColumn = Math.Max(lastColumn, column);
                    field.Clear();
                    column = 0;
                    lineStarted = false;
                    continue;
                }
                else if (ch == ',' && TextFileCommaDelimiter)
                {
                    sheet.SetValue(Destination.Row + row, Destination.Column + column++, Imported(field));
                    field.Clear();
                }
                else if (ch == qualifier && field.Length == 0)
                    quoted = true;
                else
                    field.Append(ch);
                lineStarted |= !end;
            }

            sheet.OnChange(new Range(sheet, Destination.Row, Destination.Column, Destination.Row + Math.Max(row, 1) - 1, Destination.Column + lastColumn, Range.Kind.Cells));
            return true;
        }

        private static string Imported(StringBuilder field) => field.Length > 0 && field[0] == '\'' ? "'" + field : field.ToString();
    }

    public class CustomProperties : IEnumerable
    {
        private readonly List<CustomProperty> _properties = new List<CustomProperty>();

        public CustomProperty Add(string Name, object Value)
        {
            var property = new CustomProperty(this, Name, Value);
            _properties.Add(property);
            return property;
        }

        internal void Remove(CustomProperty property) => _properties.Remove(property);

        public IEnumerator GetEnumerator() => _properties.ToList().GetEnumerator();
    }

    public class CustomProperty
    {
        private readonly CustomProperties _owner;

        internal CustomProperty(CustomProperties owner, string name, object value)
        {
            _owner = owner;
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public dynamic Value { get; set; }

        public void Delete() => _owner.Remove(this);
    }
}
