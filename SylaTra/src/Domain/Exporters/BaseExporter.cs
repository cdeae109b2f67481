/*
 * Base for exporters that write one CSV table into a temporary file. A subclass sets SheetName,
 * Header and ProgressBarMessage in its constructor. Its FetchData calls BeginAddData, builds each
 * row with AddField and EmptyField, commits it with WriteRow and finishes with EndAddData. Fields
 * must be added in header order, one per column, because the writer and row buffer are shared
 * state. HandleErrorState uses the same path to write a single error row into a new file.
 */
using SylaTra.Utilities;
using SellaLor.Model.Group;
using SellaLor.Model.Resource;
using SellaLor.Model.User;
using SellaLor.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Excel = Microsoft.Office.Interop.Excel;

namespace SylaTra.Domain.Exporters
{
    public abstract class BaseExporter
    {
        protected readonly DataExporter Exporter;
        protected readonly string Instance;
        protected readonly CancellationTokenSource CancellationTokenSource;
        protected MelletraDataCache Cache { get; private set; }

        private CsvWriter _writer;
        private List<object> _row;

        protected BaseExporter(DataExporter exporter, string instance, MelletraDataCache cache, CancellationTokenSource token)
        {
            this.Exporter = exporter;
            this.Instance = instance;
            this.CancellationTokenSource = token;
            this.Cache = cache;
            this._writer = null;
            this._row = null;
            this.DataFileInfo = null;
        }

        public abstract Task FetchData();

        public string SheetName { get; protected set; }
        protected List<string> Header { get; set; }

        ~BaseExporter()
        {
            if (this._writer != null)
            {
                try
                {
                    this._writer.Flush();
                    this._writer.Close();
                    this._writer.Dispose();
                    this._writer = null;
                }
                catch (Exception)
                {
                    // do nothing
                }
            }
        }

        public FileInfo DataFileInfo { get; protected set; }
        public string ProgressBarMessage { get; protected set; }
        /// <summary>
        /// Returns the header's column count, or 0 before a header is set. HandleErrorState uses it
        /// to pad the error row.
        /// </summary>
        private int NumberOfRows
        {
            get
            {
                if (this.Header == null)
                {
                    return 0;
                }

                return this.Header.Count;
            }
        }

        public string TitleMessage { get; set; }

        public virtual void PushModifications(Excel._Application application, Excel.Worksheet worksheet)
        {
        }

        /// <summary>
        /// An unknown id gives a readable placeholder in the cell rather than an exception.
        /// </summary>
        protected String GetUserName(Dictionary<long, User> users, long userId)
        {
            if (users.TryGetValue(userId, out User user))
            {
                return user.DisplayName;
            }

            return "USER NOT FOUND";
        }

        protected String GetGroupName(Dictionary<long, Group> groups, long groupId)
        {
            if (groups.TryGetValue(groupId, out Group group))
            {
                return group.Name;
            }

            return "GROUP NOT FOUND";
        }

        /// <summary>
        /// Id is assigned after PageId, so when both are set Id wins: PageId "12" with Id "34"
        /// gives 34, and Id "x" gives long.MinValue even though PageId parses. A null page, no id
        /// or an unparsable one also gives long.MinValue.
        /// </summary>
        protected long GetPageId(Page page)
        {
            if (page == null)
            {
                return long.MinValue;
            }

            string id = null;
            if (!string.IsNullOrEmpty(page.PageId))
            {
                id = page.PageId;
            }

            if (!string.IsNullOrEmpty(page.Id))
            {
                id = page.Id;
            }

            if (!string.IsNullOrEmpty(id))
            {
                try
                {
                    return long.Parse(id);
                }
                catch (Exception)
                {
                    // do nothing
                }
            }

            return long.MinValue;
        }

        protected long GetPageId(PageSummary page)
        {
            if (page == null)
            {
                return long.MinValue;
            }

            return page.PageId;
        }

        protected string NormalizeString(string data)
        {
            if (data == null)
            {
                return null;
            }

            // CRLF is replaced before LF so "a\r\nb" becomes "a b" with one space. Double quotes
            // turn into single quotes.
            return data.Replace("\r\n", " ").Replace("\n", " ").Replace("\"", "'");
        }

        /// <summary>
        /// Starts a new temp file with the header and one row: the message, the immediate inner
        /// exception's message (or the exception's own), and Header.Count - 2 blanks. A 12-column
        /// header therefore gets 10 blanks.
        /// </summary>
        public void HandleErrorState(Exception e)
        {
            this.BeginAddData();
            this.AddField(string.Format("There was an error exporting data from '{0}'", Instance), false);
            if (e.InnerException == null)
            {
                AddField(e.Message, true);
            }
            else
            {
                AddField(e.InnerException.Message, true);
            }

            this.EmptyFields(this.NumberOfRows - 2);
            this.WriteRow();
            this.EndAddData();
        }

        #region CSV Writer

        protected void BeginAddData()
        {
            // GetTempFileName creates an empty file, and deleting it keeps the unique path while
            // the writer creates the file itself. Each call replaces DataFileInfo, so a second
            // call starts a new file.
            string tempFile = Path.GetTempFileName();
            File.Delete(tempFile);
            DataFileInfo = new FileInfo(tempFile);
            this._writer = new CsvWriter(DataFileInfo.FullName, false, new UnicodeEncoding());
            this._writer.AutoFlush = true;
            this._writer.WriteRecord(Header);
            this._row = new List<object>(Header.Count);
        }

        /// <summary>
        /// Only string values are normalized; numbers, booleans and dates pass through as they are.
        /// </summary>
        protected void AddField(object data, bool normalizeString = false)
        {
            if (normalizeString && data != null && data is string)
            {
                this._row.Add(NormalizeString(data.ToString()));
            }
            else
            {
                this._row.Add(data);
            }
        }

        protected void EmptyField()
        {
            this._row.Add("");
        }

        protected void EmptyFields(int count)
        {
            // A zero or negative count adds nothing.
            for (; count > 0; count--)
            {
                this.EmptyField();
            }
        }

        protected void WriteRow()
        {
            this._writer.WriteRecord(this._row);
            // Clearing after each write keeps the next row from inheriting these fields.
            this._row.Clear();
        }

        /// <summary>
        /// Drops a half-built row, as BeastModesExporter does before writing an error row.
        /// </summary>
        protected void ClearRow()
        {
            this._row.Clear();
        }

        protected void EndAddData()
        {
            // The null check and the reset to null make repeated calls harmless, and they leave
            // nothing for the finalizer to close.
            if (this._writer != null)
            {
                this._writer.Flush();
                this._writer.Close();
                this._writer.Dispose();
                this._writer = null;
            }
        }

        #endregion CSV Writer
    }
}
