/*
 * Produces the DataSets sheet from the cached data set list. The constructor sets a fifteen-column
 * header, and FetchData writes one row per data set in exactly that column order. It sets the
 * progress maximum to the list's count and takes one step per data set. Owner and card information
 * may be absent; each missing block is replaced by two empty fields, so every row keeps fifteen
 * cells. A cancellation request stops the loop before the next data set and skips EndAddData.
 */
using SylaTra.Utilities;
using SellaLor.Model.Data;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace SylaTra.Domain.Exporters
{
    /// <summary>
    /// Writes one row per data set on the instance.
    /// </summary>
    public sealed class DataSetExporter : BaseExporter
    {
        public DataSetExporter(DataExporter exporter, string instance, MelletraDataCache cache, CancellationTokenSource token)
            : base(exporter, instance, cache, token)
        {
            this.SheetName = "DataSets";
            // The capacity equals the fifteen headers; the field order in FetchData must match
            // them one for one.
            this.Header = new List<string>(15);
            this.Header.Add("DataSet Id");
            this.Header.Add("DataSet Name");
            this.Header.Add("Display Type");
            this.Header.Add("Type");
            this.Header.Add("Description");
            this.Header.Add("Owner Id");
            this.Header.Add("Owner Name");
            this.Header.Add("Created Date/Time");
            this.Header.Add("Last Touched Date/Time");
            this.Header.Add("Last Updated Date/Time");
            this.Header.Add("Row Count");
            this.Header.Add("Column Count");
            this.Header.Add("Card Count");
            this.Header.Add("Card View Count");
            this.Header.Add("Data Provider Type");
            this.ProgressBarMessage = string.Format("Getting DataSets from '{0}'...", instance);
        }

        public override async Task FetchData()
        {
            List<Datasource> dataSets = await this.Cache.GetDataSets();
            this.Exporter.UpdateProgressBarMax(dataSets.Count);
            this.BeginAddData();
            foreach (Datasource dataSet in dataSets)
            {
                // Tested before each data set, so rows already written stay in place when the loop
                // returns early.
                if (this.CancellationTokenSource.IsCancellationRequested)
                {
                    return;
                }

                this.Exporter.IncrementProgressBar();
                this.AddField(dataSet.Id);
                this.AddField(dataSet.Name, true);
                this.AddField(dataSet.DisplayType, true);
                this.AddField(dataSet.Type, true);
                this.AddField(dataSet.Description, true);
                // A null Owner would throw on Owner.Id, so both owner columns are left blank
                // instead.
                if (dataSet.Owner != null)
                {
                    this.AddField(dataSet.Owner.Id);
                    this.AddField(dataSet.Owner.Name, true);
                }
                else
                {
                    this.EmptyFields(2);
                }
                this.AddField(dataSet.CreatedDateTimeLocal);
                this.AddField(dataSet.LastTouchedDateTimeLocal);
                this.AddField(dataSet.LastUpdatedDateTimeLocal);
                this.AddField(dataSet.RowCount);
                this.AddField(dataSet.ColumnCount);
                // Without CardInfo both count cells are blank rather than zero; for example, a
                // data set with no CardInfo shows empty Card Count and Card View Count.
                if (dataSet.CardInfo != null)
                {
                    this.AddField(dataSet.CardInfo.CardCount);
                    this.AddField(dataSet.CardInfo.CardViewCount);
                }
                else
                {
                    this.EmptyFields(2);
                }
                // Last column. Counting the fields, including both two-cell fallbacks, gives 5 + 2
                // + 5 + 2 + 1 = 15, matching the header.
                this.AddField(dataSet.DataProviderType, true);
                this.WriteRow();
            }

            this.EndAddData();
        }
    }
}
