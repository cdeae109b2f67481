/*
 * Reads the used range of Excel's active worksheet row by row and turns each row into a list of
 * cell values, converting date-formatted numbers to DateTime. Parse must run first: it releases
 * the COM objects held from any earlier parse, resets the row counter, and captures the sheet and
 * its used range. Callers then loop, calling HasNextRow to advance the shared counter and NextRow
 * to read the row at that counter. Setting CurrentRow moves the position, so the next HasNextRow
 * lands on the row that was set.
 */
using Microsoft.Office.Interop.Excel;
using Excel = Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace SylaTra.Utilities
{ 
    public class ExcelParser
    {
        /// <summary>
        /// Day zero for Excel serial dates. For example, serial 2.5 maps to noon on 1 January 1900.
        /// </summary>
        private static readonly DateTime ExcelStartDate = new DateTime(1899, 12, 30);

        private Worksheet _activeSheet;
        private Range _dataRange;
        private int _currentCount;

        public ExcelParser()
        {
        }

        /// <summary>
        /// Releases any COM references still held when the parser is collected without another
        /// Parse.
        /// </summary>
        ~ExcelParser()
        {
            this.ReleaseMemory();
        }

        public void Parse(_Application excelApp)
        {
            if (excelApp == null)
            {
                throw new ArgumentException("'excelApp' cannot be null.");
            }

            // Drops the sheet and range from a previous Parse before taking new ones, so their COM
            // references are not left behind.
            this.ReleaseMemory();

            _currentCount = 0;

            // Get the active sheet
            _activeSheet = excelApp.ActiveSheet as Worksheet;

            // ActiveSheet may be a sheet that is not a Worksheet. The as-cast then gives null, and
            // HasNextRow reports no rows.
            if (_activeSheet == null)
            {
                _dataRange = null;
                return;
            }

            // Row indexes into UsedRange are relative to the range, so row 1 here is the first
            // used row, not necessarily row 1 of the sheet.
            _dataRange = _activeSheet.UsedRange;
        }

        public int CurrentRow 
        {
            get 
            { 
                return _currentCount; 
            }

            set 
            {
                // Set the current count EXCLUDING headers, so
                // CurrentRow takes into account the headers and properly handles
                // the NextRow calls when the headers are set to be excluded.
                _currentCount = value - 1; 
            }
        }

        public bool HasNextRow()
        {
            if (_dataRange == null)
            {
                return false;
            }

            // The counter advances before the comparison, so the first call after Parse moves it
            // from 0 to 1. With 3 used rows, calls return true at 1, 2 and 3 and false at 4. The
            // counter also advances on a call that returns false.
            _currentCount++;

            return this.CurrentRow <= _dataRange.Rows.Count;
        }

        public List<object> NextRow()
        {
            List<object> currentRow = new List<object>();

            // Reads the row at the current counter without advancing it, so it relies on Parse and
            // a preceding true HasNextRow.
            Excel.Range row = _dataRange.Rows[this.CurrentRow, Type.Missing] as Excel.Range; 
            if (row != null)
            {
                foreach (Excel.Range cell in row.Cells)
	            {                    
                    // Only double values under a date-like format become DateTime. Text or other
                    // values under such a format are added unchanged.
                    if (this.IsDateFormat(cell) && cell.Value is double)
                    {
                        currentRow.Add(ExcelDoubleToDate(Convert.ToDouble(cell.Value)));
                    }
		            else
                    {
                        currentRow.Add(cell.Value);
                    }

                    // Each cell wrapper, and then the row wrapper, is released right after it is
                    // read, so no COM references pile up while rows are iterated.
                    if (Marshal.IsComObject(cell)) Marshal.ReleaseComObject(cell);
	            }
                if (Marshal.IsComObject(row)) Marshal.ReleaseComObject(row);
            }

            return currentRow;
        }

        private bool IsDateFormat(Range cell)
        {
            bool isDate = false;

            try
            {
                var numFormat = cell.NumberFormat as string;
                // A NumberFormat that is not a string becomes null through the as-cast and is
                // treated as not a date.
                if (!String.IsNullOrEmpty(numFormat))
                {
                    var checkForDate = numFormat.ToLower();
                    // Formats containing [red] are excluded before the letter test.
                    if(checkForDate.Contains("[red]"))
                    {
                        return false;
                    }

                    // Any y, m or d in the lower-cased format counts as a date. For example,
                    // "mm/dd/yyyy" is a date, while "0.00" and "General" are not.
                    if (checkForDate.Contains('y') || checkForDate.Contains('m') || checkForDate.Contains('d'))
                    {
                        isDate = true;
                    }
                }
            }
            catch (Exception)
            {
            }

            // An exception while reading the format also results in false.
            return isDate;
        }

        private static DateTime ExcelDoubleToDate(double value)
        {
            // FromDays keeps the fractional part as the time of day.
            return ExcelParser.ExcelStartDate + TimeSpan.FromDays(value);
        }

        /// <summary>
        /// The sheet and the range are each released inside their own try, so a failure on one does
        /// not stop the other, and both fields are cleared afterwards in every case.
        /// </summary>
        private void ReleaseMemory()
        {
            _currentCount = 0;

            try
            {
                if (_activeSheet != null)
                {
                    //Release the COM object.
                    if (Marshal.IsComObject(_activeSheet)) Marshal.ReleaseComObject(_activeSheet);
                }
            }
            catch (Exception)
            {
            }

            try
            {
                if (_dataRange != null)
                {
                    //Release the COM object.
                    if (Marshal.IsComObject(_dataRange)) Marshal.ReleaseComObject(_dataRange);
                }
            }
            catch (Exception)
            {
            }

            _activeSheet = null;
            _dataRange = null;
        }
    }
}
