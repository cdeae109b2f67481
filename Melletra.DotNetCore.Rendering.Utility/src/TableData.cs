/*
 * Holds pre-rendered HTML row strings along with header, footer, CSS, paging counts and a summary.
 * GetRows hands out a slice of the rows joined into one string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SellaLor.Model.Resource;
using TheArtOfDev.HtmlRenderer.Core;

namespace Melletra.DotNetCore.Rendering.Utility
{
    public class TableData
    {
        public TableData()
        {
            m_data = new List<string>();
        }

        public String HtmlHeader { get; set; }
        public String HtmlFooter { get; set; }

        private List<String> m_data;
        /// <summary>
        /// Returns the backing list itself, so changes made through Data alter the table and
        /// Length.
        /// </summary>
        public List<String> Data
        {
            get
            {
                return m_data;
            }
        }
        public int Length
        {
            get
            {
                return m_data.Count;
            }
        }

        public CssData CssData { get; set; }
        public int NumberOfRowsPerPage { get; set; }
        public int TotalNumberOfPages { get; set; }
        public Summary Summary { get; set; }

        public void AddRow(String row)
        {
            m_data.Add(row);
        }

        public void AddRows(List<String> rows)
        {
            m_data.AddRange(rows);
        }

        /// <summary>
        /// Concatenates up to count rows starting at offset and stops at the end. With 5 rows,
        /// GetRows(3, 10) returns rows 3 and 4. When offset equals Length, the loop adds nothing
        /// and the result is "".
        /// </summary>
        public String GetRows(int offset, int count)
        {
            if (offset > Length)
            {
                return "";
            }

            StringBuilder builder = new StringBuilder();
            for (int i = offset; i < offset + count; ++i)
            {
                if (i >= Length)
                {
                    break;
                }
                builder.Append(m_data[i]);
            }

            return builder.ToString();
        }
    }
}
