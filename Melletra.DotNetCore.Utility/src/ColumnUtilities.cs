/*
 * Builds and parses column labels of the form "Name (Type)". Forward, it turns a Column, or a name
 * and a type, into a label, either singly, as a list, or as the items of a DevExpress combo box.
 * Backward, it splits a label into its bare name (GetSimpleColumnName) or its type text
 * (GetColumnType). IsAggregateType and IsColumnType check strings against two static lookup lists,
 * which Initialize builds on first use.
 */
using DevExpress.XtraEditors;
using SellaLor.Model.Data;
using static SellaLor.Model.Data.Schema;
using SellaLor.Utils;
using System.Collections.Generic;

namespace Melletra.DotNetCore.Utility
{
    public static class ColumnUtilities
    {
        /// <summary>
        /// Holds aggregate names as the enum's ToString text, so a lookup is exact and
        /// case-sensitive: "COUNT" matches and "Count" does not. It is null until Initialize first
        /// runs.
        /// </summary>
        private static List<string> _aggregateMethods;
        /// <summary>
        /// Holds data type names as DataType.ToString text, so a type parsed from a label such as
        /// "Price (DOUBLE)" can be checked directly.
        /// </summary>
        private static List<string> _columnTypes;
        /// <summary>
        /// A null column gives null, which GetDetailedColumnNames and GetColumnComboBoxs use to
        /// skip the entry.
        /// </summary>
        public static string GetDetailedColumnName(Column column)
        {
            if (column == null)
            {
                return null;
            }
            return GetDetailedColumnName(column.Name, column.Type);
        }

        public static string GetDetailedColumnName(string columnName, DataType dataType)
        {
            if (string.IsNullOrEmpty(columnName))
            {
                return null;
            }
            // Unknown types are left bare, so "Id" with DataType.NONE stays "Id" and later
            // parses back with no type.
            if (dataType != DataType.NONE)
            {
                columnName = $"{columnName} ({dataType})";
            }
            return columnName;
        }

        /// <summary>
        /// Unlike the DataType overload, an empty type text gives null here rather than the bare
        /// name.
        /// </summary>
        public static string GetDetailedColumnName(string columnName, string dataType)
        {
            if (string.IsNullOrEmpty(columnName) || string.IsNullOrEmpty(dataType))
            {
                return null;
            }
            return $"{columnName} ({dataType})";
        }

        /// <summary>
        /// A null or empty input gives an empty list, not null. Columns whose label comes back null
        /// or empty are left out, so the output can be shorter than the input.
        /// </summary>
        public static List<string> GetDetailedColumnNames(List<Column> columns)
        {
            List<string> output = new List<string>();
            if (columns == null || columns.Count <= 0)
            {
                return output;
            }
            foreach (Column column in columns)
            {
                string columnName = GetDetailedColumnName(column);
                if (!string.IsNullOrEmpty(columnName))
                {
                    output.Add(columnName);
                }
            }
            return output;
        }

        /// <summary>
        /// Cuts at the last "(" and also drops the character just before it, which is expected to
        /// be a space. For example, "Revenue (DOUBLE)" has "(" at index 8, so Substring(0, 7) gives
        /// "Revenue".
        /// </summary>
        public static string GetSimpleColumnName(string columnName)
        {
            if (string.IsNullOrEmpty(columnName))
            {
                return "";
            }
            if (columnName.Contains("(") && columnName.Contains(")"))
            {
                int parenIndex = columnName.LastIndexOf("(");
                // This requires "(" at index 2 or later. So "(x)" and "A(x)" come back unchanged,
                // and only "A (x)" or longer names are cut.
                if (parenIndex > 0 && (parenIndex - 1) > 0)
                {
                    return columnName.Substring(0, parenIndex - 1).TrimEnd();
                }
            }
            return columnName;
        }

        /// <summary>
        /// Returns the text between the last "(" and the last ")", e.g. "Revenue (Double)" gives
        /// "Double". It returns null when there is no such pair or when "(" opens the string.
        /// </summary>
        public static string GetColumnType(string columnName)
        {
            if (!string.IsNullOrEmpty(columnName) && columnName.Contains("(") && columnName.Contains(")"))
            {
                int firstIndex = columnName.LastIndexOf("(");
                if (firstIndex > 0)
                {
                    int lastIndex = columnName.LastIndexOf(")");
                    if (lastIndex > 0 && lastIndex > firstIndex)
                    {
                        return columnName.Substring(firstIndex + 1, lastIndex - firstIndex - 1);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The output can be shorter than the input, because labels that reduce to empty are
        /// dropped.
        /// </summary>
        public static List<string> GetSimpleColumnNames(List<string> columnNames)
        {
            if (columnNames == null)
            {
                return new List<string>(0);
            }
            List<string> output = new List<string>(columnNames.Count);
            foreach (string detailedName in columnNames)
            {
                string simpleName = GetSimpleColumnName(detailedName);
                if (!string.IsNullOrEmpty(simpleName))
                {
                    output.Add(simpleName);
                }
            }
            return output;
        }

        /// <summary>
        /// The columns list must not be null, because the loop has no guard. HideTextEditor stops
        /// free typing, so the user can only pick one of the added labels.
        /// </summary>
        public static ComboBoxEdit GetColumnComboBoxs(List<Column> columns)
        {
            ComboBoxEdit output = new ComboBoxEdit();
            output.Properties.AutoComplete = true;
            output.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            foreach (Column column in columns)
            {
                string columnName = GetDetailedColumnName(column);
                if (!string.IsNullOrEmpty(columnName))
                {
                    output.Properties.Items.Add(columnName);
                }
            }
            return output;
        }

        public static bool IsAggregateType(string type)
        {
            if (string.IsNullOrEmpty(type))
            {
                return false;
            }
            // Builds the lookup lists on first use.
            Initialize();
            return _aggregateMethods.Contains(type);
        }

        public static bool IsColumnType(string type)
        {
            if (string.IsNullOrEmpty(type))
            {
                return false;
            }
            Initialize();
            return _columnTypes.Contains(type);
        }

        /// <summary>
        /// A list is rebuilt whenever it is null or empty, so a cleared list is refilled on the
        /// next lookup.
        /// </summary>
        private static void Initialize()
        {
            if (_aggregateMethods == null || _aggregateMethods.Count <= 0)
            {
                _aggregateMethods = new List<string>(5);
                _aggregateMethods.Add(SellaLor.Utils.DataQueryBuilder.AggregateType.COUNT.ToString());
                _aggregateMethods.Add(SellaLor.Utils.DataQueryBuilder.AggregateType.SUM.ToString());
                _aggregateMethods.Add(SellaLor.Utils.DataQueryBuilder.AggregateType.AVG.ToString());
            }
            if (_columnTypes == null || _columnTypes.Count <= 0)
            {
                _columnTypes = new List<string>(6);
                _columnTypes.Add(DataType.STRING.ToString());
                _columnTypes.Add(DataType.LONG.ToString());
                _columnTypes.Add(DataType.DOUBLE.ToString());
                _columnTypes.Add(DataType.DECIMAL.ToString());
                _columnTypes.Add(DataType.DATETIME.ToString());
                _columnTypes.Add(DataType.DATE.ToString());
            }
        }
    }
}
