/*
 * Runs the library's dataset operations against a live service: creating datasets and changing
 * their properties, owner and schema, uploading CSV text in parts, querying and exporting rows,
 * and uploading data files. Small helpers turn "Name:TYPE" strings into a schema, create a
 * uniquely named dataset, push a CSV string through an in-memory stream, and flatten query results
 * into lists of objects for comparison. Each test that writes creates its own dataset and deletes
 * it in a finally block. The query and export tests only read a dataset the service already holds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Melletra.DotNetCore.Connections.Client;
using SellaLor.Exceptions;
using SellaLor.Model.Data;
using SellaLor.Utils;
using Xunit;

namespace Connections.Tests
{
    /// <summary>
    /// The library's dataset jobs (12 datasets, 13 upload, 14 query and export, 15 data files) as a
    /// caller runs them against the stand-in at https://localhost:8443. A test that writes makes its
    /// own dataset and deletes it.
    /// </summary>
    public class DatasetJobTests
    {
        /// <summary>
        /// Shorthand for the token passed to every DataSets call. No test cancels anything.
        /// </summary>
        private static readonly CancellationToken None = CancellationToken.None;
        /// <summary>
        /// Id of the existing sales dataset that the query and export tests read. No test writes to
        /// it.
        /// </summary>
        private const string Sales = "3f2a1c40-0a11-4b6e-9c01-5a1e00000001";

        /// <summary>
        /// Each column string is split at the colon into a name and a DataType member, so
        /// "Units:LONG" adds a column Units of type LONG. A string without a colon, or with an
        /// unknown type name, throws.
        /// </summary>
        private static Schema SchemaOf(params string[] columns)
        {
            var schema = new Schema();
            foreach (var c in columns)
                schema.AddColumn(c.Split(':')[0], (DataType)Enum.Parse(typeof(DataType), c.Split(':')[1]), new Schema.Metadata());
            return schema;
        }

        /// <summary>
        /// Every dataset gets a unique name, the type "api" and a fixed description.
        /// </summary>
        private static Task<string> NewDataset(MitaLorClient client, params string[] columns) =>
            client.CreateDatasetAsync(ServiceTests.Unique("dataset"), "api", "made by a test", SchemaOf(columns));

        /// <summary>
        /// The CSV is encoded as UTF-8 into a memory stream. With append false the upload replaces
        /// the rows, and with true it adds to them. chunkAt is passed through unchanged.
        /// </summary>
        private static Task Upload(MitaLorClient client, string id, string csv, bool append = false, int chunkAt = 0) =>
            client.DataSets.PartitionAndUploadStreamAsync(None, id, new MemoryStream(Encoding.UTF8.GetBytes(csv)), true, append, true, chunkAt);

        /// <summary>
        /// A null query becomes an empty builder, which returns all rows. Each cell is boxed to
        /// object so that rows compare directly with values such as 12L or 9.5.
        /// </summary>
        private static async Task<List<List<object>>> Rows(MitaLorClient client, string id, DataQueryBuilder query = null) =>
            (await client.QueryDataSetAsync(id, (query ?? new DataQueryBuilder()).QueryRequest)).Data
                .Select(r => r.Select(v => (object)v).ToList()).ToList();

        [Fact]
        public async Task CreatesADatasetWithASchemaAndUpdatesItsPropertiesOwnerAndSchema()
        {
            var name = ServiceTests.Unique("dataset");
            string id;
            // This client only creates the dataset and is then disposed, so the edits below run on
            // a fresh client.
            using (var client = ServiceTests.Login())
                id = await client.CreateDatasetAsync(name, "api", "first", SchemaOf("Region:STRING", "Units:LONG"));
            using (var client = ServiceTests.Login())
            {
                try
                {
                    // the property update is this client's first call: it signs in itself
                    await client.DataSets.UpdateDataSetDefinitionAsync(None, id, new DataSetUpdateProperties { Name = name + " renamed", Description = "second" });
                    // Single fails the test if the member account is missing or appears twice.
                    var pat = (await client.GetUsersAsync()).Single(u => u.EmailAddress == "pat.lee@sylatra.example");
                    await client.DataSets.SetDataSetOwnerAsync(None, id, pat.Id);
                    await client.UpdateSchemaAsync(id, SchemaOf("Region:STRING", "Units:LONG", "Day:DATE"));

                    var listed = (await client.GetDatasetsAsync()).Single(d => d.Id == id);
                    Assert.Equal(new object[] { name + " renamed", "second", pat.Id }, new object[] { listed.Name, listed.Description, listed.Owner.Id });
                    Assert.Equal(new[] { "Region:STRING", "Units:LONG", "Day:DATE" }, (await client.GetSchemaAsync(id)).Columns.Select(c => c.Name + ":" + c.Type));
                    Assert.Contains(await client.DataSets.GetDataSetOwnersAsync(None), o => o.UserId == pat.Id.ToString());
                    Assert.Contains(await client.DataSets.GetDataSetTypesAsync(None), t => t.DisplayType == "api");
                    // The new owner must also appear among the accounts of the api connection
                    // provider.
                    Assert.Contains(await client.DataSets.GetConnectionProviders(None), p => p.Key == "api" && p.Accounts.Any(a => a.UserId == pat.Id));
                    // An owner id of -1 is refused, and the failure surfaces as
                    // HttpRequestException.
                    await Assert.ThrowsAsync<HttpRequestException>(() => client.DataSets.SetDataSetOwnerAsync(None, id, -1));
                }
                finally { await client.DataSets.DeleteAsync(None, id); }
            }
        }

        [Fact]
        public async Task UploadsACsvThatReplacesThenAppendsAndRecordsUnchangedAndClearedVersions()
        {
            using (var client = ServiceTests.Login())
            {
                var id = await NewDataset(client, "Region:STRING", "Product:STRING", "Units:LONG", "Price:DOUBLE");
                try
                {
                    var events = new List<string>();
                    client.DataSets.PartUploaded += (s, e) => events.Add("part");
                    client.DataSets.Indexed += (s, e) => events.Add($"indexed {e.Rows}x{e.Columns}");
                    // The second record quotes a value that holds a comma, and the third leaves
                    // Units empty. Parsing must respect the quotes and yield a null.
                    const string csv = "Region,Product,Units,Price\nWest,\"Gadget, large\",12,9.5\nEast,Widget,,120\n";
                    await Upload(client, id, csv);
                    await Upload(client, id, csv, append: true);
                    // Each upload is one part followed by indexing of 2 rows by 4 columns. The
                    // handlers stay attached across both uploads.
                    Assert.Equal(new[] { "part", "indexed 2x4", "part", "indexed 2x4" }, events);

                    var rows = await Rows(client, id);
                    Assert.Equal(4, rows.Count);
                    // Rows 0 and 1 come from the replacing upload and rows 2 and 3 from the
                    // appended copy, so index 2 is the first record again.
                    Assert.Equal(new object[] { "West", "Gadget, large", 12L, 9.5 }, rows[2]);
                    Assert.Null(rows[3][2]);

                    await client.DataSets.SendDataUnchangedStatusAsync(None, id);
                    await client.DataSets.ClearDataSetAsync(None, id);
                    var versions = await client.DataSets.GetHistoryAsync(None, id);
                    // There is one version per step: 2 rows after the replace, 4 after the append,
                    // still 4 after the unchanged status, and 0 after clearing.
                    Assert.Equal(new[] { "2 rows", "4 rows", "4 rows", "0 rows" }, versions.Select(v => v.RowCount + " rows"));
                    // Index 2 is the version that the unchanged status created.
                    Assert.Equal("DATA_UNCHANGED", (await client.DataSets.GetDataVersionStatusAsync(None, id, versions[2].DataVersionId)).Message);
                    Assert.Empty(await Rows(client, id));
                    Assert.Equal(0, (await client.GetDatasetAsync(id)).RowCount);
                }
                finally { await client.DataSets.DeleteAsync(None, id); }
            }
        }

        /// <summary>
        /// A new part starts after every chunkAt records (at least 10,000), so 20,001 records go up as
        /// three parts and arrive whole and in order.
        /// </summary>
        [Fact]
        public async Task UploadSplitsTheCsvIntoPartsOfChunkAtRecords()
        {
            using (var client = ServiceTests.Login())
            {
                var id = await NewDataset(client, "N:LONG");
                try
                {
                    var parts = 0;
                    client.DataSets.PartUploaded += (s, e) => parts++;
                    // 20,001 records with chunkAt 10,000 make parts of 10,000, 10,000 and 1
                    // record, hence three PartUploaded events.
                    await Upload(client, id, "N\n" + string.Concat(Enumerable.Range(1, 20001).Select(n => n + "\n")), chunkAt: 10000);
                    Assert.Equal(3, parts);

                    var total = new DataQueryBuilder();
                    total.AddColumn(DataQueryBuilder.AggregateType.COUNT, "N");
                    total.AddColumn(DataQueryBuilder.AggregateType.SUM, "N");
                    // COUNT is 20,001, and the SUM of 1 through 20,001 is 20,001 × 20,002 / 2 =
                    // 200,030,001. Together they show that no record was lost or doubled.
                    Assert.Equal(new object[] { 20001L, 200030001L }, (await Rows(client, id, total)).Single());
                    var boundary = new DataQueryBuilder();
                    // Offset 9,999 with limit 3 returns records 10,000 to 10,002. This spans the
                    // end of the first part and the start of the second.
                    boundary.QueryRequest.Limit = new DataQueryRequest.LimitClause { Limit = 3, Offset = 9999 };
                    Assert.Equal(new object[] { 10000L, 10001L, 10002L }, (await Rows(client, id, boundary)).Select(r => r[0]));
                }
                finally { await client.DataSets.DeleteAsync(None, id); }
            }
        }

        /// <summary>
        /// A part that can't be read aborts the upload; a record that doesn't fit the schema fails the
        /// indexing with the service's message. Either way the rows stay as they were.
        /// </summary>
        [Fact]
        public async Task AFailedUploadLeavesTheRowsAsTheyWere()
        {
            using (var client = ServiceTests.Login())
            {
                var id = await NewDataset(client, "Units:LONG");
                try
                {
                    await Upload(client, id, "Units\n5\n");
                    // The path names a new GUID file in the temp folder that was never created, so
                    // reading the part fails. The history still holds only the first upload's
                    // version.
                    await Assert.ThrowsAsync<InvalidDataException>(() => client.UploadFilesAsync(id, new[] { Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".csv") }, false, false));
                    Assert.Single(await client.DataSets.GetHistoryAsync(None, id));

                    // The value on the third line is not a LONG, so indexing fails. The message
                    // counts data rows from 1, after the header.
                    var failed = await Assert.ThrowsAsync<IndexingFailedException>(() => Upload(client, id, "Units\n7\nseven\n"));
                    Assert.Contains("Row 2: 'seven' is not a LONG", failed.Message);
                    // Only the earlier value 5 remains, and the 7 from the failed upload is
                    // absent.
                    Assert.Equal(new object[] { 5L }, (await Rows(client, id)).Single());
                    Assert.Equal("ERROR", (await client.DataSets.GetHistoryAsync(None, id)).Last().Status);
                }
                finally { await client.DataSets.DeleteAsync(None, id); }
            }
        }

        [Fact]
        public async Task QueriesADatasetWithWhereGroupAggregateOrderAndLimit()
        {
            using (var client = ServiceTests.Login())
            {
                var query = new DataQueryBuilder();
                query.AddColumn("Region");
                query.AddColumn(DataQueryBuilder.AggregateType.SUM, "Revenue");
                query.AddColumn(DataQueryBuilder.AggregateType.COUNT, "Product");
                // Rows in South, or with fewer than 8 units, are dropped before grouping by
                // Region.
                query.AddWhereNotEquals("Region", "South");
                query.AddWhereGreaterThanOrEquals("Units", "8");
                query.AddGroupBy("Region");
                // Groups are ordered by summed revenue, largest first, and the limit keeps only
                // the first two.
                query.AddOrderBy(DataQueryBuilder.OrderDirection.DESCENDING, DataQueryBuilder.AggregateType.SUM, "Revenue");
                // The builder's existing limit clause is changed in place here, while the chunk
                // test replaces the clause.
                query.QueryRequest.Limit.Limit = 2;

                var result = await client.QueryDataSetAsync(Sales, query.QueryRequest);
                // Aggregate columns come back named as FUNCTION(column).
                Assert.Equal(new[] { "Region", "SUM(Revenue)", "COUNT(Product)" }, result.Columns);
                Assert.Equal(new[] { "North 2050 2", "West 2000 2" }, result.Data.Select(r => string.Join(" ", r)));
                var unknown = await Assert.ThrowsAsync<HttpRequestException>(() => client.QueryDataSetAsync("no-such-dataset", query.QueryRequest));
                Assert.Contains("DataSet not found", unknown.Message);
            }
        }

        [Fact]
        public async Task ReadsACardsSumoTableAndExportsADatasetAsCsv()
        {
            using (var client = ServiceTests.Login())
            {
                var east = new DataQueryBuilder();
                east.AddWhereEquals("Region", "East");
                await client.EnsureAuthenticatedAsync(None);
                // Reads the table of card 4001 filtered to the East region. The result is a single
                // summed row.
                var sumo = await client.DataSets.QuerySumoTableAsync(None, "4001", east.QueryRequest);
                Assert.Equal(new[] { "Region", "SUM(Revenue)" }, sumo.Columns);
                Assert.Equal("East 2590", string.Join(" ", sumo.Data.Single()));

                var file = await client.DownloadDataSetAsFileAsync(Sales);
                // The lines are read into memory before the file is deleted, so the assertions
                // below don't need the file.
                var lines = File.ReadAllLines(file.FullName);
                file.Delete();
                // One header line plus ten data rows.
                Assert.Equal(11, lines.Length);
                Assert.Equal("Region,Product,Date,Revenue,Cost,Units", lines[0]);
                Assert.Equal("West,Widget,2026-01-05,1200.0,700.0,12", lines[1]);
            }
        }

        [Fact]
        public async Task UploadsDataFilesAndGetsTheirIds()
        {
            using (var client = ServiceTests.Login())
            {
                await client.EnsureAuthenticatedAsync(None);
                // The first upload sends a name, a description and two flags. The second sends raw
                // bytes with only a content type.
                var first = await client.DataFile.Upload(None, new MemoryStream(Encoding.UTF8.GetBytes("a,b\n1,2\n")), "text/csv", "first.csv", "a test file", true, true);
                var second = await client.DataFile.Upload(None, new MemoryStream(new byte[] { 1, 2, 3 }), "application/octet-stream");
                Assert.True(first.DataFileID > 0);
                // Ids must be positive and must differ between uploads.
                Assert.NotEqual(first.DataFileID, second.DataFileID);
            }
        }
    }
}
