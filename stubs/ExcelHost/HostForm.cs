// The start's window: does Excel's part for the SylaTra add-in. It creates the stand-in Excel
// application (stubs/Excel) and a workbook, loads SylaTra.SylaTraModule as Office loads an add-in
// (HostApplication, AddinStartupComplete, WorkbookActivate), draws the module's ribbon tab from its
// ADX controls (stubs/AddinExpress) and shows the sheets as editable grids.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AddinExpress.MSO;
using Excel = Microsoft.Office.Interop.Excel;

namespace ExcelHost
{
    public class HostForm : Form
    {
        private readonly string _csvPath;
        private readonly TabControl _ribbon = new TabControl { Dock = DockStyle.Top, Height = 150 };
        private readonly TabControl _sheetTabs = new TabControl { Dock = DockStyle.Fill, Alignment = TabAlignment.Bottom };
        private readonly Timer _timer = new Timer { Interval = 200 };
        // Each ADX control with what draws it (a TabPage, GroupBox or ToolStripItem).
        private readonly List<KeyValuePair<ADXRibbonControl, object>> _drawn = new List<KeyValuePair<ADXRibbonControl, object>>();
        // Sheets whose cells changed since the grids were last refreshed (written from any thread).
        private readonly HashSet<Excel.Worksheet> _changed = new HashSet<Excel.Worksheet>();
        private Excel.Application _excel;
        private SylaTra.SylaTraModule _module;
        private bool _syncingTabs;
        private Size _laidOutSize;

        public HostForm(string csvPath)
        {
            _csvPath = csvPath;
            Text = "ExcelHost - SylaTra";
            Size = new Size(1200, 760);
            Controls.Add(_sheetTabs);
            Controls.Add(_ribbon);
            _sheetTabs.SelectedIndexChanged += (s, e) =>
            {
                if (!_syncingTabs)
                    (_sheetTabs.SelectedTab?.Tag as Excel.Worksheet)?.Activate();
            };
            _timer.Tick += (s, e) => Follow();
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            _excel = new Excel.Application { Hwnd = Handle.ToInt32() };
            Excel.Workbook book = _excel.Workbooks.Add();
            if (_csvPath != null)
            {
                var sheet = (Excel.Worksheet)book.ActiveSheet;
                Excel.QueryTable query = sheet.QueryTables.Add("TEXT;" + Path.GetFullPath(_csvPath), sheet.Cells.Range["A1"]);
                query.TextFileCommaDelimiter = true;
                query.Refresh();
            }

            _module = new SylaTra.SylaTraModule();
            _module.HostApplication = _excel;
            foreach (ADXRibbonTab tab in _module.GetContainer().Components.OfType<ADXRibbonTab>())
                _ribbon.TabPages.Add(DrawTab(tab));
            Follow();
            _module.RaiseAddinStartupComplete();
            book.Activate();
            // Excel redraws a ribbon control when the add-in invalidates it. This host instead
            // re-reads every drawn control's caption, enabled and visible state on each 200 ms
            // tick and after each ribbon action. It also picks up cell changes and sheet renames
            // at those times.
            _timer.Start();
        }

        /// <summary>Brings the window up to date: ribbon captions/states, sheet tabs, changed cells.</summary>
        private void Follow()
        {
            // Mono can change the client size as the window's frame settles without laying it out again.
            if (ClientSize != _laidOutSize)
            {
                _laidOutSize = ClientSize;
                PerformLayout();
            }
            bool resized = false;
            foreach (var drawn in _drawn)
            {
                ADXRibbonControl control = drawn.Key;
                string caption = control.Caption ?? "";
                if (drawn.Value is ToolStripItem item)
                {
                    if ((item.Text ?? "") != caption && !(item is ToolStripSeparator))
                    {
                        item.Text = caption;
                        resized = true;
                    }
                    if (item.Enabled != control.Enabled)
                        item.Enabled = control.Enabled;
                    if (item.Available != control.Visible)
                        item.Available = control.Visible;
                }
                else if (drawn.Value is Control shown)
                {
                    if (shown.Text != caption)
                        shown.Text = caption;
                    // A hidden ADX tab still shows here, because setting a TabPage's Visible does
                    // not take it out of its TabControl. Excel leaves a hidden tab off the ribbon.
                    if (shown.Visible != control.Visible && !(shown is TabPage))
                        shown.Visible = control.Visible;
                }
            }
            if (resized)
            {
                foreach (GroupBox box in _drawn.Select(d => d.Value).OfType<GroupBox>())
                {
                    var strip = (ToolStrip)box.Controls[0];
                    strip.Size = strip.GetPreferredSize(Size.Empty) + new Size(30, 0);
                    box.Width = Math.Max(strip.Width + 8, TextRenderer.MeasureText(box.Text, box.Font).Width + 16);
                }
            }
            FollowSheets();
        }

        private TabPage DrawTab(ADXRibbonTab tab)
        {
            var page = new TabPage();
            var groups = new FlowLayoutPanel { Dock = DockStyle.Fill, WrapContents = false, AutoScroll = true };
            foreach (ADXRibbonGroup group in tab.Controls.OfType<ADXRibbonGroup>())
            {
                var box = new GroupBox { Height = 100 };
                var strip = new ToolStrip { Dock = DockStyle.None, Location = new Point(3, 18), GripStyle = ToolStripGripStyle.Hidden, ImageScalingSize = new Size(32, 32) };
                foreach (ADXRibbonControl control in group.Controls)
                    strip.Items.Add(DrawItem(control, false));
                box.Controls.Add(strip);
                groups.Controls.Add(box);
                _drawn.Add(new KeyValuePair<ADXRibbonControl, object>(group, box));
            }
            page.Controls.Add(groups);
            _drawn.Add(new KeyValuePair<ADXRibbonControl, object>(tab, page));
            return page;
        }

        /// <summary>A button, menu, gallery or separator of the ribbon, on the ribbon or in a menu.</summary>
        private ToolStripItem DrawItem(ADXRibbonControl control, bool inMenu)
        {
            ToolStripItem item;
            if (control is ADXRibbonButton button)
            {
                item = inMenu ? (ToolStripItem)new ToolStripMenuItem() : new ToolStripButton();
                item.Click += (s, e) => Act(button.PerformClick);
            }
            else if (control is ADXRibbonMenu || control is ADXRibbonGallery)
            {
                var drop = inMenu ? (ToolStripDropDownItem)new ToolStripMenuItem() : new ToolStripDropDownButton();
                if (control is ADXRibbonMenu menu)
                {
                    foreach (ADXRibbonControl inner in menu.Controls)
                        drop.DropDownItems.Add(DrawItem(inner, true));
                }
                else
                {
                    var gallery = (ADXRibbonGallery)control;
                    for (int i = 0; i < gallery.Items.Count; i++)
                    {
                        int index = i;
                        ToolStripItem choice = DrawItem(gallery.Items[i], true);
                        choice.Click += (s, e) => Act(() => gallery.PerformAction(index));
                        drop.DropDownItems.Add(choice);
                    }
                }
                item = drop;
            }
            else if (control is ADXRibbonItem)
                item = new ToolStripMenuItem();
            else if (control is ADXRibbonMenuSeparator && !string.IsNullOrEmpty(control.Caption))
                item = new ToolStripLabel { Font = new Font(Font, FontStyle.Bold), ForeColor = SystemColors.GrayText };
            else
                item = new ToolStripSeparator();

            if (control.ImageList != null && control.Image >= 0 && control.Image < control.ImageList.Images.Count)
                item.Image = control.ImageList.Images[control.Image];
            if (control.Size == ADXRibbonXControlSize.Large && !inMenu)
                item.TextImageRelation = TextImageRelation.ImageAboveText;
            _drawn.Add(new KeyValuePair<ADXRibbonControl, object>(control, item));
            return item;
        }

        /// <summary>Runs a ribbon action after the cell being edited (if any) has gone to its sheet.</summary>
        private void Act(Action action)
        {
            (_sheetTabs.SelectedTab?.Controls[0] as DataGridView)?.EndEdit();
            action();
            Follow();
        }

        /// <summary>One tab per sheet of the active workbook, in order, the active sheet selected.</summary>
        private void FollowSheets()
        {
            Excel.Workbook book = _excel?.ActiveWorkbook;
            if (book == null)
                return;
            List<Excel.Worksheet> sheets = book.Sheets.Cast<Excel.Worksheet>().ToList();
            _syncingTabs = true;
            try
            {
                for (int i = 0; i < sheets.Count; i++)
                {
                    TabPage page = _sheetTabs.TabPages.Cast<TabPage>().FirstOrDefault(p => p.Tag == sheets[i]) ?? SheetPage(sheets[i]);
                    int at = _sheetTabs.TabPages.IndexOf(page);
                    if (at != i)
                    {
                        if (at >= 0)
                            _sheetTabs.TabPages.Remove(page);
                        _sheetTabs.TabPages.Insert(i, page);
                    }
                    if (page.Text != sheets[i].Name)
                        page.Text = sheets[i].Name;
                }
                while (_sheetTabs.TabPages.Count > sheets.Count)
                    _sheetTabs.TabPages.RemoveAt(sheets.Count);
                int active = sheets.IndexOf(book.ActiveSheet as Excel.Worksheet);
                if (active >= 0 && _sheetTabs.SelectedIndex != active)
                    _sheetTabs.SelectedIndex = active;
            }
            finally
            {
                _syncingTabs = false;
            }

            Excel.Worksheet[] changed;
            lock (_changed)
            {
                changed = _changed.ToArray();
                _changed.Clear();
            }
            foreach (TabPage page in _sheetTabs.TabPages)
            {
                if (changed.Contains(page.Tag))
                    FitGrid((DataGridView)page.Controls[0], (Excel.Worksheet)page.Tag);
            }
        }

        /// <summary>A grid that reads and writes the sheet's cells directly (virtual mode).</summary>
        private TabPage SheetPage(Excel.Worksheet sheet)
        {
            var grid = new DataGridView
            {
                Dock = DockStyle.Fill,
                VirtualMode = true,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                AllowUserToResizeRows = false,
                RowHeadersWidth = 60,
                SelectionMode = DataGridViewSelectionMode.CellSelect
            };
            grid.CellValueNeeded += (s, e) =>
            {
                object value = ((Excel.Range)sheet.Cells[e.RowIndex + 1, e.ColumnIndex + 1]).Value;
                e.Value = value is bool flag ? (flag ? "TRUE" : "FALSE") : Convert.ToString(value);
            };
            grid.CellValuePushed += (s, e) => ((Excel.Range)sheet.Cells[e.RowIndex + 1, e.ColumnIndex + 1]).Value = e.Value;
            grid.CellFormatting += (s, e) =>
            {
                // Excel's interop gives Interior.Color as a number. This grid paints a fill only
                // when the stored value is a System.Drawing.Color, so a fill set as a number is
                // kept on the sheet but not shown.
                if (((Excel.Range)sheet.Cells[e.RowIndex + 1, e.ColumnIndex + 1]).Interior.Color is Color color)
                    e.CellStyle.BackColor = color;
            };
            grid.RowPostPaint += (s, e) => TextRenderer.DrawText(e.Graphics, (e.RowIndex + 1).ToString(), grid.Font,
                new Rectangle(e.RowBounds.Left, e.RowBounds.Top, grid.RowHeadersWidth, e.RowBounds.Height), grid.ForeColor);
            sheet.Change += target =>
            {
                lock (_changed)
                    _changed.Add(sheet);
            };
            FitGrid(grid, sheet);
            var page = new TabPage(sheet.Name) { Tag = sheet };
            page.Controls.Add(grid);
            return page;
        }

        /// <summary>Grows the grid past the sheet's used cells and redraws it.</summary>
        private static void FitGrid(DataGridView grid, Excel.Worksheet sheet)
        {
            Excel.Range used = sheet.UsedRange;
            // Excel's grid always reaches the sheet's last row and column. This grid shows 100
            // rows and 26 columns, or 50 rows and 5 columns past the used block when that is more:
            // a sheet used up to C10 gives 1 + 10 + 50 = 61 rows, so 100 are kept. Rows and
            // columns are only ever added, never taken away.
            int rows = Math.Max(100, used.Row + used.Rows.Count + 50);
            int columns = Math.Max(26, used.Column + used.Columns.Count + 5);
            while (grid.ColumnCount < columns)
            {
                grid.Columns.Add(new DataGridViewTextBoxColumn
                {
                    HeaderText = ColumnName(grid.ColumnCount + 1),
                    SortMode = DataGridViewColumnSortMode.NotSortable,
                    Width = 110
                });
            }
            if (grid.RowCount < rows)
                grid.RowCount = rows;
            grid.Invalidate();
        }

        private static string ColumnName(int number)
        {
            string name = "";
            for (; number > 0; number = (number - 1) / 26)
                name = (char)('A' + (number - 1) % 26) + name;
            return name;
        }
    }
}
