/*
 * Produces the DataSet History sheet. FetchData takes the cached data set list and a client from
 * the cache, then sets the progress maximum to the number of data sets. For each data set it
 * requests the history through the client and writes one row per history entry. Progress therefore
 * counts data sets, not rows, and the message names the data set being read. The cancellation
 * token is checked before each data set and is also passed to each history request.
 */
using SylaTra.Utilities;
using SellaLor.Model.Data;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace SylaTra.Domain.Exporters
{
    /// <summary>
    /// Writes one row per import in the history of each data set, up to the last 100 per data set.
    /// </summary>
    public sealed class DataSetHistoryExporter : BaseExporter
    {
        public DataSetHistoryExporter(DataExporter exporter, string instance, MelletraDataCache cache, CancellationTokenSource token)
            : base(exporter, instance, cache, token)
        {
            this.SheetName = "DataSet History";
            this.Header = new List<string>(12);
            this.Header.Add("DataSet Id");
            this.Header.Add("DataSet Name");
            this.Header.Add("History Id");
            this.Header.Add("Import Id");
            this.Header.Add("Current Phase");
            this.Header.Add("Current State");
            this.Header.Add("Started");
            this.Header.Add("Ended");
            this.Header.Add("Runtime");
            this.Header.Add("Duration");
            this.Header.Add("Success");
            this.Header.Add("Errors");
            this.ProgressBarMessage = string.Format("Getting DataSet History from '{0}'...", instance);
        }

        public override async Task FetchData()
        {
            List<Datasource> dataSets = await this.Cache.GetDataSets();
            // The cache has no history call, so it is read through the client's DataSets manager.
            var client = await this.Cache.GetClient();
            // The maximum is the data set count even though one data set may add many rows.
            this.Exporter.UpdateProgressBarMax(dataSets.Count);
            this.BeginAddData();
            foreach (Datasource dataSet in dataSets)
            {
                if (this.CancellationTokenSource.IsCancellationRequested)
                {
                    return;
                }

                this.Exporter.IncrementProgressBar();
                // The message changes per data set, because each history request is a separate
                // call that can take noticeable time.
                this.Exporter.UpdateProgressBar(string.Format("Getting DataSet History for '{0}' from '{1}'...", dataSet.Name, this.Instance));
                // Requests are awaited one at a time, so all rows for one data set are written
                // before the next request starts.
                List<DataSetHistory> history = await client.DataSets.GetDataSetHistoryAsync(this.CancellationTokenSource.Token, dataSet.Id);
                // A null history adds no rows for this data set; its progress step has already
                // been taken.
                if (history == null)
                {
                    continue;
                }

                foreach (DataSetHistory entry in history)
                {
                    // Every row repeats the data set id and name, so the entries of one data set
                    // can be grouped or filtered later.
                    this.AddField(dataSet.Id);
                    this.AddField(dataSet.Name, true);
                    this.AddField(entry.Id);
                    this.AddField(entry.ImportId);
                    this.AddField(entry.CurrentPhase);
                    this.AddField(entry.CurrentState);
                    this.AddField(entry.Started);
                    this.AddField(entry.Ended);
                    this.AddField(entry.Runtime);
                    this.AddField(entry.Duration);
                    this.AddField(entry.Success);
                    // All errors of one import share a cell, e.g. "IMPORT: File not found (404); ...".
                    this.AddField(entry.Errors == null ? null : string.Join("; ", entry.Errors.Select(e => string.Format("{0}: {1} ({2})", e.Category, e.Message, e.Code))), true);
                    this.WriteRow();
                }
            }

            // Runs only after every data set has been handled without cancellation.
            this.EndAddData();
        }
    }
}
