// Stands in for Excel's interop Range (Microsoft.Office.Interop.Excel): a block of cells of an
// in-memory worksheet, read and written as Excel's interop does (1-based, object[,] for blocks).
using System;
using System.Collections;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// Holds the Range property (`cells.Range["A1", missing]`): a C# class cannot hold a member named
    /// after itself, so Range gets it from here.
    /// </summary>
    public abstract class RangeAddressing
    {
        public RangeIndexer Range => new RangeIndexer((Range)this);
    }

    public class RangeIndexer
    {
        private readonly Range _origin;

        internal RangeIndexer(Range origin)
        {
            _origin = origin;
        }

        /// <summary>"A1", "A1:C3" or a Range; with Cell2, the block spanning both. Relative to the range it was taken from.</summary>
        public Range this[object Cell1, object Cell2 = null]
        {
            get
            {
                Range first = Resolve(Cell1);
                Range last = Range.IsMissing(Cell2) ? first : Resolve(Cell2);
                return new Range(_origin.Worksheet, Math.Min(first.Row, last.Row), Math.Min(first.Column, last.Column),
                    Math.Max(first.LastRow, last.LastRow), Math.Max(first.LastColumn, last.LastColumn), Range.Kind.Cells);
            }
        }

        private Range Resolve(object cell)
        {
            if (cell is Range range)
                return range;
            Match m = Regex.Match(cell.ToString().ToUpperInvariant(), @"^\$?([A-Z]+)\$?(\d+)(?::\$?([A-Z]+)\$?(\d+))?$");
            if (!m.Success)
                throw new ArgumentException("Not a cell address: " + cell);
            int r1 = int.Parse(m.Groups[2].Value), c1 = ColumnNumber(m.Groups[1].Value);
            int r2 = m.Groups[3].Success ? int.Parse(m.Groups[4].Value) : r1, c2 = m.Groups[3].Success ? ColumnNumber(m.Groups[3].Value) : c1;
            return new Range(_origin.Worksheet, _origin.Row + Math.Min(r1, r2) - 1, _origin.Column + Math.Min(c1, c2) - 1,
                _origin.Row + Math.Max(r1, r2) - 1, _origin.Column + Math.Max(c1, c2) - 1, Range.Kind.Cells);
        }

        private static int ColumnNumber(string letters)
        {
            int n = 0;
            foreach (char ch in letters)
                n = n * 26 + ch - 'A' + 1;
            return n;
        }
    }

    public class Range : RangeAddressing, IEnumerable
    {
        /// <summary>What a single index and foreach walk: cells, rows or columns (as Rows, Columns, Cells give).</summary>
        internal enum Kind { Cells, Rows, Columns }

        private readonly Kind _kind;

        internal Range(Worksheet sheet, int row1, int column1, int row2, int column2, Kind kind)
        {
            Worksheet = sheet;
            Row = row1;
            Column = column1;
            LastRow = Math.Min(row2, Worksheet.MaxRows);
            LastColumn = Math.Min(column2, Worksheet.MaxColumns);
            _kind = kind;
        }

        internal int LastRow { get; }

        internal int LastColumn { get; }

        /// <summary>Number of the first row.</summary>
        public int Row { get; }

        /// <summary>Number of the first column.</summary>
        public int Column { get; }

        public Worksheet Worksheet { get; }

        public Range Cells => new Range(Worksheet, Row, Column, LastRow, LastColumn, Kind.Cells);

        public Range Rows => new Range(Worksheet, Row, Column, LastRow, LastColumn, Kind.Rows);

        public Range Columns => new Range(Worksheet, Row, Column, LastRow, LastColumn, Kind.Columns);

        public Range EntireRow => new Range(Worksheet, Row, 1, LastRow, Worksheet.MaxColumns, Kind.Rows);

        /// <summary>Rows for Rows, columns for Columns, else cells.</summary>
        public int Count => _kind == Kind.Rows ? RowCount : _kind == Kind.Columns ? ColumnCount : RowCount * ColumnCount;

        private int RowCount => LastRow - Row + 1;

        private int ColumnCount => LastColumn - Column + 1;

        /// <summary>
        /// [row, column]: the cell at that place counted from this range's first cell. [index] alone:
        /// the index-th row of Rows, column of Columns, or cell (left to right, then down).
        /// </summary>
        public object this[object RowIndex, object ColumnIndex = null]
        {
            get
            {
                int i = Convert.ToInt32(RowIndex);
                if (!IsMissing(ColumnIndex))
                    return Cell(Row + i - 1, Column + Convert.ToInt32(ColumnIndex) - 1);
                if (_kind == Kind.Rows)
                    return new Range(Worksheet, Row + i - 1, Column, Row + i - 1, LastColumn, Kind.Cells);
                if (_kind == Kind.Columns)
                    return new Range(Worksheet, Row, Column + i - 1, LastRow, Column + i - 1, Kind.Cells);
                return Cell(Row + (i - 1) / ColumnCount, Column + (i - 1) % ColumnCount);
            }
        }

        /// <summary>One cell's value, or a 1-based object[,] for a block. Setting a block takes an array or one value for every cell.</summary>
        public object Value
        {
            get => Read();
            set => Write(value);
        }

        /// <summary>A date for a cell holding a date, else General.</summary>
        public object NumberFormat => Worksheet.GetValue(Row, Column) is DateTime ? "m/d/yyyy" : "General";

        public Interior Interior => new Interior(this);

        public Borders Borders { get; } = new Borders();

        /// <summary>Column widths belong to the start's grid, which sizes them itself.</summary>
        public void AutoFit()
        {
        }

        public IEnumerator GetEnumerator()
        {
            int count = Count;
            for (int i = 1; i <= count; i++)
                yield return this[i];
        }

        internal static bool IsMissing(object value) => value == null || value is System.Reflection.Missing;

        private Range Cell(int row, int column) => new Range(Worksheet, row, column, row, column, Kind.Cells);

        private object Read()
        {
            if (RowCount == 1 && ColumnCount == 1)
                return Worksheet.GetValue(Row, Column);
            var values = Array.CreateInstance(typeof(object), new[] { RowCount, ColumnCount }, new[] { 1, 1 });
            for (int r = 1; r <= RowCount; r++)
                for (int c = 1; c <= ColumnCount; c++)
                    values.SetValue(Worksheet.GetValue(Row + r - 1, Column + c - 1), r, c);
            return values;
        }

        private void Write(object value)
        {
            if (value is Array array && array.Rank == 2)
            {
                for (int r = 0; r < Math.Min(RowCount, array.GetLength(0)); r++)
                    for (int c = 0; c < Math.Min(ColumnCount, array.GetLength(1)); c++)
                        Worksheet.SetValue(Row + r, Column + c, array.GetValue(r + array.GetLowerBound(0), c + array.GetLowerBound(1)));
            }
            else
            {
                for (int r = Row; r <= LastRow; r++)
                    for (int c = Column; c <= LastColumn; c++)
                        Worksheet.SetValue(r, c, value);
            }
            Worksheet.OnChange(this);
        }
    }

    public class Interior
    {
        private readonly Range _range;

        internal Interior(Range range)
        {
            _range = range;
        }

        /// <summary>The fill of the first cell; setting it fills every cell of the range.</summary>
        public object Color
        {
            get => _range.Worksheet.GetInterior(_range.Row, _range.Column);
            set
            {
                foreach (Range cell in _range.Cells)
                    _range.Worksheet.SetInterior(cell.Row, cell.Column, value);
                _range.Worksheet.OnChange(_range);
            }
        }
    }

    /// <summary>Border colours are not drawn by the start's grid; the colour is only held.</summary>
    public class Borders
    {
        public object Color { get; set; }
    }
}
