// The library example: the start of the library jobs, the public calls of the SDK (SellaLor),
// Melletra.DotNetCore.Connections, .Rendering.Utility and .Utility that the add-in never makes.
// It builds the connection and the client the way the add-in does (a MelletraConnection, Connections'
// ClientProvider with MitaLorAuthProvider, a MitaLorClient), runs one job on the inputs given and
// prints what came back. Run it against the service's stand-in (scripts/start.sh --servers-only).
// Usage: LibraryExample.exe DOMAIN USER PASSWORD JOB [inputs...]   (the JOB names: README)
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Melletra.DotNetCore.Connections.Account;
using Melletra.DotNetCore.Connections.Auth;
using Melletra.DotNetCore.Connections.Client;
using Melletra.DotNetCore.Connections.Helpers;
using Melletra.DotNetCore.Rendering.Utility;
using Melletra.DotNetCore.Rendering.Utility.Domain;
using Melletra.DotNetCore.Utility;
using SellaLor.Auth;
using SellaLor.Manager;
using SellaLor.Model.Auth;
using SellaLor.Model.Auth.Request;
using SellaLor.Model.Data;
using SellaLor.Model.Resource;
using SellaLor.Model.User;
using SellaLor.Utils;

namespace LibraryExample
{
    /// <summary>
    /// Runs one of its own private static Task-returning methods, chosen by the name given as the
    /// fourth argument, against a single signed-in client. Main builds the shared connection from
    /// the first three arguments and creates the client through the shared provider. It passes
    /// every later argument to the chosen job as its inputs array. Jobs read the static connection
    /// and client; a few build extra clients through the same provider with other credentials,
    /// tokens or sessions and dispose those themselves. Helpers turn text terms into schemas and
    /// queries and print results. A failing job makes the process exit with 1, and a bad usage with
    /// 2.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Short alias passed as the cancellation token to every SDK call that takes one, so none
        /// of the calls can be cancelled.
        /// </summary>
        private static readonly CancellationToken None = CancellationToken.None;
        /// <summary>
        /// Set once in Main from the command line. Jobs read its Domain, Username and Password to
        /// build URLs, second clients and saved-connection lookups.
        /// </summary>
        private static MelletraConnection _connection;
        /// <summary>
        /// Assigned inside Main's using block, so it is disposed when the chosen job's task has
        /// completed. Jobs must not keep it beyond that.
        /// </summary>
        private static MitaLorClient _client;
        /// <summary>
        /// One provider for the whole run. Main's client and the extra clients in ReplicateUsers,
        /// PrintSessionUser, OAuth and the unauthenticated sign-in jobs all come from it.
        /// </summary>
        private static readonly ClientProvider Provider = new ClientProvider(MitaLorAuthProvider.Instance);

        /// <summary>
        /// Runs the job whose method is named JOB (any case) with the inputs after it; a failed call
        /// prints the library's own error and exits with 1.
        /// </summary>
        private static int Main(string[] args)
        {
            // With fewer than four arguments there is no job name. The lookup ignores case, so
            // "query" finds Query. Only non-public static methods are searched.
            MethodInfo job = args.Length < 4 ? null : typeof(Program).GetMethod(args[3], BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.IgnoreCase);
            // The return type must be exactly Task, so void printers, SchemaOf, QueryOf, JobConfig
            // and OAuthConnection (Task of a result) are never run as jobs.
            if (job == null || job.ReturnType != typeof(Task) || job.Name == nameof(Main))
            {
                Console.Error.WriteLine("Usage: LibraryExample.exe DOMAIN USER PASSWORD JOB [inputs...]");
                return 2;
            }

            // The connection is built before any job runs, because jobs and the provider both read
            // it.
            _connection = new MelletraConnection { Domain = args[0], Username = args[1], Password = args[2] };
            using (_client = Provider.CreateClient(_connection))
            {
                try
                {
                    ((Task)job.Invoke(null, new object[] { args.Skip(4).ToArray() })).GetAwaiter().GetResult();
                    return 0;
                }
                catch (Exception ex)
                {
                    // Reflection wraps an exception thrown before the job's first await in
                    // TargetInvocationException, so the inner message is printed. An exception
                    // raised after an await arrives unwrapped through GetResult.
                    Console.Error.WriteLine("Error: " + (ex is TargetInvocationException ? ex.InnerException : ex).Message);
                    return 1;
                }
            }
        }

        // ---- jobs: one short method each, named as the README lists them ----

        // datasets, upload, query and export, data files
        private static async Task CreateDataset(string[] inputs)
        {
            // Inputs: the dataset name, then any number of "Name:TYPE" column terms that SchemaOf
            // turns into the initial schema.
            var id = await _client.CreateDatasetAsync(inputs[0], "api", "Created by the library example", SchemaOf(inputs.Skip(1)));
            Console.WriteLine("Created dataset " + id);
            // Reads the new dataset back so the output shows what the server stored, not what was
            // sent.
            await PrintDataset(id);
        }

        private static async Task UpdateDataset(string[] inputs)
        {
            // Inputs: id, new name, new description, owner email, then optional column terms for a
            // replacement schema.
            var id = inputs[0];
            await _client.DataSets.UpdateDataSetDefinitionAsync(None, id, new DataSetUpdateProperties { Name = inputs[1], Description = inputs[2] });
            // The owner is matched by email, ignoring case, against the full user list. The first
            // match wins.
            var owner = (await _client.GetUsersAsync()).FirstOrDefault(u => string.Equals(u.EmailAddress, inputs[3], StringComparison.OrdinalIgnoreCase));
            // With no matching email the owner id sent is 0.
            await _client.DataSets.SetDataSetOwnerAsync(None, id, owner?.Id ?? 0);
            // The schema is replaced only when at least one column term follows the email.
            // Otherwise it is left as it is.
            if (inputs.Length > 4) await _client.UpdateSchemaAsync(id, SchemaOf(inputs.Skip(4)));
            await PrintDataset(id);
        }

        private static async Task Dataset(string[] inputs)
        {
            var id = inputs[0];
            var sets = _client.DataSets;
            await PrintDataset(id);
            // The code treats the last entry of the history list as the latest version. The same
            // ordering is assumed in PrintLatestVersion.
            var versions = await sets.GetHistoryAsync(None, id);
            foreach (var v in versions)
                Console.WriteLine("version {0}: {1} {2}, {3} rows {4}", v.DataVersionId, v.Recorded, v.Status, v.RowCount, v.StatusMessage);
            // Without this guard, Last would throw on a dataset that has no versions yet.
            if (versions.Count > 0)
            {
                var status = await sets.GetDataVersionStatusAsync(None, id, versions.Last().DataVersionId);
                Console.WriteLine("latest version status: {0} {1}", status.StatusCode, status.Message);
            }
            var summary = await sets.GetDataSetHistorySummaryAsync(None, id);
            // Either execution may be missing, and the null-conditional reads then print blank
            // fields instead of throwing.
            Console.WriteLine("history summary: last run {0} (success {1}), last success {2}", summary.LastExecution?.ImportId, summary.LastExecution?.Success, summary.LastSuccessfulExecution?.ImportId);
            foreach (var run in await sets.GetDataSetHistoryAsync(None, id, 3))
                Console.WriteLine("import {0}: {1} {2}", run.Id, run.Started, run.CurrentState);
            Console.WriteLine("owners: " + string.Join(", ", await sets.GetDataSetOwnersAsync(None)));
            Console.WriteLine("display types: " + string.Join(", ", await sets.GetDataSetTypesAsync(None)));
            // Each connection provider is printed with its accounts and how many data sources each
            // one feeds.
            foreach (var p in await sets.GetConnectionProviders(None))
                Console.WriteLine("provider {0}: {1}", p.Key, string.Join(", ", p.Accounts.Select(a => a.DisplayName + " " + a.DataSourceCount)));
        }

        private static async Task Upload(string[] inputs)
        {
            var sets = _client.DataSets;
            // Both handlers are attached before the upload starts, so progress from every part and
            // from indexing is printed while the upload runs.
            sets.PartUploaded += (s, e) => Console.WriteLine("part uploaded: {0} bytes, {1} gzipped", e.UncompressedBytes, e.CompressedBytes);
            sets.Indexed += (s, e) => Console.WriteLine("indexed: {0} rows, {1} columns", e.Rows, e.Columns);
            using (var file = File.OpenRead(inputs[1]))
                await sets.PartitionAndUploadStreamAsync(None, inputs[0], file, true, inputs.Contains("append"), true,
                    int.TryParse(inputs.Last(), out var rowsPerPart) && inputs.Length > 2 ? rowsPerPart : 100000);
            // PrintLatestVersion shows the version the upload produced and the dataset's new row
            // count.
            await PrintLatestVersion(inputs[0]);
        }

        private static async Task ClearDataset(string[] inputs)
        {
            // Clearing also goes through PrintLatestVersion, so the printed count shows the effect
            // of the clear.
            await _client.DataSets.ClearDataSetAsync(None, inputs[0]);
            await PrintLatestVersion(inputs[0]);
        }

        private static async Task DataUnchanged(string[] inputs)
        {
            // Marks the data as unchanged. The version it records is printed the same way as an
            // upload.
            await _client.DataSets.SendDataUnchangedStatusAsync(None, inputs[0]);
            await PrintLatestVersion(inputs[0]);
        }

        /// <summary>
        /// The first input is the dataset id and every further input is a QueryOf term, for example
        /// "Region" "sum:Revenue" "order:-sum:Revenue" "limit:5".
        /// </summary>
        private static async Task Query(string[] inputs) => PrintTable(await _client.QueryDataSetAsync(inputs[0], QueryOf(inputs.Skip(1))));

        /// <summary>
        /// Takes the same terms as Query, but sends them to the SUMO table endpoint instead.
        /// </summary>
        private static async Task Sumo(string[] inputs) => PrintTable(await _client.DataSets.QuerySumoTableAsync(None, inputs[0], QueryOf(inputs.Skip(1))));

        private static async Task Export(string[] inputs)
        {
            // The SDK writes the export to a file of its own. That file is copied to the requested
            // path, overwriting any file already there, and then deleted.
            var file = await _client.DownloadDataSetAsFileAsync(inputs[0]);
            File.Copy(file.FullName, inputs[1], true);
            file.Delete();
            var lines = File.ReadAllLines(inputs[1]);
            // The first line is taken as the header, so 11 lines are reported as 10 rows.
            Console.WriteLine("wrote {0}: a header and {1} rows", Path.GetFullPath(inputs[1]), lines.Length - 1);
            // At most six lines are echoed: the header and up to five rows.
            foreach (var line in lines.Take(6)) Console.WriteLine(line);
        }

        private static async Task DataFile(string[] inputs)
        {
            await _client.EnsureAuthenticatedAsync(None); // the data file upload sends the client's sign-in as it stands
            // Inputs: path, then an optional content type (default application/octet-stream), file
            // name (default the path's file name) and a last value that is null when not given.
            var id = await _client.DataFile.Upload(None, File.OpenRead(inputs[0]), inputs.Length > 1 ? inputs[1] : "application/octet-stream",
                inputs.Length > 2 ? inputs[2] : Path.GetFileName(inputs[0]), inputs.Length > 3 ? inputs[3] : null);
            Console.WriteLine("uploaded {0} ({1} bytes) as data file {2}", inputs[0], new FileInfo(inputs[0]).Length, id.DataFileID);
        }

        /// <summary>A schema from "Name:TYPE" columns (STRING, LONG, DOUBLE, DECIMAL, DATE, DATETIME).</summary>
        private static Schema SchemaOf(IEnumerable<string> columns)
        {
            // Columns are added in the order they are given, which becomes the schema's column
            // order.
            var schema = new Schema();
            foreach (var column in columns)
            {
                // LastIndexOf is used so a column name may itself contain colons. "a:b:LONG" gives
                // name "a:b" and type LONG.
                var at = column.LastIndexOf(':');
                // The type is parsed ignoring case, and an unknown type throws ArgumentException.
                // A term with no colon gives an empty name, and the whole term is read as the
                // type.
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
            // All terms are applied to one builder, and its request is returned as the result. The
            // order of the terms decides the order in which columns, groups and orderings are
            // added.
            var q = new DataQueryBuilder();
            foreach (var term in terms)
            {
                // Only the first colon separates the kind, so the argument may hold more colons,
                // as in "order:-sum:Revenue".
                var at = term.IndexOf(':');
                // With no colon, at is -1, and arg becomes the whole term.
                string kind = at < 0 ? "" : term.Substring(0, at).ToUpperInvariant(), arg = term.Substring(at + 1);
                // The checks run in this order: bare column, aggregate name, date grain name, then
                // the fixed words. A kind matching an enum member never reaches the later checks.
                // The enum parses are case-sensitive on the upper-cased kind.
                if (at < 0) q.AddColumn(term);
                else if (Enum.TryParse(kind, out DataQueryBuilder.AggregateType aggregate)) q.AddColumn(aggregate, arg);
                else if (Enum.TryParse(kind, out DataQueryBuilder.Interval grain)) q.AddCompleteDateGrainGroupBy(arg, grain);
                else if (kind == "GROUP") q.AddGroupBy(arg);
                else if (kind == "LIMIT") q.QueryRequest.Limit.Limit = int.Parse(arg);
                else if (kind == "ORDER")
                {
                    // A leading "-" makes the ordering descending and is trimmed before the rest
                    // is split.
                    var direction = arg.StartsWith("-") ? DataQueryBuilder.OrderDirection.DESCENDING : DataQueryBuilder.OrderDirection.ASCENDING;
                    // Splits into at most two parts. "-sum:Revenue" gives ["sum", "Revenue"],
                    // which is descending by the sum of Revenue.
                    var parts = arg.TrimStart('-').Split(new[] { ':' }, 2);
                    // Unlike aggregate terms, the aggregate here is parsed ignoring case, and an
                    // unknown name throws.
                    if (parts.Length == 1) q.AddOrderBy(direction, parts[0]);
                    else q.AddOrderBy(direction, (DataQueryBuilder.AggregateType)Enum.Parse(typeof(DataQueryBuilder.AggregateType), parts[0], true), parts[1]);
                }
                else if (kind == "WHERE" || kind == "OR")
                {
                    // "or:" joins its condition with OR and "where:" with AND.
                    var type = kind == "OR" ? DataQueryBuilder.WhereExpresstionType.OR : DataQueryBuilder.WhereExpresstionType.AND;
                    // The lazy column group stops at the first operator. Two-character operators
                    // come before "=", ">" and "<" in the list, so "Sales>=10" splits as Sales,
                    // ">=", "10", not as ">" with value "=10".
                    var m = Regex.Match(arg, "^(.+?)(>=|<=|!=|=|>|<|~)(.*)$");
                    if (!m.Success) throw new ArgumentException("Not a condition: " + arg);
                    string column = m.Groups[1].Value, value = m.Groups[3].Value;
                    // A value with a pipe becomes a list: "Region=East|West" has two values and
                    // becomes an IN condition. A value without a pipe stays a single value.
                    var values = value.Split('|').ToList();
                    switch (m.Groups[2].Value)
                    {
                        // Only a one-element list falls through to a plain equality, which is sent
                        // with the unsplit value.
                        case "=": if (values.Count > 1) q.AddWhereIn(column, values, type); else q.AddWhereEquals(column, value, type); break;
                        case "!=": if (values.Count > 1) q.AddWhereNotIn(column, values, type); else q.AddWhereNotEquals(column, value, type); break;
                        case ">": q.AddWhereGreaterThan(column, value, type); break;
                        case ">=": q.AddWhereGreaterThanOrEquals(column, value, type); break;
                        case "<": q.AddWhereLessThan(column, value, type); break;
                        case "<=": q.AddWhereLessThanOrEquals(column, value, type); break;
                        // Only "~" reaches this branch, because the regex accepts no other
                        // operator.
                        default: q.AddWhereLike(column, value, type); break;
                    }
                }
                else throw new ArgumentException("Not a query term: " + term);
            }
            // The builder's request object itself is returned, including any limit that was set
            // directly on it.
            return q.QueryRequest;
        }

        private static async Task PrintDataset(string id)
        {
            // The V3 call supplies the display type and owner shown on the printed line.
            var d = await _client.GetDatasetV3Async(id);
            Console.WriteLine("{0} \"{1}\" ({2}), owner {3}, {4} rows, {5}", d.Id, d.Name, d.DisplayType, d.Owner, d.RowCount, d.Description);
            // Write adds no newline, so the line breaks come from the schema text itself.
            Console.Write((await _client.GetSchemaAsync(id)).ToString());
        }

        private static async Task PrintLatestVersion(string id)
        {
            // Takes the last history entry, so the dataset must already have at least one version.
            // On an empty history Last throws.
            var v = (await _client.DataSets.GetHistoryAsync(None, id)).Last();
            var status = await _client.DataSets.GetDataVersionStatusAsync(None, id, v.DataVersionId);
            // The row count comes from a separate dataset read, made after the status call.
            Console.WriteLine("version {0}: {1} {2}, {3} rows now", v.DataVersionId, status.StatusCode, status.Message, (await _client.GetDatasetAsync(id)).RowCount);
        }

        private static void PrintTable(DataQueryResponse table)
        {
            // The column names form a header line, joined the same way as the rows.
            Console.WriteLine(string.Join(" | ", table.Columns));
            // Each cell is cast to object so null can fall back to the text "null" whatever the
            // element type.
            foreach (var row in table.Data) Console.WriteLine(string.Join(" | ", row.Select(v => (object)v ?? "null")));
            // RowCount comes from the response itself; the code does not count the printed rows.
            Console.WriteLine("{0} rows", table.RowCount);
        }

        // ---- agents and jobs, push channel, Buzz, data access keys and replication ----
        private static void Print(SellaLor.Model.Agent.Agent a) =>
            Console.WriteLine($"agent {a.Id} '{a.Name}' ({a.Type}), owner {a.OwnerId}, {a.LocalAccount} at {a.IPAddress}, " +
                $"started {(a.StartedUnixTimestampExtendedUtc == 0 ? "never" : a.StartedDateTimeUtc.ToString("u"))}, DSNs: {string.Join(", ", a.DSNs ?? new System.Collections.Generic.List<string>())}");

        /// <summary>
        /// Each missing date prints as "never" and a missing schedule as "none", so jobs that have
        /// never run still print a full line.
        /// </summary>
        private static void Print(SellaLor.Model.Agent.AgentJob j) =>
            Console.WriteLine($"job {j.Id} '{j.Name}' of agent {j.AgentId}, schedule: {j.Schedule ?? "none"}, " +
                $"last run: {j.LastRunDateTimeUtc?.ToString("u") ?? "never"}, last success: {j.LastSuccessfulRunTimeUtc?.ToString("u") ?? "never"}, config ({j.ConfigType}): {j.JobConfig}");

        /// <summary>
        /// Two inputs are passed through unchanged to the create call, and the created agent is
        /// printed.
        /// </summary>
        private static async Task CreateAgent(string[] inputs) => Print(await _client.Agents.CreateAsync(None, inputs[0], inputs[1]));

        /// <summary>
        /// Both filters are optional, and ElementAtOrDefault passes null for any that is missing.
        /// </summary>
        private static async Task Agents(string[] inputs) =>
            (await _client.Agents.GetAsync(None, inputs.ElementAtOrDefault(0), inputs.ElementAtOrDefault(1))).ForEach(Print);

        /// <summary>
        /// The single input must parse as a long agent id; anything else throws FormatException.
        /// </summary>
        private static async Task Agent(string[] inputs) => Print(await _client.Agents.GetAsync(None, long.Parse(inputs[0])));

        /// <summary>
        /// This is a read-modify-write. The whole agent is fetched so every field except the name
        /// goes back unchanged. It is then fetched again to show what the server stored.
        /// </summary>
        private static async Task UpdateAgent(string[] inputs)
        {
            var agent = await _client.Agents.GetAsync(None, long.Parse(inputs[0]));
            agent.Name = inputs[1];
            await _client.Agents.UpdateAsync(None, agent);
            Print(await _client.Agents.GetAsync(None, agent.Id));
        }

        /// <summary>
        /// The agent's DSN list is replaced by the inputs after the id. It becomes an empty list
        /// when only the id is given.
        /// </summary>
        private static async Task StartAgent(string[] inputs)
        {
            var agent = await _client.Agents.GetAsync(None, long.Parse(inputs[0]));
            agent.DSNs = inputs.Skip(1).ToList();
            // The start call returns the jobs the agent should run, and they are printed after the
            // refreshed agent.
            var jobs = await _client.Agents.StartAsync(None, agent);
            Print(await _client.Agents.GetAsync(None, agent.Id));
            Console.WriteLine($"{jobs.Count} job(s) to run:");
            jobs.ForEach(Print);
        }

        private static async Task DeleteAgent(string[] inputs)
        {
            await _client.Agents.DeleteAsync(None, long.Parse(inputs[0]));
            Console.WriteLine("deleted agent " + inputs[0]);
        }

        /// <summary>
        /// Every input is parsed as a long id, and all of them go in one call.
        /// </summary>
        private static async Task ShouldAutoUpdate(string[] inputs) =>
            Console.WriteLine("should auto-update: " + await _client.Agents.ShouldAutoUpdate(None, inputs.Select(long.Parse).ToArray()));

        /// <summary>The config: JSON text (an object) or any other text (XML).</summary>
        private static object JobConfig(string text) => text.TrimStart().StartsWith("{") ? (object)Newtonsoft.Json.Linq.JObject.Parse(text) : text;

        /// <summary>
        /// The config is optional, and null is sent when only the agent id and job name are given.
        /// </summary>
        private static async Task CreateJob(string[] inputs) => Print(await _client.Agents.CreateAgentJobAsync(None, long.Parse(inputs[0]),
            new SellaLor.Model.Agent.AgentJob { Name = inputs[1] }, inputs.Length > 2 ? JobConfig(inputs[2]) : null));

        /// <summary>
        /// All jobs of the one agent are printed, one line each.
        /// </summary>
        private static async Task Jobs(string[] inputs) => (await _client.Agents.GetAgentJobsAsync(None, long.Parse(inputs[0]))).ForEach(Print);

        /// <summary>
        /// Inputs: agent id, then job id, both parsed as longs.
        /// </summary>
        private static async Task Job(string[] inputs) => Print(await _client.Agents.GetAgentJobAsync(None, long.Parse(inputs[0]), long.Parse(inputs[1])));

        private static async Task JobByName(string[] inputs)
        {
            var job = await _client.Agents.GetJobByNameAsync(None, long.Parse(inputs[0]), inputs[1]);
            // The lookup yields null when no job has that name; the job then reports this instead
            // of throwing.
            if (job == null) Console.WriteLine($"agent {inputs[0]} has no job named '{inputs[1]}'");
            else Print(job);
        }

        private static async Task UpdateJob(string[] inputs)
        {
            // The whole job is fetched so the update carries every field except the new name.
            var job = await _client.Agents.GetAgentJobAsync(None, long.Parse(inputs[0]), long.Parse(inputs[1]));
            job.Name = inputs[2];
            await _client.Agents.UpdateAgentJobAsync(None, job);
            // The config is updated in a second call, only when a fourth input is given. It uses
            // the ids of the fetched job.
            if (inputs.Length > 3) await _client.Agents.UpdateAgentJobConfigAsync(None, job.AgentId, job.Id, JobConfig(inputs[3]));
            Print(await _client.Agents.GetAgentJobAsync(None, job.AgentId, job.Id));
        }

        private static async Task ScheduleJob(string[] inputs)
        {
            // Inputs: agent id, job id, schedule type (parsed ignoring case) and the schedule
            // value, which is sent as raw text.
            var schedule = new SellaLor.Model.Agent.AgentJobSchedule
            {
                Type = (SellaLor.Model.Agent.AgentJobSchedule.AgentJobScheduleType)Enum.Parse(typeof(SellaLor.Model.Agent.AgentJobSchedule.AgentJobScheduleType), inputs[2], true),
                Value = inputs[3],
            };
            await _client.Agents.UpdateAgentJobScheduleAsync(None, long.Parse(inputs[0]), long.Parse(inputs[1]), schedule);
            // Reads the job back so the printed schedule is the stored one.
            Print(await _client.Agents.GetAgentJobAsync(None, long.Parse(inputs[0]), long.Parse(inputs[1])));
        }

        private static async Task UnscheduleJob(string[] inputs)
        {
            // Removes the schedule. The reread job then prints "schedule: none" when the server
            // clears it.
            await _client.Agents.DeleteAgentJobScheduleAsync(None, long.Parse(inputs[0]), long.Parse(inputs[1]));
            Print(await _client.Agents.GetAgentJobAsync(None, long.Parse(inputs[0]), long.Parse(inputs[1])));
        }

        private static async Task DeleteJob(string[] inputs)
        {
            // Deletes the job, then echoes the ids it was given. The job is not read back.
            await _client.Agents.DeleteJobAsync(None, long.Parse(inputs[0]), long.Parse(inputs[1]));
            Console.WriteLine($"deleted job {inputs[1]} of agent {inputs[0]}");
        }

        /// <summary>Reports a run of ROWS rows; with an error text, a failed run.</summary>
        private static async Task ReportRun(string[] inputs)
        {
            // Success depends only on the number of inputs. "5 7 100" reports a successful run of
            // 100 rows; "5 7 0 boom" reports a failed run with error text "boom". The start time
            // is the current UTC time in Unix milliseconds.
            var run = new SellaLor.Model.Agent.AgentExecution
            {
                StartTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), RowCount = long.Parse(inputs[2]), Duration = 1, Successful = inputs.Length < 4,
            };
            // The error message is attached only when an error text is present, so a successful
            // run carries none.
            if (inputs.Length > 3) run.SetErrorMessage(inputs[3]);
            await _client.Agents.SendExecutionStatusAsync(None, long.Parse(inputs[0]), long.Parse(inputs[1]), run);
            Print(await _client.Agents.GetAgentJobAsync(None, long.Parse(inputs[0]), long.Parse(inputs[1])));
        }

        private static async Task Runs(string[] inputs)
        {
            // Inputs: agent id, job id, and an optional count that defaults to 10.
            var history = await _client.Agents.GetJobExecutionHistoryAsync(None, long.Parse(inputs[0]), long.Parse(inputs[1]), inputs.Length > 2 ? long.Parse(inputs[2]) : 10);
            // The total covers every run, while the list holds only the runs returned by this
            // call.
            Console.WriteLine($"{history.MeataData.TotalResults} run(s) in all, the latest {history.Executions.Count}:");
            foreach (var run in history.Executions)
                Console.WriteLine($"  run {run.ExecutionId} at {DateTimeOffset.FromUnixTimeMilliseconds(run.StartTime):u}: {(run.Successful ? "succeeded" : "failed")}, {run.RowCount} rows");
        }

        /// <summary>KIND disabled, error, success or norows; TEXT is the error message, or on success the dataset's name.</summary>
        private static async Task Notify(string[] inputs)
        {
            // Recipients come as one comma-separated input.
            var recipients = inputs[1].Split(',').ToList();
            var now = DateTime.UtcNow.ToString("u");
            var run = new SellaLor.Model.Agent.AgentExecutionNotification();
            // "disabled" and "error" have their own calls. Any other kind, even a mistyped one,
            // sends the success notification, flagged as a no-rows run only for "norows".
            if (inputs[0] == "disabled")
            {
                var disabled = new SellaLor.Model.Agent.AgentJobsDisabledNotification();
                // The jobs count is text, and this notification reports a single disabled job.
                disabled.Parameters.JobsCount = "1";
                disabled.Parameters.Created = now;
                disabled.Parameters.ErrorMessages.Add(inputs[2]);
                await _client.Agents.SendJobsDisabledNotificationAsync(None, recipients, disabled);
            }
            else if (inputs[0] == "error")
            {
                run.Parameters.Created = now;
                run.AddErrorMessage(inputs[2]);
                await _client.Agents.SendJobErrorNotification(None, recipients, run);
            }
            else
            {
                run.Parameters.Created = now;
                run.Parameters.DataSourceName = inputs[2];
                await _client.Agents.SendJobSuccessNotification(None, recipients, run, inputs[0] == "norows");
            }
            Console.WriteLine($"sent the {inputs[0]} notification to {inputs[1]}");
        }

        /// <summary>Connects to the agent's channel, binds EVENT, sends it with TEXT and prints what comes back.</summary>
        private static async Task Push(string[] inputs)
        {
            // Completion sources turn the callbacks into awaitable results. TrySet calls are used
            // because the handlers can fire more than once and only the first result counts.
            var connected = new TaskCompletionSource<bool>();
            var received = new TaskCompletionSource<SellaLor.Model.Pusher.PusherBindEventArgs>();
            // Both handlers are attached before Connect, so a connect or error message that
            // arrives at once is not missed.
            _client.RequestProgress += (message, items) =>
            {
                if (message.StartsWith("Pusher successfully connected")) connected.TrySetResult(true);
                // A pusher error fails the connected task, so the later await rethrows it as the
                // job's error.
                if (message.StartsWith("Pusher error")) connected.TrySetException(new Exception(string.Format(message, items)));
            };
            _client.Pusher.OnPusherEvent += (sender, e) => received.TrySetResult(e);
            await _client.Pusher.Connect(None, long.Parse(inputs[0]));
            _client.Pusher.Bind(inputs[1]);
            // Whichever task finishes first wins, and the channel gets 15 seconds to connect
            // before the job fails.
            if (await Task.WhenAny(connected.Task, Task.Delay(15000)) != connected.Task) throw new TimeoutException("The push channel did not connect.");
            // Awaiting again surfaces a connection error that completed the task with an
            // exception; a timeout is already handled above.
            await connected.Task;
            // The event is sent under the name just bound, with an object holding the text.
            await _client.Pusher.SendEvent(inputs[1], new { text = inputs[2] }, false);
            if (await Task.WhenAny(received.Task, Task.Delay(15000)) != received.Task) throw new TimeoutException("No event came back on the channel.");
            // Result does not block here, because WhenAny has already shown the task completed.
            Console.WriteLine($"received '{received.Task.Result.EventName}' on the channel: {received.Task.Result.Data}");
        }

        private static async Task BuzzChannels(string[] inputs)
        {
            // Each channel's last-updated value is read as Unix milliseconds.
            foreach (var c in (await _client.Buzz.GetChannelsAsync(None)).channels)
                Console.WriteLine($"{c.Id} '{c.Title}' ({c.Type}): {c.ReplyCount} message(s), last updated {DateTimeOffset.FromUnixTimeMilliseconds(c.LastUpdated):u}");
        }

        /// <summary>Posts TEXT to the channel (about the page PAGE_ID when given), then lists the channels.</summary>
        private static async Task BuzzPost(string[] inputs)
        {
            // Inputs: channel id, message text, and an optional page id, which is null when
            // missing.
            await _client.Buzz.CreateBuzzMessageAsync(None, inputs[0], new SellaLor.Model.Buzz.BuzzComment(inputs[1], inputs.ElementAtOrDefault(2)));
            // BuzzChannels ignores its inputs and only lists the channels.
            await BuzzChannels(inputs);
        }

        /// <summary>Grants USER_ID a data access key to the dataset, with a random salt and init vector.</summary>
        private static async Task CreateDataKey(string[] inputs)
        {
            // 32 random bytes are split into two 16-byte halves, each Base64-encoded to 24
            // characters, for the salt and the init vector.
            var random = new byte[32];
            new Random().NextBytes(random);
            // Inputs: dataset id first, then the user id; the constructor takes them in the
            // opposite order.
            await _client.Users.CreateUserDataAccessAsync(None, new SellaLor.Model.User.UserDataKey(long.Parse(inputs[1]), inputs[0],
                Convert.ToBase64String(random, 0, 16), Convert.ToBase64String(random, 16, 16), null, null, "AES", null));
            await DataKeys(inputs);
        }

        private static async Task DataKeys(string[] inputs)
        {
            // All access keys on the dataset are listed, so the output also shows keys granted
            // earlier.
            var keys = await _client.Users.GetUserDataAccessAsync(None, inputs[0]);
            Console.WriteLine($"{keys.Count} data access key(s) for dataset {inputs[0]}");
            keys.ForEach(k => Console.WriteLine($"  user {k.OwnerId}: {k.Algorithm}, salt {k.Salt}, granted by {k.CreatedByUserId}"));
        }

        private static async Task RevokeDataKeys(string[] inputs)
        {
            // Inputs: dataset id, then the user ids whose keys are revoked. The remaining keys are
            // listed afterwards.
            await _client.Users.RevokeUserDataAccessAsync(None, inputs[0], inputs.Skip(1).Select(long.Parse).ToList());
            await DataKeys(inputs);
        }

        /// <summary>Copies the users named by EMAIL to DEST_DOMAIN (signed in there with the same user and password), with API tokens of both.</summary>
        private static async Task ReplicateUsers(string[] inputs)
        {
            // A token from the current client signs the origin client in, so replication runs with
            // API-token authentication on both sides.
            var originToken = await _client.Users.CreateApiTokenAsync(None, "user replication");
            using (var origin = Provider.CreateClient(_connection, new SellaLor.Auth.SellaLorTokenAuth(originToken.Token)))
            using (var destination = Provider.CreateClient(new MelletraConnection { Domain = inputs[0], Username = _connection.Username, Password = _connection.Password }))
            {
                var destinationToken = await destination.Users.CreateApiTokenAsync(None, "user replication");
                // Runs on the origin client, with the destination's domain and token. Each
                // remaining input is the email of a source user to copy.
                var users = await origin.ReplicateUsersAsync(inputs[0], destinationToken.Token,
                    inputs.Skip(1).Select(e => new SellaLor.Model.Resource.ReplicateUserRequest.UserDetails { SourceUserEmail = e }).ToList());
                users.ForEach(u => Console.WriteLine($"on {inputs[0]}: user {u.Id} {u.DisplayName} <{u.EmailAddress}> ({u.Role})"));
            }
        }

        // card images (Rendering.Utility), utility helpers (Utility)

        /// <summary>
        /// 23: PAGE_ID [FOLDER]. The page's cards to images under the page's filters (the progress
        /// callbacks printed), then per card its filters, detailed images, whole-card image and table
        /// or SUMO data; the badges, app cards through SvgManipulation, the pages navigation, and the
        /// filter icon and watermark overlaid on the first image. Writes each image as a PNG in FOLDER.
        /// </summary>
        private static async Task CardImages(string[] inputs)
        {
            // Without a folder argument the images are written to the current directory, which is
            // created if missing.
            string pageId = inputs[0], folder = inputs.Length > 1 ? inputs[1] : ".";
            Directory.CreateDirectory(folder);
            void Save(Bitmap bitmap, string name)
            {
                string path = Path.Combine(folder, name + ".png");
                bitmap.Save(path, ImageFormat.Png);
                Console.WriteLine($"    {path}: {bitmap.Width}x{bitmap.Height}");
            }
            // Formats each filter as column, operand, values and data source, with filters
            // separated by semicolons.
            string Show(IEnumerable<Filter> filters) => string.Join("; ", filters.Select(f => $"{f.Column} {f.Operand} {string.Join(",", f.Values)} ({f.DataSourceId})"));

            List<Card> cards = await DataUtility.GetCardsFromPage(None, pageId, _client);
            // Only a null result stops the job here. An empty list goes on and later fails in the
            // overlay step, where no image exists.
            if (cards == null)
            {
                Console.WriteLine("No cards on page " + pageId);
                return;
            }
            // The token source passed here is never cancelled.
            List<Filter> pageFilters = FilterUtility.GetPageFilters(pageId, true, _client, new CancellationTokenSource());
            Console.WriteLine("Page filters: " + Show(pageFilters));
            // Every valid card type except apps is allowed for rendering. App cards are handled
            // separately below through their badge and SVG rendering.
            var allowed = Enum.GetValues(typeof(DataUtility.ValidCardTypes)).Cast<DataUtility.ValidCardTypes>().Where(t => t != DataUtility.ValidCardTypes.MelletraApps).ToList();
            int done = 0;
            // ConvertCardsToImages renders the cards and reports progress through the two
            // callbacks. The counter in the second callback numbers them against the card total.
            // GetEntireCardImages then adds the whole-card images to that result.
            List<CardWithImage> images = DataUtility.GetEntireCardImages(None, await DataUtility.ConvertCardsToImages(None, cards, _client, _connection.Domain, pageId,
                pageFilters, allowed, (message, state) => Console.WriteLine(message), state => Console.WriteLine($"  {++done} of {cards.Count}")));
            foreach (CardWithImage image in images)
            {
                CardWithOwner card = image.Card;
                Console.WriteLine($"Card {card.CardId} '{card.Title}' ({DataUtility.GetValidCardType(card, allowed)}): error {image.Error}, summary {image.CardImage?.Summary?.Value} {image.CardImage?.Summary?.Label}");
                // A card that failed to render gets only its summary line, with no files and no
                // filter, detail or table steps.
                if (image.Error) continue;
                Save(image.CardImage.Image.Bitmap, $"card-{card.CardId}");
                if (image.EntireCardImage != null) Save(image.EntireCardImage.Image.Bitmap, $"card-{card.CardId}-entire");
                // ApplyFilters is set before the card filters are fetched, so the detailed calls
                // below work on the filtered card.
                card.ApplyFilters = true;
                List<Filter> cardFilters = await FilterUtility.GetDetailedCardFilters(image, _client, new CancellationTokenSource());
                Console.WriteLine("  card filters: " + Show(cardFilters));
                foreach (CardWithImage detail in await DataUtility.GetDetailedImage(None, image, _client, 400, 210, cardFilters))
                    Save(detail.CardImage.Image.Bitmap, $"card-{card.CardId}-detail-{detail.TableOffset}");
                // Table cards use GetTableData and SUMO cards GetSumoData; any other card has no
                // table data.
                TableData data = DataUtility.IsTableCard(card) ? await DataUtility.GetTableData(None, card, _client, 400, 210, cardFilters)
                    : DataUtility.IsSumoCard(card) ? await DataUtility.GetSumoData(None, card, _client, 400, 210, cardFilters) : null;
                if (data != null) Console.WriteLine($"  table data: {data.Length} rows, {data.NumberOfRowsPerPage} a page, {data.TotalNumberOfPages} pages, owner '{card.OwnerName}'");
            }

            // Badges are requested for every card on the page, with the ids passed as strings.
            foreach (Badge badge in await _client.GetBadgesAsync(None, cards.Select(c => c.CardId.ToString()).ToArray()))
                Console.WriteLine($"Badge {badge.Id}: " + string.Join("; ", badge.Subscriptions.Select(s => $"{s.ComponentName} on {s.DataSourceName} {s.JsonQuery}")));
            foreach (Card app in cards.Where(c => c.Type == DataUtility.MelletraApp))
            {
                // The badge details give the app id used to build the app's URL on the same
                // domain.
                BadgeDetails details = await _client.GetBadgeAsync(app.CardId.ToString(), None);
                Console.WriteLine($"App card {app.CardId} '{app.Title}': app {details.MelletraAppId}");
                // The app page is rendered with the connection's own credentials, and a null
                // bitmap means nothing is saved.
                Bitmap page = await SvgManipulation.GetSvg(None, app.Title, $"https://{_connection.Domain}/apps/{details.MelletraAppId}", _connection.Domain, _connection.Username, _connection.Password);
                if (page != null) Save(page, $"card-{app.CardId}-app");
            }
            void Tree(IEnumerable<Page> pages, string indent)
            {
                // A null child list is treated as empty, so the recursion stops at leaves.
                foreach (Page page in pages ?? new List<Page>())
                {
                    Console.WriteLine($"{indent}{page.Id} {page.Title}");
                    Tree(page.Children, indent + "  ");
                }
            }
            Console.WriteLine("Pages:");
            // Prints the page hierarchy with two extra spaces for each level.
            Tree(await _client.GetPagesAsync(None), "  ");

            // The overlays use the first card that rendered. If every card failed, First throws.
            Bitmap first = images.First(i => !i.Error).CardImage.Image.Bitmap;
            Console.WriteLine("Overlays:");
            Save(ImageUtility.AddCardFilterIcon(first), "overlay-card-filter-icon");
            // The watermark is added first and the filter icon is drawn on its result, at a fixed
            // point near the top-left corner.
            Save(ImageUtility.AddFilterIcon(ImageUtility.AddMelletraWatermark(first, "Page " + pageId), new PointPosition(4, 4), 24), "overlay-watermark-footer");
            // The scaled copy gets a larger icon, placed in the centre by position names rather
            // than coordinates.
            Save(ImageUtility.AddFilterIcon(ImageUtility.ScaleImage(first, 300, 300), new NaturalPosition(HorizontalPosition.Center, VerticalPosition.Middle), 40), "overlay-centre");
        }

        /// <summary>
        /// 24: COLUMN LOCATION TEXT NAME KEY [VALUES...]. A detailed column name ("Revenue (DOUBLE)") to its
        /// name and type and back; a cell location ("AB:5") to column and row numbers and the column
        /// letters back; TEXT split at commas outside double quotes; a control's index from NAME
        /// ("cell_12"); VALUES saved under KEY in the settings file and read back; and the split pieces
        /// in a TimestampCache, read with and without expiry.
        /// </summary>
        private static Task Utility(string[] inputs)
        {
            string simple = ColumnUtilities.GetSimpleColumnName(inputs[0]), type = ColumnUtilities.GetColumnType(inputs[0]);
            bool known = ColumnUtilities.IsColumnType(type);
            // A recognised type is parsed to DataType, case-sensitive, and uses the enum overload.
            // Any other type uses the string overload, so the round trip prints in both cases.
            Console.WriteLine($"Column '{inputs[0]}': name '{simple}', type '{type}' (a column type: {known}), back: '{(known ? ColumnUtilities.GetDetailedColumnName(simple, (DataType)Enum.Parse(typeof(DataType), type)) : ColumnUtilities.GetDetailedColumnName(simple, type))}'");
            // Item1 is the column and Item2 the row, which the line below prints together with the
            // column letters.
            Tuple<int, int> cell = LocationUtilities.ConvertLocation(inputs[1]);
            Console.WriteLine($"Location '{inputs[1]}': column {cell.Item1} ('{LocationUtilities.GetExcelColumnName(cell.Item1)}'), row {cell.Item2}");
            // Splits at commas, keeping commas inside double quotes within their piece.
            string[] pieces = StringUtilities.Split(inputs[2], ',', '"');
            Console.WriteLine($"Split: {pieces.Length} pieces: " + string.Join(" | ", pieces));
            Console.WriteLine($"Index of '{inputs[3]}': {TableLayoutUtilities.GetIndexFromName(inputs[3])}");

            // Settings go through the single shared instance, and the file is reported under the
            // current directory.
            SettingsFile settings = SettingsFile.GetInstance();
            // Every input after KEY is saved as the list for that key, and the key is then read
            // back both as one setting and as a list.
            settings.SaveSettings(inputs[4], inputs.Skip(5).ToList());
            Console.WriteLine($"Setting '{inputs[4]}' in {Path.Combine(Directory.GetCurrentDirectory(), SettingsFile.FileName)}: '{settings.GetSetting(inputs[4])}', values: " + string.Join(" | ", settings.GetSettings(inputs[4])));

            // Two caches get the same entries with different expiry values. The line below then
            // contrasts an expiry-checked read with an unchecked one.
            var cache = new TimestampCache<int, string>(15);
            var expired = new TimestampCache<int, string>(0);
            for (int i = 0; i < pieces.Length; i++)
            {
                cache.AddOrUpdate(i, pieces[i]);
                expired.AddOrUpdate(i, pieces[i]);
            }
            Console.WriteLine($"TimestampCache: {cache.Count} entries; 15 minutes: {(cache.TryGetPlainValue(0, out string value) ? value : "(expired)")}; " +
                $"0 minutes: {(expired.TryGetPlainValue(0, out value) ? value : "(expired)")}, without expiry: {(expired.TryGetPlainValueWithoutExpiry(0, out value) ? value : "(none)")}");
            // The work is synchronous, but the method returns a completed Task so Main accepts it
            // as a job.
            return Task.CompletedTask;
        }

        // ---- access; sign-in branches (twofactor, saml, oauth); saved connections and Labs

        /// <summary>access USER_ID BADGE_ID: the user's pages and cards, who sees the badge, the fiscal calendar.</summary>
        private static async Task Access(string[] inputs)
        {
            // Inputs: user id, then badge id. The user's pages are read from a dictionary's
            // values.
            var access = await _client.Access.GetUserAccessAsync(long.Parse(inputs[0]), None);
            foreach (var page in access.Pages.Values) Console.WriteLine($"page {page.Id}: {page.Title}");
            foreach (var card in access.Cards) Console.WriteLine($"card {card.CardId}: {card.Title}");
            // The access list counts users separately from the users returned, so the total can
            // differ from the emails printed.
            var badge = await _client.Access.GetAccessListAsync(None, AccessManager.ResourceType.Badge, inputs[1]);
            Console.WriteLine($"badge {inputs[1]}: {badge.TotalUserCount} users ({string.Join(", ", badge.Users.Select(u => u.EmailAddress))}), groups: {string.Join(", ", badge.Groups.Select(g => g.Name))}");
            Console.WriteLine("fiscal calendar: " + (await _client.Access.GetCustomerFiscalCalendarAsync(None)).Value);
        }

        /// <summary>
        /// twofactor [email]: signs in; a two-factor user gets a code (in the stand-in's log; email: sent again
        /// by mail). twofactor TOKEN CODE: validates the code and signs in with the session it gives.
        /// </summary>
        private static async Task TwoFactor(string[] inputs)
        {
            // A client without a session is used, because the job performs the sign-in itself.
            var auth = Provider.GetUnauthenticatedClient(_connection).Auth;
            // Fewer than two inputs starts a fresh login, which includes the case of a single
            // "email". Two inputs are taken as the token and the code to validate.
            var response = inputs.Length < 2
                ? await auth.LoginAsync(None, new AuthenticationRequest { UserName = _connection.Username, Password = _connection.Password })
                : await auth.ValidateTwoFactorAuthAsync(None, new ValidateTwoFactorAuthRequest { Token = inputs[0], Code = inputs[1], Remember = true });
            // A two-factor response ends the job after printing the token, which is needed for the
            // second call.
            if (response is TwoFactorAuthenticationResponse twoFactor)
            {
                Console.WriteLine($"two-factor code sent to phone {twoFactor.TwoFactorInfo.PhoneMask}; token {twoFactor.TwoFactorInfo.Token}");
                if (inputs.FirstOrDefault() == "email") await auth.SendTwoFactorCodeViaEmailAsync(None, _connection.Username);
                return;
            }
            // Any other response is cast to AuthenticationResponse. A different type would throw
            // InvalidCastException.
            await PrintSessionUser(((AuthenticationResponse)response).SID);
        }

        /// <summary>saml: the sign-in page the instance's SAML method names, its SAMLResponse exchanged for a session.</summary>
        private static async Task Saml(string[] inputs)
        {
            var users = Provider.GetUnauthenticatedClient(_connection).Users;
            // The server is asked for its sign-in method, and the job refuses any instance not
            // configured for SAML.
            var method = await users.GetServerAuthenticationMethod();
            if (method.Type != ServerAuthentication.Saml) throw new InvalidOperationException($"{_connection.Domain} signs in with {method.Type}, not SAML");
            // The sign-in page is fetched with a plain HTTP client, outside the SDK.
            var page = await new System.Net.Http.HttpClient().GetStringAsync(method.Url);
            // Takes the value of the SAMLResponse form field from the page's HTML.
            var samlResponse = System.Text.RegularExpressions.Regex.Match(page, "name=\"SAMLResponse\" value=\"([^\"]*)\"").Groups[1].Value;
            // The exchange reports failure through Success rather than by throwing, hence the
            // check below.
            var login = await users.SamlLogin(None, new SamlLoginRequest { SamlResponse = samlResponse });
            if (!login.Success) throw new InvalidOperationException("SAML sign-in refused");
            await PrintSessionUser(login.SessionToken);
        }

        private static async Task PrintSessionUser(string sessionToken)
        {
            // A short-lived client authenticated by the session token confirms the session by
            // reading the current user, and is disposed afterwards.
            using (var client = Provider.CreateClient(_connection, new MelletraSessionAuth(sessionToken)))
            {
                var user = await client.Users.GetCurrentUserAsync(None);
                Console.WriteLine($"signed in as {user.EmailAddress} ({user.Role}); session {sessionToken}");
            }
        }

        /// <summary>oauth PRODUCT: signs in through the browser (OAuth authorization code) for PRODUCT.</summary>
        private static async Task OAuth(string[] inputs)
        {
            // Opens the browser sign-in; OAuthConnection throws if it yields nothing.
            var oauth = await OAuthConnection(inputs[0]);
            Console.WriteLine($"OAuth connection to {oauth.Connection.Domain} as {oauth.Connection.Username} ({oauth.User.Role}); products: {string.Join(", ", oauth.Connection.ProductList)}");
            // A new client is built from the OAuth connection to show that its refresh token signs
            // in.
            using (var client = Provider.CreateClient(oauth.Connection))
                Console.WriteLine("its refresh token signs in as " + (await client.Users.GetCurrentUserAsync(None)).EmailAddress);
        }

        /// <summary>
        /// Messages from the browser flow go to the console. A null result becomes an
        /// InvalidOperationException.
        /// </summary>
        private static async Task<OAuthHelper.ConnectionAndUser> OAuthConnection(string product) =>
            await OAuthHelper.GetOauthHelper().GetOauthConnection(None, _connection.Domain,
                new MelletraOAuthAuthorizationCode(AccountHelper.OAuthClientId, AccountHelper.OAuthRedirectUri), ProductNamed(product), Console.WriteLine)
            ?? throw new InvalidOperationException("The browser did not authorize the sign-in");

        /// <summary>
        /// Parses ignoring case, and an unknown product name throws ArgumentException.
        /// </summary>
        private static Constants.Product ProductNamed(string name) => (Constants.Product)Enum.Parse(typeof(Constants.Product), name, true);

        /// <summary>
        /// connections PRODUCT: the saved connections, whether DOMAIN has one, that one (else the given one)
        /// validated for PRODUCT, and the products its user's role and grants allow.
        /// </summary>
        private static async Task Connections(string[] inputs)
        {
            var helper = AccountHelper.GetConnectionHelper();
            // Lists the saved connections that do not use OAuth for the product.
            foreach (var saved in helper.GetNonOauthConnections(ProductNamed(inputs[0])).Connections)
                Console.WriteLine($"saved: {saved.Domain} {saved.Username} {saved.UserRole}");
            var exists = helper.Exists(_connection.Domain);
            Console.WriteLine($"{_connection.Domain} saved: {exists}");
            // The event is static and is never unsubscribed, so refused requests are printed for
            // the rest of the process.
            MitaLorClient.OnUnpermissionedRequest += Console.WriteLine;
            // A saved account for the domain takes precedence over the credentials on the command
            // line. A null result means neither signed in.
            var valid = await helper.ValidateConnection(exists ? MelletraAccount.Load(_connection.Domain) : _connection, ProductNamed(inputs[0]), None)
                        ?? throw new InvalidOperationException($"No connection to {_connection.Domain} signs in");
            using (var client = await helper.GetMelletraClient(valid))
            {
                var user = await client.Users.GetCurrentUserAsync(None);
                // Each authority is mapped to a role, and authorities with no known role are
                // dropped.
                var grants = (await client.Auth.GetCurrentUsersAuthoritiesAsync(None)).Select(RolesHelper.GetRolesHelper().GetRole).Where(r => r != null).ToList();
                // Valid products are asked for twice: once by the user's role, and once with an
                // empty role, which the printed label calls "by grants".
                Console.WriteLine($"validated as {user.EmailAddress} ({user.Role}); products by role: {string.Join(", ", await helper.GetValidProducts(None, client, user.Role))}; by grants: {string.Join(", ", await helper.GetValidProducts(None, client, ""))}");
                Console.WriteLine($"{grants.Count} grants; admin ones: {string.Join(", ", grants.Where(r => r.IsAdminRole).Select(r => r.Description))}");
            }
        }

        /// <summary>
        /// labs PRODUCT: registers the instance with the Labs services (with an API key made for the user),
        /// then gets the user's CRUD application through an OAuth sign-in for PRODUCT.
        /// </summary>
        private static async Task Labs(string[] inputs)
        {
            // A fresh API token is made for the Labs registration.
            var key = await _client.Users.CreateApiTokenAsync(None, "LibraryExample Labs");
            // The connection for the Labs registration carries the API key and no password.
            var registered = await LabsConnectionHelper.EnsureAuthenticated(new MelletraConnection { Domain = _connection.Domain, Username = _connection.Username, ApiKey = key.Token }, None);
            Console.WriteLine($"Labs token of {registered.Domain}: {registered.LabsApiKey}");
            var oauth = (await OAuthConnection(inputs[0])).Connection;
            // The CRUD client below is built from the same OAuth connection this call has just
            // been given.
            await LabsConnectionHelper.EnsureAuthWithMelletraCrud(oauth, None);
            var app = await LabsConnectionHelper.GetCrudClient(oauth).GetApplicationByHeaderTokenAsync(None);
            Console.WriteLine($"CRUD application {app.Name} ({app.Id}), header token {oauth.LabsApiKey}");
        }
    }
}
