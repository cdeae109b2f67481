/*
 * These tests check the CSV writer's quoting and the LumenWorks CsvReader's parsing of quotes,
 * delimiters, blank lines and fields that span several lines. The last test runs the data set
 * download with replaceNulls through FileClient. FileClient returns a local file instead of making
 * a network request, so the rewritten CSV can be compared line by line.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using LumenWorks.Framework.IO.Csv;
using SellaLor.Auth;
using SellaLor.Utils;
using Xunit;

namespace SellaLor.Tests
{
    public class CsvTests
    {
        [Fact]
        public void WriterQuotesEveryFieldAndDoublesQuotes()
        {
            var stream = new MemoryStream();
            // UTF8Encoding(false) writes no byte order mark, so the bytes decode to exactly the
            // expected string.
            using (var writer = new CsvWriter(stream, new UTF8Encoding(false)))
            {
                // The line ending is fixed to "\n" so the expected text does not depend on the
                // platform's default newline.
                writer.NewLine = "\n";
                writer.WriteRecord(new object[] { "plain", "a,b", "say \"hi\"", null, 42 });
            }

            // Every field is quoted, including the number 42. The null becomes "", and the inner
            // quotes are doubled.
            Assert.Equal("\"plain\",\"a,b\",\"say \"\"hi\"\"\",\"\",\"42\"\n", Encoding.UTF8.GetString(stream.ToArray()));
        }

        [Fact]
        public void ReaderParsesQuotesDelimitersAndMultilineFields()
        {
            // The text has a header row, a quoted field that contains the ';' delimiter, and a
            // quoted field that spans two lines with doubled quotes. It also has a blank line, an
            // unquoted field with spaces around it, and an empty last field.
            var text = "id;name;note\r\n1;\"Smith; John\";\"line one\nline \"\"two\"\"\"\n\n2; plain ;\n";
            using (var reader = new CsvReader(new StringReader(text), true, ';'))
            {
                // The second constructor argument marks the first line as headers, so the field
                // count comes from "id;name;note".
                Assert.Equal(3, reader.FieldCount);
                var fields = new string[3];

                Assert.True(reader.ReadNextRecord());
                reader.CopyCurrentRecordTo(fields);
                Assert.Equal(new[] { "1", "Smith; John", "line one\nline \"two\"" }, fields);

                Assert.True(reader.ReadNextRecord());
                reader.CopyCurrentRecordTo(fields);
                // The unquoted " plain " comes back trimmed.
                Assert.Equal(new[] { "2", "plain", "" }, fields);

                // The blank line between the records does not count as a record.
                Assert.False(reader.ReadNextRecord());
            }
        }

        /// <summary>
        /// The download with replaceNulls reads the server's CSV and writes it again with the
        /// null markers emptied.
        /// </summary>
        [Fact]
        public async Task DownloadWithReplaceNullsClearsNullMarkers()
        {
            var source = Path.GetTempFileName();
            // The second record uses \N as its null marker. The third record has only two fields,
            // and is written back with an empty third field.
            File.WriteAllText(source, "id,name,note\n1,\\N,\"x, \"\"y\"\"\"\n2,Bob\n");
            using (var client = new FileClient(source))
            {
                var file = await client.DataSets.DownloadDataSetAsFileAsync(CancellationToken.None, "ds1", true);
                var lines = File.ReadAllLines(file.FullName);
                file.Delete();

                Assert.Equal(new[]
                {
                    "\"id\",\"name\",\"note\"",
                    "\"1\",\"\",\"x, \"\"y\"\"\"",
                    "\"2\",\"Bob\",\"\""
                }, lines);
                // The download removes the file that GetFileAsync returned after writing the
                // rewritten copy.
                Assert.False(File.Exists(source));
            }
        }

        /// <summary>
        /// A client whose download returns a local file instead of calling the service.
        /// </summary>
        private class FileClient : MelletraClient
        {
            private readonly string _file;

            /// <summary>
            /// The client uses unauthenticated auth and "localhost", because no request is ever
            /// sent.
            /// </summary>
            public FileClient(string file) : base(new MelletraUnauthenticatedAuth(), "localhost")
            {
                _file = file;
            }

            /// <summary>
            /// The URL, accept type, parameters and body are all ignored. The returned task is
            /// already complete and holds the file given to the constructor.
            /// </summary>
            public override Task<FileInfo> GetFileAsync(CancellationToken cancelToken, string url,
                MediaTypeWithQualityHeaderValue acceptType, IDictionary<string, string> parameters = null, string body = null)
            {
                return Task.FromResult(new FileInfo(_file));
            }
        }
    }
}
