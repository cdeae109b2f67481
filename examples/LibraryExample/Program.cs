// The library example: the start of the library jobs, the public calls of the SDK (006),
// Connections (001), Rendering (002) and Utility (004) that the add-in never makes.
// It builds the connection and the client the way the add-in does (a MelletraConnection, 001's
// ClientProvider with MitaLorAuthProvider, a MitaLorClient), runs one job on the inputs given and
// prints what came back. Run it against the service's stand-in (scripts/start.sh --servers-only).
// Usage: LibraryExample.exe DOMAIN USER PASSWORD JOB [inputs...]   (the JOB names: README)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Melletra.DotNetCore.Connections.Auth;
using Melletra.DotNetCore.Connections.Client;
using SellaLor.Model.Data;
using SellaLor.Utils;

namespace LibraryExample
{
    internal static class Program
    {
        private static readonly CancellationToken None = CancellationToken.None;
        private static MelletraConnection _connection;
        private static MitaLorClient _client;

        /// <summary>
        /// Runs the job whose method is named JOB (any case) with the inputs after it; a failed call
        /// prints the library's own error and exits with 1.
        /// </summary>
        private static int Main(string[] args)
        {
            MethodInfo job = args.Length < 4 ? null : typeof(Program).GetMethod(args[3], BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.IgnoreCase);
            if (job == null || job.ReturnType != typeof(Task) || job.Name == nameof(Main))
            {
                Console.Error.WriteLine("Usage: LibraryExample.exe DOMAIN USER PASSWORD JOB [inputs...]");
                return 2;
            }

            _connection = new MelletraConnection { Domain = args[0], Username = args[1], Password = args[2] };
            using (_client = new ClientProvider(MitaLorAuthProvider.Instance).CreateClient(_connection))
            {
                try
                {
                    ((Task)job.Invoke(null, new object[] { args.Skip(4).ToArray() })).GetAwaiter().GetResult();
                    return 0;
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("Error: " + (ex is TargetInvocationException ? ex.InnerException : ex).Message);
                    return 1;
                }
            }
        }

        // ---- jobs: one short method each, named as the README lists them ----

        // jobs 12-15: datasets, upload, query and export, data files
        private static async Task CreateDataset(string[] inputs)
        {
            var id = await _client.CreateDatasetAsync(inputs[0], "api", "Created by the library example", SchemaOf(inputs.Skip(1)));
            Console.WriteLine("Created dataset " + id);
            await PrintDataset(id);
        }

        private static async Task UpdateDataset(string[] inputs)
        {
            var id = inputs[0];
            await _client.DataSets.UpdateDataSetDefinitionAsync(None, id, new DataSetUpdateProperties { Name = inputs[1], Description = inputs[2] });
            var owner = (await _client.GetUsersAsync()).FirstOrDefault(u => string.Equals(u.EmailAddress, inputs[3], StringComparison.OrdinalIgnoreCase));
            await _client.DataSets.SetDataSetOwnerAsync(None, id, owner?.Id ?? 0);
            if (inputs.Length > 4) await _client.UpdateSchemaAsync(id, SchemaOf(inputs.Skip(4)));
            await PrintDataset(id);
        }

        private static async Task Dataset(string[] inputs)
        {
            var id = inputs[0];
            var sets = _client.DataSets;
            await PrintDataset(id);
            var versions = await sets.GetHistoryAsync(None, id);
            foreach (var v in versions)
                Console.WriteLine("version {0}: {1} {2}, {3} rows {4}", v.DataVersionId, v.Recorded, v.Status, v.RowCount, v.StatusMessage);
            if (versions.Count > 0)
            {
                var status = await sets.GetDataVersionStatusAsync(None, id, versions.Last().DataVersionId);
                Console.WriteLine("latest version status: {0} {1}", status.StatusCode, status.Message);
            }
            var summary = await sets.GetDataSetHistorySummaryAsync(None, id);
            Console.WriteLine("history summary: last run {0} (success {1}), last success {2}", summary.LastExecution?.ImportId, summary.LastExecution?.Success, summary.LastSuccessfulExecution?.ImportId);
            foreach (var run in await sets.GetDataSetHistoryAsync(None, id, 3))
                Console.WriteLine("import {0}: {1} {2}", run.Id, run.Started, run.CurrentState);
            Console.WriteLine("owners: " + string.Join(", ", await sets.GetDataSetOwnersAsync(None)));
            Console.WriteLine("display types: " + string.Join(", ", await sets.GetDataSetTypesAsync(None)));
            foreach (var p in await sets.GetConnectionProviders(None))
                Console.WriteLine("provider {0}: {1}", p.Key, string.Join(", ", p.Accounts.Select(a => a.DisplayName + " " + a.DataSourceCount)));
        }

        private static async Task Upload(string[] inputs)
        {
            var sets = _client.DataSets;
            sets.PartUploaded += (s, e) => Console.WriteLine("part uploaded: {0} bytes, {1} gzipped", e.UncompressedBytes, e.CompressedBytes);
            sets.Indexed += (s, e) => Console.WriteLine("indexed: {0} rows, {1} columns", e.Rows, e.Columns);
            using (var file = File.OpenRead(inputs[1]))
                await sets.PartitionAndUploadStreamAsync(None, inputs[0], file, true, inputs.Contains("append"), true,
                    int.TryParse(inputs.Last(), out var rowsPerPart) && inputs.Length > 2 ? rowsPerPart : 100000);
            await PrintLatestVersion(inputs[0]);
        }

        private static async Task ClearDataset(string[] inputs)
        {
            await _client.DataSets.ClearDataSetAsync(None, inputs[0]);
            await PrintLatestVersion(inputs[0]);
        }

        private static async Task DataUnchanged(string[] inputs)
        {
            await _client.DataSets.SendDataUnchangedStatusAsync(None, inputs[0]);
            await PrintLatestVersion(inputs[0]);
        }

        private static async Task Query(string[] inputs) => PrintTable(await _client.QueryDataSetAsync(inputs[0], QueryOf(inputs.Skip(1))));

        private static async Task Sumo(string[] inputs) => PrintTable(await _client.DataSets.QuerySumoTableAsync(None, inputs[0], QueryOf(inputs.Skip(1))));

        private static async Task Export(string[] inputs)
        {
            var file = await _client.DownloadDataSetAsFileAsync(inputs[0]);
            File.Copy(file.FullName, inputs[1], true);
            file.Delete();
            var lines = File.ReadAllLines(inputs[1]);
            Console.WriteLine("wrote {0}: a header and {1} rows", Path.GetFullPath(inputs[1]), lines.Length - 1);
            foreach (var line in lines.Take(6)) Console.WriteLine(line);
        }

        private static async Task DataFile(string[] inputs)
        {
            await _client.EnsureAuthenticatedAsync(None); // the data file upload sends the client's sign-in as it stands
            var id = await _client.DataFile.Upload(None, File.OpenRead(inputs[0]), inputs.Length > 1 ? inputs[1] : "application/octet-stream",
                inputs.Length > 2 ? inputs[2] : Path.GetFileName(inputs[0]), inputs.Length > 3 ? inputs[3] : null);
            Console.WriteLine("uploaded {0} ({1} bytes) as data file {2}", inputs[0], new FileInfo(inputs[0]).Length, id.DataFileID);
        }

        /// <summary>A schema from "Name:TYPE" columns (STRING, LONG, DOUBLE, DECIMAL, DATE, DATETIME).</summary>
        private static Schema SchemaOf(IEnumerable<string> columns)
        {
            var schema = new Schema();
            foreach (var column in columns)
            {
                var at = column.LastIndexOf(':');
                schema.AddColumn(column.Substring(0, Math.Max(at, 0)), (DataType)Enum.Parse(typeof(DataType), column.Substring(at + 1), true), new Schema.Metadata());
            }
            return schema;
        }

        /// <summary>
        /// A query built with DataQueryBuilder from terms: COLUMN; sum|avg|min|max|count:COLUMN;
        /// hour|day|week|month|quarter|year:COLUMN (a date grain column and its group); group:COLUMN;
        /// where:CONDITION, or or:CONDITION to join it to the next one with OR (COLUMN, then = != &gt; &gt;= &lt; &lt;=
        /// or ~ for LIKE, then the value; = and != take several values as A|B); order:[-][AGGREGATE:]COLUMN
        /// (- for descending); limit:N.
        /// </summary>
        private static DataQueryRequest QueryOf(IEnumerable<string> terms)
        {
            var q = new DataQueryBuilder();
            foreach (var term in terms)
            {
                var at = term.IndexOf(':');
                string kind = at < 0 ? "" : term.Substring(0, at).ToUpperInvariant(), arg = term.Substring(at + 1);
                if (at < 0) q.AddColumn(term);
                else if (Enum.TryParse(kind, out DataQueryBuilder.AggregateType aggregate)) q.AddColumn(aggregate, arg);
                else if (Enum.TryParse(kind, out DataQueryBuilder.Interval grain)) q.AddCompleteDateGrainGroupBy(arg, grain);
                else if (kind == "GROUP") q.AddGroupBy(arg);
                else if (kind == "LIMIT") q.QueryRequest.Limit.Limit = int.Parse(arg);
                else if (kind == "ORDER")
                {
                    var direction = arg.StartsWith("-") ? DataQueryBuilder.OrderDirection.DESCENDING : DataQueryBuilder.OrderDirection.ASCENDING;
                    var parts = arg.TrimStart('-').Split(new[] { ':' }, 2);
                    if (parts.Length == 1) q.AddOrderBy(direction, parts[0]);
                    else q.AddOrderBy(direction, (DataQueryBuilder.AggregateType)Enum.Parse(typeof(DataQueryBuilder.AggregateType), parts[0], true), parts[1]);
                }
                else if (kind == "WHERE" || kind == "OR")
                {
                    var type = kind == "OR" ? DataQueryBuilder.WhereExpresstionType.OR : DataQueryBuilder.WhereExpresstionType.AND;
                    var m = Regex.Match(arg, "^(.+?)(>=|<=|!=|=|>|<|~)(.*)$");
                    if (!m.Success) throw new ArgumentException("Not a condition: " + arg);
                    string column = m.Groups[1].Value, value = m.Groups[3].Value;
                    var values = value.Split('|').ToList();
                    switch (m.Groups[2].Value)
                    {
                        case "=": if (values.Count > 1) q.AddWhereIn(column, values, type); else q.AddWhereEquals(column, value, type); break;
                        case "!=": if (values.Count > 1) q.AddWhereNotIn(column, values, type); else q.AddWhereNotEquals(column, value, type); break;
                        case ">": q.AddWhereGreaterThan(column, value, type); break;
                        case ">=": q.AddWhereGreaterThanOrEquals(column, value, type); break;
                        case "<": q.AddWhereLessThan(column, value, type); break;
                        case "<=": q.AddWhereLessThanOrEquals(column, value, type); break;
                        default: q.AddWhereLike(column, value, type); break;
                    }
                }
                else throw new ArgumentException("Not a query term: " + term);
            }
            return q.QueryRequest;
        }

        private static async Task PrintDataset(string id)
        {
            var d = await _client.GetDatasetV3Async(id);
            Console.WriteLine("{0} \"{1}\" ({2}), owner {3}, {4} rows, {5}", d.Id, d.Name, d.DisplayType, d.Owner, d.RowCount, d.Description);
            Console.Write((await _client.GetSchemaAsync(id)).ToString());
        }

        private static async Task PrintLatestVersion(string id)
        {
            var v = (await _client.DataSets.GetHistoryAsync(None, id)).Last();
            var status = await _client.DataSets.GetDataVersionStatusAsync(None, id, v.DataVersionId);
            Console.WriteLine("version {0}: {1} {2}, {3} rows now", v.DataVersionId, status.StatusCode, status.Message, (await _client.GetDatasetAsync(id)).RowCount);
        }

        private static void PrintTable(DataQueryResponse table)
        {
            Console.WriteLine(string.Join(" | ", table.Columns));
            foreach (var row in table.Data) Console.WriteLine(string.Join(" | ", row.Select(v => (object)v ?? "null")));
            Console.WriteLine("{0} rows", table.RowCount);
        }
    }
}
