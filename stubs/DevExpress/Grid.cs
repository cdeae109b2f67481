// Stands in for DevExpress (DevExpress.XtraGrid and DevExpress.Data): replacement written from the callers.
// A GridControl is a read-only DataGridView that shows the rows of its DataSource in the columns of its GridView.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace DevExpress.Data
{
    /// <summary>Counts the rows of a data source (a table, view or list).</summary>
    internal static class DataSourceRows
    {
        public static int Count(object source)
        {
            switch (source)
            {
                case DataTable table: return table.DefaultView.Count;
                case IListSource listSource: return listSource.GetList().Count;
                case ICollection collection: return collection.Count;
                default: return 0;
            }
        }
    }
}

namespace DevExpress.XtraGrid
{
    public class BaseViewCollection : Collection<BaseView>
    {
        public void AddRange(BaseView[] views)
        {
            foreach (var view in views) Add(view);
        }
    }

    public class GridControl : Control, ISupportInitialize
    {
        internal readonly DataGridView Grid = new DataGridView
        {
            Dock = DockStyle.Fill,
            AutoGenerateColumns = false,
            BackgroundColor = SystemColors.Window,
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
            SelectionMode = DataGridViewSelectionMode.FullRowSelect,
        };
        private BaseView _mainView;
        private object _dataSource;

        public GridControl()
        {
            Controls.Add(Grid);
            Grid.Paint += (s, e) => (_mainView as GridView)?.PaintEmpty(e.Graphics);
            Grid.DataBindingComplete += (s, e) => FitRows();
            Grid.ColumnWidthChanged += (s, e) => FitRows();
        }

        /// <summary>
        /// RepositoryItems and ViewCollection are only stored. Bind and FitRows read MainView
        /// alone, so views or repository items added here change nothing on screen.
        /// </summary>
        public RepositoryItemCollection RepositoryItems { get; } = new RepositoryItemCollection();
        public BaseViewCollection ViewCollection { get; } = new BaseViewCollection();

        public BaseView MainView
        {
            get => _mainView;
            set { _mainView = value; if (value != null) value.GridControl = this; }
        }

        public object DataSource
        {
            get => _dataSource;
            set { _dataSource = value; Bind(); }
        }

        public void BeginInit() { }
        public void EndInit() => Bind();

        private void FitRows()
        {
            if (_mainView is GridView view) GridViewInfo.FitRows(view, Grid);
        }

        private void Bind()
        {
            if (_mainView is GridView view) GridViewInfo.Apply(view, Grid);
            Grid.DataSource = _dataSource;
            Grid.Invalidate();
        }
    }
}

namespace DevExpress.XtraGrid.Views.Base
{
    public class BaseView : Component, ISupportInitialize
    {
        public string Name { get; set; }
        public GridControl GridControl { get; set; }

        public void BeginInit() { }
        public void EndInit() { }
    }

    public class CustomDrawEventArgs : EventArgs
    {
        public CustomDrawEventArgs(Graphics graphics, Rectangle bounds, AppearanceObject appearance)
        {
            Graphics = graphics;
            Bounds = bounds;
            Appearance = appearance;
        }

        public Graphics Graphics { get; }
        public Rectangle Bounds { get; }
        public AppearanceObject Appearance { get; }
    }

    public delegate void CustomDrawEventHandler(object sender, CustomDrawEventArgs e);
}

namespace DevExpress.XtraGrid.Views.Base.ViewInfo
{
    /// <summary>The part of a grid below its column headers, where rows would be.</summary>
    internal static class EmptyAreaInfo
    {
        public static Rectangle Bounds(DataGridView grid)
        {
            int top = grid.ColumnHeadersVisible ? grid.ColumnHeadersHeight : 0;
            return new Rectangle(0, top, grid.ClientSize.Width, Math.Max(0, grid.ClientSize.Height - top));
        }
    }
}

namespace DevExpress.XtraGrid.Columns
{
    public class OptionsColumn
    {
        public bool AllowEdit { get; set; } = true;
        public bool AllowFocus { get; set; } = true;
        public bool AllowIncrementalSearch { get; set; } = true;
        public bool AllowMove { get; set; } = true;
    }

    public class OptionsColumnFilter
    {
        public bool AllowAutoFilter { get; set; } = true;
        public bool AllowFilter { get; set; } = true;
    }

    public class GridColumn : Component
    {
        public string Name { get; set; }
        public string Caption { get; set; }
        /// <summary>The name of the data source column shown.</summary>
        public string FieldName { get; set; }
        /// <summary>
        /// Only a RepositoryItemMemoEdit here has an effect in this stub, turning on text wrapping.
        /// Every column is a plain text box column, whereas DevExpress shows and edits cells with
        /// the assigned repository item.
        /// </summary>
        public RepositoryItem ColumnEdit { get; set; }
        public bool Visible { get; set; }
        public int VisibleIndex { get; set; } = -1;
        public int Width { get; set; } = 75;
        public AppearanceObject AppearanceCell { get; } = new AppearanceObject();
        public OptionsColumn OptionsColumn { get; } = new OptionsColumn();
        public OptionsColumnFilter OptionsFilter { get; } = new OptionsColumnFilter();

        /// <summary>Copies the shown settings of another column into this one.</summary>
        public void Assign(GridColumn column)
        {
            Name = column.Name;
            Caption = column.Caption;
            FieldName = column.FieldName;
            ColumnEdit = column.ColumnEdit;
            Visible = column.Visible;
            VisibleIndex = column.VisibleIndex;
            Width = column.Width;
            AppearanceCell.Font = column.AppearanceCell.Font;
        }
    }

    public class GridColumnCollection : Collection<GridColumn>
    {
        public void AddRange(GridColumn[] columns)
        {
            foreach (var column in columns) Add(column);
        }
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public enum DrawFocusRectStyle { RowFocus }

    public class GridOptionsBehavior
    {
        public DefaultBoolean AllowAddRows { get; set; } = DefaultBoolean.Default;
        public DefaultBoolean AllowDeleteRows { get; set; } = DefaultBoolean.Default;
        public DefaultBoolean AllowFixedGroups { get; set; } = DefaultBoolean.Default;
        public bool Editable { get; set; } = true;
        public bool ReadOnly { get; set; }
    }

    public class GridOptionsCustomization
    {
        public bool AllowFilter { get; set; } = true;
        public bool AllowGroup { get; set; } = true;
        public bool AllowRowSizing { get; set; }
        public bool AllowSort { get; set; } = true;
    }

    public class GridOptionsDetail
    {
        public bool ShowDetailTabs { get; set; } = true;
    }

    public class GridOptionsMenu
    {
        public bool EnableGroupPanelMenu { get; set; } = true;
        public bool ShowGroupSortSummaryItems { get; set; } = true;
    }

    public class GridOptionsSelection
    {
        public bool EnableAppearanceFocusedCell { get; set; } = true;
        public bool EnableAppearanceFocusedRow { get; set; } = true;
        public bool EnableAppearanceHideSelection { get; set; } = true;
        public DefaultBoolean ShowCheckBoxSelectorInColumnHeader { get; set; } = DefaultBoolean.Default;
        public DefaultBoolean ShowCheckBoxSelectorInGroupRow { get; set; } = DefaultBoolean.Default;
        public DefaultBoolean ShowCheckBoxSelectorInPrintExport { get; set; } = DefaultBoolean.Default;
    }

    public class GridOptionsView
    {
        public bool EnableAppearanceEvenRow { get; set; }
        public bool RowAutoHeight { get; set; }
        public bool ShowGroupPanel { get; set; } = true;
        public bool ShowIndicator { get; set; } = true;
    }

    public class GridView : BaseView
    {
        public GridColumnCollection Columns { get; } = new GridColumnCollection();
        public DrawFocusRectStyle FocusRectStyle { get; set; }
        public GridOptionsBehavior OptionsBehavior { get; } = new GridOptionsBehavior();
        public GridOptionsCustomization OptionsCustomization { get; } = new GridOptionsCustomization();
        public GridOptionsDetail OptionsDetail { get; } = new GridOptionsDetail();
        public GridOptionsMenu OptionsMenu { get; } = new GridOptionsMenu();
        public GridOptionsSelection OptionsSelection { get; } = new GridOptionsSelection();
        public GridOptionsView OptionsView { get; } = new GridOptionsView();

        /// <summary>Raised while the view has no rows to show, to draw over the empty area.</summary>
        public event CustomDrawEventHandler CustomDrawEmptyForeground;

        public int RowCount => GridControl == null ? 0 : Data.DataSourceRows.Count(GridControl.DataSource);

        internal void PaintEmpty(Graphics graphics)
        {
            if (RowCount != 0 || CustomDrawEmptyForeground == null) return;
            var grid = GridControl.Grid;
            var bounds = Base.ViewInfo.EmptyAreaInfo.Bounds(grid);
            CustomDrawEmptyForeground(this, new CustomDrawEventArgs(graphics, bounds, new AppearanceObject { Font = grid.Font }));
        }
    }
}

namespace DevExpress.XtraGrid.Views.Grid.ViewInfo
{
    /// <summary>Turns a GridView's columns and options into DataGridView columns and settings.</summary>
    internal static class GridViewInfo
    {
        /// <summary>
        /// OptionsDetail, OptionsMenu, ShowGroupPanel, FocusRectStyle, AllowFilter, AllowGroup,
        /// OptionsFilter and every OptionsColumn flag but AllowEdit go unread here. So this stub
        /// shows no group panel, filtering, grouping or detail tabs where DevExpress would.
        /// </summary>
        public static void Apply(GridView view, DataGridView grid)
        {
            bool readOnly = !view.OptionsBehavior.Editable || view.OptionsBehavior.ReadOnly;
            grid.ReadOnly = readOnly;
            grid.AllowUserToAddRows = !readOnly && view.OptionsBehavior.AllowAddRows != DefaultBoolean.False;
            grid.AllowUserToDeleteRows = !readOnly && view.OptionsBehavior.AllowDeleteRows != DefaultBoolean.False;
            grid.AllowUserToResizeRows = view.OptionsCustomization.AllowRowSizing;
            grid.RowHeadersVisible = view.OptionsView.ShowIndicator;
            if (view.OptionsView.EnableAppearanceEvenRow)
                grid.AlternatingRowsDefaultCellStyle.BackColor = Color.FromArgb(245, 245, 245);
            if (!view.OptionsSelection.EnableAppearanceFocusedRow && !view.OptionsSelection.EnableAppearanceFocusedCell)
            {
                grid.DefaultCellStyle.SelectionBackColor = grid.DefaultCellStyle.BackColor;
                grid.DefaultCellStyle.SelectionForeColor = grid.DefaultCellStyle.ForeColor;
            }

            grid.Columns.Clear();
            foreach (var column in view.Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex))
            {
                var gridColumn = new DataGridViewTextBoxColumn
                {
                    Name = column.Name,
                    HeaderText = column.Caption,
                    DataPropertyName = column.FieldName,
                    FillWeight = Math.Max(1, column.Width),
                    ReadOnly = readOnly || !column.OptionsColumn.AllowEdit,
                    SortMode = view.OptionsCustomization.AllowSort ? DataGridViewColumnSortMode.Automatic : DataGridViewColumnSortMode.NotSortable,
                };
                if (column.ColumnEdit is RepositoryItemMemoEdit)
                    gridColumn.DefaultCellStyle.WrapMode = DataGridViewTriState.True;
                if (column.AppearanceCell.Font != null)
                    gridColumn.DefaultCellStyle.Font = column.AppearanceCell.Font;
                grid.Columns.Add(gridColumn);
            }
        }

        /// <summary>With RowAutoHeight, each row grows to the wrapped text of its cells.</summary>
        public static void FitRows(GridView view, DataGridView grid)
        {
            if (!view.OptionsView.RowAutoHeight) return;
            foreach (DataGridViewRow row in grid.Rows)
            {
                int height = grid.RowTemplate.Height;
                foreach (DataGridViewCell cell in row.Cells)
                {
                    var style = cell.OwningColumn.DefaultCellStyle;
                    if (style.WrapMode != DataGridViewTriState.True) continue;
                    var text = Convert.ToString(cell.Value);
                    var size = TextRenderer.MeasureText(text, style.Font ?? grid.Font, new Size(Math.Max(1, cell.OwningColumn.Width - 6), int.MaxValue), TextFormatFlags.WordBreak);
                    height = Math.Max(height, size.Height + 6);
                }
                row.Height = height;
            }
        }
    }
}
