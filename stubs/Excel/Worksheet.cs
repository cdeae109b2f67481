// Stands in for Excel's interop Worksheet (Microsoft.Office.Interop.Excel): a sheet whose cells are
// kept in memory. Values are stored as Excel stores them: numbers as doubles, text as typed input
// (text that reads as a number becomes a double, TRUE/FALSE a boolean, empty text no value);
// other objects are refused, as Excel's interop refuses them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    public class Worksheet
    {
        internal const int MaxRows = 1048576;
        internal const int MaxColumns = 16384;

        // row -> column -> value; only cells holding a value are kept.
        private readonly Dictionary<int, Dictionary<int, object>> _values = new Dictionary<int, Dictionary<int, object>>();
        private readonly Dictionary<long, object> _interior = new Dictionary<long, object>();
        private string _name;

        internal Worksheet(Workbook book, string name)
        {
            Parent = book;
            _name = name;
        }

        public Workbook Parent { get; }

        public string Name
        {
            get => _name;
            set
            {
                if (string.IsNullOrEmpty(value) || value.Length > 31 || value.IndexOfAny(@":\/?*[]".ToCharArray()) >= 0 || Parent.Sheets.NameTaken(value, this))
                    throw new COMException("That name is already taken or is not a valid sheet name: " + value);
                _name = value;
            }
        }

        public Range Cells => new Range(this, 1, 1, MaxRows, MaxColumns, Range.Kind.Cells);

        public Range Columns => new Range(this, 1, 1, MaxRows, MaxColumns, Range.Kind.Columns);

        /// <summary>The smallest block holding every value; A1 when the sheet is empty.</summary>
        public Range UsedRange
        {
            get
            {
                lock (_values)
                {
                    var rows = _values.Where(r => r.Value.Count > 0).ToList();
                    if (rows.Count == 0)
                        return new Range(this, 1, 1, 1, 1, Range.Kind.Cells);
                    return new Range(this, rows.Min(r => r.Key), rows.Min(r => r.Value.Keys.Min()),
                        rows.Max(r => r.Key), rows.Max(r => r.Value.Keys.Max()), Range.Kind.Cells);
                }
            }
        }

        public QueryTables QueryTables { get; } = new QueryTables();

        public CustomProperties CustomProperties { get; } = new CustomProperties();

        /// <summary>Raised after cells of this sheet were written, by the add-in, a query table or the user.</summary>
        public event DocEvents_ChangeEventHandler Change;

        public void Activate()
        {
            Parent.ActiveSheet = this;
        }

        internal object GetValue(int row, int column)
        {
            lock (_values)
                return _values.TryGetValue(row, out var cells) && cells.TryGetValue(column, out var value) ? value : null;
        }

        internal void SetValue(int row, int column, object value)
        {
            switch (value)
            {
                case string text:
                    value = Typed(text);
                    break;
                case null:
                case bool _:
                case DateTime _:
                    break;
                case IConvertible number:
                    value = number.ToDouble(CultureInfo.InvariantCulture);
                    break;
                default:
                    throw new ArgumentException("A cell cannot hold a " + value.GetType().Name + ".");
            }
            lock (_values)
            {
                if (!_values.TryGetValue(row, out var cells))
                    _values[row] = cells = new Dictionary<int, object>();
                if (value == null)
                    cells.Remove(column);
                else
                    cells[column] = value;
            }
        }

        internal int CountValues(int row1, int column1, int row2, int column2)
        {
            lock (_values)
                return _values.Where(r => r.Key >= row1 && r.Key <= row2)
                    .Sum(r => r.Value.Keys.Count(c => c >= column1 && c <= column2));
        }

        internal object GetInterior(int row, int column)
        {
            lock (_interior)
                return _interior.TryGetValue((long)row * MaxColumns + column, out var color) ? color : null;
        }

        internal void SetInterior(int row, int column, object color)
        {
            lock (_interior)
                _interior[(long)row * MaxColumns + column] = color;
        }

        internal void OnChange(Range target)
        {
            Change?.Invoke(target);
        }

        /// <summary>What a typed entry becomes: a leading ' keeps text, else numbers and TRUE/FALSE convert.</summary>
        private static object Typed(string text)
        {
            if (text.Length == 0)
                return null;
            if (text[0] == '\'')
                return text.Substring(1);
            if (text.Equals("TRUE", StringComparison.OrdinalIgnoreCase) || text.Equals("FALSE", StringComparison.OrdinalIgnoreCase))
                return text.Length == 4;
            if (text.Trim().Length > 0 && double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out double number))
                return number;
            return text;
        }
    }
}
