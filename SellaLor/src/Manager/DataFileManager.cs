/*
 * Uploads a stream as a data file. The shorter Upload overloads each fill one more argument with a
 * default (null name and description, then false for public and hash) and pass the call on to the
 * full overload. The full overload checks its inputs, builds an optional query string, puts the
 * content type into a header dictionary and hands the stream to the client's PostStreamAsync. The
 * identifier returned by the client is passed back to the caller unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using SellaLor.Model.DataFile;

namespace SellaLor.Manager
{
    public class DataFileManager
    {
        private MelletraClient _client;

        internal DataFileManager(MelletraClient client)
        {
            _client = client;
        }

        public Task<DataFileIdentifier> Upload(CancellationToken cancelToken, Stream stream, string contentType)
        {
            return Upload(cancelToken, stream, contentType, null);
        }

        public Task<DataFileIdentifier> Upload(CancellationToken cancelToken, Stream stream, string contentType, string name)
        {
            return Upload(cancelToken, stream, contentType, name, null);
        }

        public Task<DataFileIdentifier> Upload(CancellationToken cancelToken, Stream stream, string contentType, string name, string description)
        {
            return Upload(cancelToken, stream, contentType, name, description, false);
        }

        public Task<DataFileIdentifier> Upload(CancellationToken cancelToken, Stream stream, string contentType, string name, string description, bool isPublic)
        {
            return Upload(cancelToken, stream, contentType, name, description, isPublic, false);
        }


        /// <summary>
        /// entityType and entityId are optional parameters only on this overload, so callers of the
        /// shorter overloads never send them.
        /// </summary>
        public async Task<DataFileIdentifier> Upload(CancellationToken cancelToken, Stream stream, string contentType, string name, string description, bool isPublic, bool withHash, string entityType=null, string entityId=null)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            // An empty content type is rejected just like null, both with ArgumentNullException.
            if (string.IsNullOrEmpty(contentType))
            {
                throw new ArgumentNullException("contentType");
            }

            // Pass these on the URI
            IDictionary<string, string> queryString = new Dictionary<string, string>();
            if (!string.IsNullOrEmpty(name))
            {
                queryString["name"] = name;
            }
            if (!string.IsNullOrEmpty(description))
            {
                queryString["description"] = description;
            }
            // False flags are left out rather than sent, so public and withhash only ever appear
            // with the value True.
            if (isPublic)
            {
                queryString["public"] = isPublic.ToString();
            }
            if (withHash)
            {
                queryString["withhash"] = withHash.ToString();
            }
            if (!string.IsNullOrEmpty(entityType))
            {
                queryString["entity-type"] = entityType;
            }
            if (!string.IsNullOrEmpty(entityId))
            {
                queryString["entity-id"] = entityId;
            }

            // Pass this in the stream header
            IDictionary<string, string> streamHeaderData = new Dictionary<string, string>();
            // The content type travels with the stream data passed to PostStreamAsync, not in the
            // query string.
            streamHeaderData["Content-Type"] = contentType;

            var uri = "/api/data/v1/data-files";
            // With no optional values set, the bare path is used with no trailing '?'. Keys are
            // fixed literals and are not escaped; a description of "a b" is sent as
            // description=a%20b.
            if (queryString.Count > 0)
            {
                // Values are URL encoded before being joined. With name=x and public set, the URI becomes
                // /api/data/v1/data-files?name=x&public=True.
                uri = uri + "?" + string.Join("&", queryString.Select(kvp => kvp.Key + "=" + Uri.EscapeDataString(kvp.Value)));
            }

            var response = await _client.PostStreamAsync<DataFileIdentifier>(
            cancelToken,
            uri,
            stream,
            streamHeaderData);

            return response;
        }
    }
}
