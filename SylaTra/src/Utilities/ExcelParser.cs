using Excel = Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace SylaTra.Utilities
{
    public class ExcelParser
    {
        #region Member Variables

        //  Total count of rows in this sheet
        private int _rowCount;

        //  Total count of columns in this sheet
        private int _columnCount;

        //  Current Excel row we are processing
        public int CurrentRow { get; set; }

        //  Row of the cell being read
        private int cellRow;

        //  Column of the cell being read
        private int cellColumn;

        //  Reference to the current Excel instance
        private Excel.Application Application;

        #endregion

        public void Parse(Excel.Application application)
        {
            CurrentRow = 0;
            //  Save a reference to our worksheet
            this.Application = application;

            //  Save height and width of our worksheet into member variables
            Excel.Range rowRange = application.ActiveSheet.get_Range("A1", ((Excel.Range)application.ActiveSheet.get_Range("A1")).End[Excel.XlDirection.xlDown]);
            Excel.Range colRange = application.ActiveSheet.get_Range("A1", ((Excel.Range)application.ActiveSheet.get_Range("A1")).End[Excel.XlDirection.xlToRight]);

            _rowCount = rowRange.Rows.Count;
            _columnCount = colRange.Columns.Count;

            Marshal.ReleaseComObject(rowRange);
            Marshal.ReleaseComObject(colRange);
        }

        public List<object> NextRow()
        {
            List<object> rowData = new List<object>();
            for (int currentColumn = 0; currentColumn < _columnCount; currentColumn++)
            {
                // Rows and columns are 0-based here and Excel cells 1-based, so CurrentRow 0 reads
                // row 1.
                cellRow = CurrentRow + 1;
                cellColumn = currentColumn + 1;
                Excel.Range cell = Application.ActiveSheet.Cells[cellRow, cellColumn] as Excel.Range;
                if (cell != null)
                {
                    rowData.Add(cell.Value2);
                    Marshal.ReleaseComObject(cell);
                }
            }
            //  Advance our current row pointer
            CurrentRow++;
            return rowData;
        }

        public bool HasNextRow()
        {
            return CurrentRow < _rowCount;
        }
    }
}
