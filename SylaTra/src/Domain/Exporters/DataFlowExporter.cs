/*
 * Builds the "Data Flows" sheet, one row per data flow held in the shared cache, with 28 columns.
 * The constructor fixes the sheet name, the column headers and the progress text. FetchData loads
 * the data-flow collection and the user cache, then writes each flow's fields between BeginAddData
 * and EndAddData. The order of the AddField and EmptyField calls must match the header list
 * exactly, because cells are placed by position, not by name.
 */
using System.Collections.Generic;
using System.Threading;
using SylaTra.Utilities;

namespace SylaTra.Domain.Exporters
{
    public sealed class DataFlowExporter : BaseExporter
    {
        public DataFlowExporter(DataExporter exporter, string instance, MelletraDataCache cache, CancellationTokenSource token)
            : base(exporter, instance, cache, token)
        {
            this.SheetName = "Data Flows";

            // The list holds 28 headers, and each row written in FetchData supplies exactly 28
            // cells. Adding, removing or reordering a header means changing the AddField sequence
            // in the same way.
            this.Header = new List<string>(28);
            this.Header.Add("Data Flow Id");
            this.Header.Add("Name");
            this.Header.Add("Description");
            this.Header.Add("Database Type");
            this.Header.Add("Dap Data Flow Id");
            this.Header.Add("Document Version");
            this.Header.Add("Responsible User Id");
            this.Header.Add("Responsible User Name");
            this.Header.Add("Run State");
            this.Header.Add("Last Execution Preview Rows");
            this.Header.Add("Last Execution Dap Id");
            this.Header.Add("Last Execution Begin Time");
            this.Header.Add("Last Execution End Time");
            this.Header.Add("Last Execution Last Updated Time");
            this.Header.Add("Last Execution Failed");
            this.Header.Add("Last Execution State");
            this.Header.Add("Last Execution Data Flow Version");
            this.Header.Add("Created Date/Time");
            this.Header.Add("Last Modified Date/Time");
            this.Header.Add("Number of Inputs");
            this.Header.Add("Number of Outputs");
            this.Header.Add("Execution Count");
            this.Header.Add("Execution Success Count");
            this.Header.Add("Hydration State");
            this.Header.Add("Enabled");
            this.Header.Add("Editable");
            this.Header.Add("Draft");
            this.Header.Add("Restricted");

            // The instance name is shown to the user while the fetch runs.
            this.ProgressBarMessage = $"Getting Data Flows from '{instance}'...";
        }

        public override async System.Threading.Tasks.Task FetchData()
        {
            // Both the flows and the users come from the shared cache. The user cache is needed
            // only to turn the responsible user id into a display name.
            var dataFlows = await this.Cache.GetDataFlowCollection();
            var users = await this.Cache.GetUserCache();

            // BeginAddData runs even when there are no flows, so an empty collection still opens
            // and closes the data block and produces no rows.
            this.BeginAddData();

            if (dataFlows != null && dataFlows.DataFlows != null && dataFlows.DataFlows.Count > 0)
            {
                // The progress bar maximum equals the number of flows. One increment per flow,
                // taken before its row is written, brings the bar to its maximum after the last
                // flow.
                this.Exporter.UpdateProgressBarMax(dataFlows.DataFlows.Count);

                foreach (var flow in dataFlows.DataFlows)
                {
                    // Cancellation is checked once per flow, so a row is either written in full or
                    // not started. A cancelled run returns from here without reaching EndAddData.
                    if (this.CancellationTokenSource.IsCancellationRequested)
                    {
                        return;
                    }

                    this.Exporter.IncrementProgressBar();

                    this.AddField(flow.Id, false);
                    this.AddField(flow.Name, true);
                    this.AddField(flow.Description, true);
                    this.AddField(flow.DatabaseType, true);
                    this.AddField(flow.DapDataFlowId, false);
                    this.AddField(flow.DocumentVersion, false);
                    this.AddField(flow.ResponsibleUserId, false);
                    // The responsible user id fills one column and the name looked up from the
                    // user cache fills the next.
                    this.AddField(GetUserName(users, flow.ResponsibleUserId), true);
                    this.AddField(flow.RunState, false);

                    // A flow that has never run has no LastExecution. Its eight last-execution
                    // columns are then filled with EmptyField so that the later columns stay under
                    // their headers.
                    if (flow.LastExecution != null)
                    {
                        this.AddField(flow.LastExecution.PreviewRows, false);
                        this.AddField(flow.LastExecution.DapDataFlowExecutionId, false);
                        this.AddField(flow.LastExecution.BeginTimeLocal, false);
                        this.AddField(flow.LastExecution.EndTimeLocal, false);
                        this.AddField(flow.LastExecution.LastUpdatedTimeLocal, false);
                        this.AddField(flow.LastExecution.Failed, false);
                        this.AddField(flow.LastExecution.State, false);
                        this.AddField(flow.LastExecution.DataFlowVersion, false);
                    }
                    else
                    {
                        // Exactly eight empty cells are written here, one for each field in the
                        // branch above, from Preview Rows through Data Flow Version.
                        this.EmptyField();
                        this.EmptyField();
                        this.EmptyField();
                        this.EmptyField();
                        this.EmptyField();
                        this.EmptyField();
                        this.EmptyField();
                        this.EmptyField();
                    }

                    this.AddField(flow.CreatedTimeLocal, false);
                    this.AddField(flow.ModifiedTimeLocal, false);
                    this.AddField(flow.NumberOfInputs, false);
                    this.AddField(flow.NumberOfOutputs, false);
                    this.AddField(flow.ExecutionCount, false);
                    this.AddField(flow.ExecutionSuccessCount, false);
                    this.AddField(flow.HydrationState, false);
                    this.AddField(flow.Enabled, false);
                    this.AddField(flow.Editable, false);
                    this.AddField(flow.Draft, false);
                    this.AddField(flow.Restricted, false);

                    // WriteRow closes the row only after all 28 fields for this flow have been
                    // added.
                    this.WriteRow();
                }
            }

            this.EndAddData();
        }
    }
}
