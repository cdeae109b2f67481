/*
 * Builds the "Data Flow Details" sheet. FetchData loads the cached data-flow collection and the
 * user map, then turns each flow into one or more rows through AddOnboardFlow. AddOnboardFlow
 * appends cells in the same order as the 33 headers set in the constructor, then calls WriteRow.
 * BeginAddData is called before any row and EndAddData after the last one. Progress advances once
 * per flow, and the cancellation token is checked before each flow.
 */
using SellaLor.Model.DataFlow;
using System.Collections.Generic;
using System.Threading.Tasks;
using SylaTra.Utilities;
using SellaLor.Model.User;
using System.Threading;

namespace SylaTra.Domain.Exporters
{
    public sealed class DataFlowDetailsExporter : BaseExporter
    {
        public DataFlowDetailsExporter(DataExporter exporter,
                                       string instance,
                                       MelletraDataCache cache,
                                       CancellationTokenSource token) : base(exporter, instance, cache, token)
        {
            SheetName = "Data Flow Details";
            // The capacity matches the 33 header entries below, and AddOnboardFlow adds exactly
            // that many cells per row in the same order, so a new column here needs a matching
            // AddField or EmptyField there.
            Header = new List<string>(33);

            Header.Add("Data Flow Id");
            Header.Add("Name");
            Header.Add("Description");
            Header.Add("Database Type");
            Header.Add("Dap Data Flow Id");
            Header.Add("Document Version");
            Header.Add("Responsible User Id");
            Header.Add("Responsible User Name");
            Header.Add("Run State");

            Header.Add("Last Execution Preview Rows");
            Header.Add("Last Execution Dap Id");
            Header.Add("Last Execution Begin Time");
            Header.Add("Last Execution End Time");
            Header.Add("Last Execution Last Updated Time");
            Header.Add("Last Execution Failed");
            Header.Add("Last Execution State");
            Header.Add("Last Execution Data Flow Version");

            Header.Add("Created Date/Time");
            Header.Add("Last Modified Date/Time");
            Header.Add("Number of Inputs");
            Header.Add("Number of Outputs");
            Header.Add("Execution Count");
            Header.Add("Execution Success Count");
            Header.Add("Hydration State");
            Header.Add("Enabled");
            Header.Add("Editable");
            Header.Add("Draft");
            Header.Add("Restricted");
            Header.Add("Input DataSet Id");
            Header.Add("Input DataSet Name");
            Header.Add("Execute On Update");
            Header.Add("Output DataSet Id");
            Header.Add("Output DataSet Name");

            ProgressBarMessage = string.Format("Getting Data Flow details from '{0}'...", instance);
        }


        public async override Task FetchData()
        {
            // Our instance
            DataFlowCollection flowCollection = await Cache.GetDataFlowCollection();
            // Loaded once per export and passed into every AddOnboardFlow call, so the responsible
            // user's name is resolved per row from this one map.
            Dictionary<long, User> userCache = await Cache.GetUserCache();

            // Prepare the sheet
            BeginAddData();
                       
            // A null collection, a null list or an empty list skips the loop, so only BeginAddData
            // and EndAddData run.
            if (flowCollection != null && flowCollection.DataFlows != null && flowCollection.DataFlows.Count > 0)
            {
                // Set the maximum
                Exporter.UpdateProgressBarMax(flowCollection.DataFlows.Count);

                foreach(OnboardFlow flow in flowCollection.DataFlows)
                {
                    if (CancellationTokenSource.IsCancellationRequested)
                        return;

                    Exporter.IncrementProgressBar();

                    // A flow with neither inputs nor outputs still gets one row, with the dataset
                    // columns blank.
                    if((flow.Inputs == null || flow.Inputs.Count <= 0) && (flow.Outputs == null || flow.Outputs.Count <= 0))
                    {
                        AddOnboardFlow(flow, userCache, null, null);
                        continue;
                    }

                    // Otherwise each input and each output gets its own row, never both in one
                    // row. A flow with 2 inputs and 1 output yields 3 rows: the first two fill the
                    // input columns and the last fills the output columns, and all three repeat
                    // the flow's own details.
                    if(flow.Inputs != null)
                    {
                        foreach(Input input in flow.Inputs)
                        {
                            AddOnboardFlow(flow, userCache, input, null);
                        }
                    }

                    if(flow.Outputs != null)
                    {
                        foreach(Output output in flow.Outputs)
                        {
                            AddOnboardFlow(flow, userCache, null, output);
                        }
                    }
                }
            }

            // Finish up
            EndAddData();
        }

        /// <summary>
        /// Appends one full row for the flow. Input and output are each optional; when one is null
        /// its columns are filled with EmptyField so later cells keep their header positions.
        /// </summary>
        public void AddOnboardFlow(OnboardFlow flow, Dictionary<long, User> userCache, Input input, Output output)
        {
            // Basic details

            AddField(flow.Id, false);
            AddField(flow.Name);
            AddField(flow.Description);
            AddField(flow.DatabaseType);
            AddField(flow.DapDataFlowId, false);
            AddField(flow.DocumentVersion, false);
            AddField(flow.ResponsibleUserId, false);
            // Looked up in the map that FetchData loaded, using the same id written in the
            // previous cell.
            AddField(GetUserName(userCache, flow.ResponsibleUserId));
            AddField(flow.RunState, false);


            // Last execution
            if(flow.LastExecution != null)
            {
                AddField(flow.LastExecution.PreviewRows, false);
                AddField(flow.LastExecution.DapDataFlowExecutionId, false);
                AddField(flow.LastExecution.BeginTimeLocal, false);
                AddField(flow.LastExecution.EndTimeLocal, false);
                AddField(flow.LastExecution.LastUpdatedTimeLocal, false);
                AddField(flow.LastExecution.Failed, false);
                AddField(flow.LastExecution.State, false);
                AddField(flow.LastExecution.DataFlowVersion, false);
            }
            else
            {
                // Eight blanks, one per Last Execution header, so a flow with no last execution
                // keeps the statistics columns aligned.
                EmptyField();
                EmptyField();
                EmptyField();
                EmptyField();
                EmptyField();
                EmptyField();
                EmptyField();
                EmptyField();
            }
            

            // Statistics
            AddField(flow.CreatedTimeLocal, false);
            AddField(flow.ModifiedTimeLocal, false);
            AddField(flow.NumberOfInputs, false);
            AddField(flow.NumberOfOutputs, false);
            AddField(flow.ExecutionCount, false);
            AddField(flow.ExecutionSuccessCount, false);

            // Status
            AddField(flow.HydrationState, false);
            AddField(flow.Enabled, false);
            AddField(flow.Editable, false);
            AddField(flow.Draft, false);
            AddField(flow.Restricted, false);

            // Dataset
            // Input
            if (input != null)
            {
                AddField(input.DataSetId, false);
                AddField(input.DataSetName);
                AddField(input.ExecuteFlowWhenUpdated, false);
            }
            else
            {
                // Three blanks, for Input DataSet Id, Input DataSet Name and Execute On Update.
                EmptyField();
                EmptyField();
                EmptyField();
            }

            // Output
            if (output != null)
            {
                AddField(output.DataSetId, false);
                AddField(output.DataSetName);
            }
            else
            {
                // Two blanks for the output columns, which are the last cells before the row is
                // written.
                EmptyField();
                EmptyField();
            }
                      

            // Write the row
            WriteRow();
        }
    }
}
