// Stands in for Excel and its interop types (Microsoft.Office.Interop.Excel), which no registry here
// serves: the application, its workbooks and their sheets, kept in memory. Only the members the
// add-in (SylaTra) and the start (stubs/ExcelHost) call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlMousePointer
    {
        xlDefault = -4143
    }

    public delegate void AppEvents_WorkbookActivateEventHandler(Workbook Wb);

    public delegate void DocEvents_ChangeEventHandler(Range Target);

    public class _Application
    {
        public _Application()
        {
            Workbooks = new Workbooks(this);
        }

        public Workbooks Workbooks { get; }

        public Workbook ActiveWorkbook { get; internal set; }

        public object ActiveSheet => ActiveWorkbook?.ActiveSheet;

        public WorksheetFunction WorksheetFunction { get; } = new WorksheetFunction();

        public XlMousePointer Cursor { get; set; } = XlMousePointer.xlDefault;

        public bool Interactive { get; set; } = true;

        public string Version => "16.0";

        /// <summary>The main window's handle; the start sets it to its own window.</summary>
        public int Hwnd { get; set; }

        public event AppEvents_WorkbookActivateEventHandler WorkbookActivate;

        /// <summary>A range of the active sheet, as Range["A1"] or Range["A1", "C3"] would give it.</summary>
        public Range get_Range(object Cell1, object Cell2 = null)
        {
            return ((Worksheet)ActiveSheet).Cells.Range[Cell1, Cell2];
        }

        internal void OnWorkbookActivate(Workbook wb)
        {
            WorkbookActivate?.Invoke(wb);
        }
    }

    /// <summary>What the start creates, as `new Application()` creates Excel through its interop types.</summary>
    public class Application : _Application
    {
    }

    public class Workbooks
    {
        private readonly _Application _app;
        private int _created;

        internal Workbooks(_Application app)
        {
            _app = app;
        }

        /// <summary>A new workbook of one empty sheet, which becomes the active workbook.</summary>
        public Workbook Add(object Template = null)
        {
            var book = new Workbook(_app, "Book" + ++_created);
            book.Sheets.Add();
            book.Activate();
            return book;
        }
    }

    public class _Workbook
    {
        internal _Workbook(_Application app, string name)
        {
            Application = app;
            Name = name;
            Sheets = new Sheets((Workbook)this);
        }

        public _Application Application { get; }

        public string Name { get; }

        public Sheets Sheets { get; }

        public object ActiveSheet { get; internal set; }

        /// <summary>Makes this the active workbook and raises the application's WorkbookActivate.</summary>
        public void Activate()
        {
            Application.ActiveWorkbook = (Workbook)this;
            Application.OnWorkbookActivate((Workbook)this);
        }
    }

    public class Workbook : _Workbook
    {
        internal Workbook(_Application app, string name) : base(app, name)
        {
        }
    }

    public class Sheets : IEnumerable
    {
        private readonly Workbook _book;
        private readonly List<Worksheet> _sheets = new List<Worksheet>();
        private int _created;

        internal Sheets(Workbook book)
        {
            _book = book;
        }

        public int Count => _sheets.Count;

        /// <summary>By 1-based position or by name (any case).</summary>
        public object this[object Index] => Index is string name
            ? _sheets.First(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase))
            : _sheets[Convert.ToInt32(Index) - 1];

        /// <summary>
        /// Adds an empty sheet before Before, after After, or else before the active sheet, names it
        /// SheetN and activates it, as Excel does. One sheet each call.
        /// </summary>
        public object Add(object Before = null, object After = null, object Count = null, object Type = null)
        {
            string name;
            do
            {
                name = "Sheet" + ++_created;
            }
            while (_sheets.Any(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase)));

            var sheet = new Worksheet(_book, name);
            int at = Before is Worksheet before ? _sheets.IndexOf(before)
                : After is Worksheet after ? _sheets.IndexOf(after) + 1
                : Math.Max(0, _sheets.IndexOf(_book.ActiveSheet as Worksheet));
            _sheets.Insert(at, sheet);
            sheet.Activate();
            return sheet;
        }

        internal bool NameTaken(string name, Worksheet except)
        {
            return _sheets.Any(s => s != except && string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public IEnumerator GetEnumerator() => _sheets.ToList().GetEnumerator();
    }

    public class WorksheetFunction
    {
        /// <summary>Counts the non-empty cells of the ranges given, and each other value given.</summary>
        public double CountA(params object[] args)
        {
            double count = 0;
            foreach (object arg in args)
            {
                if (arg is Range range)
                    count += range.Worksheet.CountValues(range.Row, range.Column, range.LastRow, range.LastColumn);
                else if (arg != null && !(arg is System.Reflection.Missing))
                    count++;
            }
            return count;
        }
    }
}
