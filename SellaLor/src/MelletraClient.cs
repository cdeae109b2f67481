/*
 * Wraps one HttpClient, set up once with TLS 1.2, decompression, cookies off and a proxy chosen
 * from ClientProxy, and exposes typed GET, POST, PUT, DELETE, file, bitmap and streaming calls
 * against a base address built from the domain. The manager objects created in the constructor are
 * handed this client and share its HttpClient, default headers and authentication. Most request
 * methods build their request inside a lambda passed to SendRequest. SendRequest runs it, reports
 * error bodies through RequestProgress via LogResponse, and can retry with growing delays until
 * MaxRetryTimeout passes. It finally throws for a failed status through EnsureSuccessStatusCode
 * and the overridable HandleErrorStatusCode. GetFileAsync and GetBitmapAsync call HttpClient
 * directly instead, and Dispose releases the Pusher manager and the HttpClient.
 */
using System;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using SellaLor.Auth;
using SellaLor.Manager;
using System.Threading;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Net;
using Microsoft.CSharp.RuntimeBinder;
using System.Web;
using System.Linq;
using SellaLor.Auth.Impersonation;
using SellaLor.Utils;
using System.Security.Cryptography;
using Newtonsoft.Json;
using File = System.IO.File;
using Timer = System.Threading.Timer;
using UriFormatException = System.UriFormatException;

namespace SellaLor
{
    public class MelletraClient : IDisposable
    {
        /// <summary>
        /// Buffer size in bytes (64 KiB) for the temp-file stream and for the copy into it in
        /// GetFileAsync.
        /// </summary>
        private const int DefaultStreamBufferSize = 65536;
        /// <summary>
        /// Default for MaxRetryTimeout in milliseconds: 3,600,000 ms is one hour, after which
        /// SendRequest stops retrying by cancelling its linked token.
        /// </summary>
        private const int DefaultMaxRetryTimeout = 3600000;
        /// <summary>
        /// Sent as the User-Agent header; re-applied whenever Domain is set, so it survives a
        /// client rebuilt by the Timeout setter.
        /// </summary>
        private ProductInfoHeaderValue _userAgent = new ProductInfoHeaderValue("SellaLor", "4.0.5931.38908");
        /// <summary>
        /// Kept so the Timeout setter can re-apply the domain to a replacement HttpClient.
        /// </summary>
        private readonly string _domain;
        /// <summary>
        /// Makes repeated Dispose calls return early.
        /// </summary>
        private bool _disposed;
        
        #region Proxy, Timeout, Configuration

        /// <summary>
        /// Receives LogResponse's error text and SendRequest's proxy authentication notice;
        /// handlers get the format string and its items unformatted.
        /// </summary>
        public event RequestProgressCallback RequestProgress;

        public delegate void RequestProgressCallback(string message, params object[] items);

        public MelletraClient(IMelletraAuth auth, string domain)
            : this(auth, domain, null)
        {
        }

        /// <summary>
        /// The handler is fully configured before the HttpClient is built from it, and the
        /// HttpClient exists before Domain is set, because the Domain setter works on HttpClient
        /// directly.
        /// </summary>
        public MelletraClient(IMelletraAuth auth, string domain, ClientProxy clientProxy)
        {
            
            _domain = domain;
            // OR-ing keeps any protocols already enabled; the setting is process-wide, so it
            // affects every ServicePointManager-based connection in the process, not only this
            // client.
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
            // An empty subscriber, so the event has at least one handler from construction on.
            RequestProgress += (message, items) =>
            {
            };

            ClientProxy = clientProxy;

            // create client
            
            HttpClientHandler = new HttpClientHandler();
            // Cookies are neither stored from responses nor sent by the handler.
            HttpClientHandler.UseCookies = false;

            if (HttpClientHandler.SupportsAutomaticDecompression)
            {
                HttpClientHandler.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            }

            // A null ClientProxy is handled like System: the proxy is enabled and taken from
            // WebRequest.DefaultWebProxy.
            if (ClientProxy == null || ClientProxy.Type == ProxyType.Auto || ClientProxy.Type == ProxyType.System)
            {
                UserImpersonation impersonation = null;
                // Impersonation is set up only when username, domain and password are all
                // non-empty; the stored password is Base64 text decrypted with DPAPI at machine
                // scope, so it can only be read on the machine that protected it.
                if (ClientProxy != null
                    && !string.IsNullOrEmpty(ClientProxy.Username)
                    && !string.IsNullOrEmpty(ClientProxy.Domain)
                    && !string.IsNullOrEmpty(ClientProxy.Password)
                    )
                {
                    var decryptor = new MelletraCryptoHandler(MelletraCryptoHandler.MelletraEncryptionMethods.DpApi, null,
                        DataProtectionScope.LocalMachine, null);

                    impersonation = new UserImpersonation(ClientProxy.Username, ClientProxy.Domain,
                        decryptor.DecryptFromBase64StringToString(ClientProxy.Password));
                }
                
                // The impersonation is disposed in finally, so it is in effect only while the
                // proxy objects below are obtained, and it ends even if that throws.
                try
                {


                    HttpClientHandler.UseProxy = true;

                    // Auto reads the system proxy settings through GetSystemWebProxy; System and a
                    // null ClientProxy use the default web proxy.
                    if (ClientProxy != null && ClientProxy.Type == ProxyType.Auto)
                        HttpClientHandler.Proxy = WebRequest.GetSystemWebProxy();
                    else
                        HttpClientHandler.Proxy = WebRequest.DefaultWebProxy;
                }
                finally
                {
                    if (impersonation != null)
                        impersonation.Dispose();
                }
            }
            else if (ClientProxy.Type == ProxyType.Manual)
            {
                try
                {
                    // Stays null when RequiresAuth is false or when neither a username nor
                    // UseDefaultCredentials is set, giving a proxy without credentials.
                    ICredentials credentials = null;

                    if (ClientProxy.RequiresAuth)
                    {
                        // A username takes precedence over UseDefaultCredentials; its password is
                        // decrypted the same way as for impersonation.
                        if (!string.IsNullOrEmpty(ClientProxy.Username))
                        {
                            var decryptor = new MelletraCryptoHandler(MelletraCryptoHandler.MelletraEncryptionMethods.DpApi, null,
                                DataProtectionScope.LocalMachine, null);

                                    credentials = new NetworkCredential(ClientProxy.Username,
                                        decryptor.DecryptFromBase64StringToString(ClientProxy.Password));
                        }
                        else if (ClientProxy.UseDefaultCredentials)
                            credentials = CredentialCache.DefaultNetworkCredentials;
                    }

                    // Server and port are joined with a colon, so server "proxy01" and port 8080
                    // give "proxy01:8080".
                    var address = string.Format("{0}:{1}", ClientProxy.Server, ClientProxy.Port);
                    HttpClientHandler.UseProxy = true;

                    // The second argument bypasses the proxy for local addresses; no extra bypass
                    // list is given.
                    HttpClientHandler.Proxy = new WebProxy(address, true, null, credentials);
                }
                catch (UriFormatException)
                {
                    // A server and port that WebProxy can't parse as a URI turn the proxy off
                    // instead of failing construction.
                    HttpClientHandler.UseProxy = false;
                    HttpClientHandler.Proxy = null;
                }
            }
            else if (ClientProxy.Type == ProxyType.None)
                HttpClientHandler.UseProxy = false;

            // The starting timeout comes from InternalConstants; the Timeout property can change
            // it later.
            HttpClient = new HttpClient(HttpClientHandler) {Timeout = TimeSpan.FromMilliseconds(InternalConstants.DefaultHttpRequestTimeout)};

            Authentication = auth;
            // With an empty domain, BaseAddress and the Accept and User-Agent defaults stay unset
            // until Domain is assigned, so relative URLs can't be resolved and the Domain getter
            // can't be read until then.
            if (!string.IsNullOrEmpty(domain))
            {
                Domain = domain;
            }
            Agents = new AgentsManager(this);
            DataSets = new DataSetsManager(this);
            Users = new UsersManager(this);
            Groups = new GroupsManager(this);
            PublicationGroups = new PublicationGroupsManager(this);
            Resources = new ResourceManager(this);
            DataFlows = new DataFlowManager(this);
            Streams = new StreamsManager(this);
            Pusher = new PusherManager(this);
            DataFile = new DataFileManager(this);
            Access = new AccessManager(this);
            Auth = new AuthManager(this);
            Buzz = new BuzzManager(this);
            // SendRequest reads this on each call, so a later change applies from the next request
            // on.
            MaxRetryTimeout = DefaultMaxRetryTimeout;
        }

        public AgentsManager Agents { get; private set; }
        public DataSetsManager DataSets { get; private set; }
        public UsersManager Users { get; private set; }
        public GroupsManager Groups { get; private set; }
        public PublicationGroupsManager PublicationGroups { get; private set; }
        public ResourceManager Resources { get; private set; }
        public BuzzManager Buzz { get; private set; }
        public DataFlowManager DataFlows { get; private set; }
        public IMelletraAuth Authentication { get; set; }
        public ClientProxy ClientProxy { get; private set; }
        public StreamsManager Streams { get; private set; }
        public PusherManager Pusher { get; private set; }
        public DataFileManager DataFile{ get; private set; }
        public AccessManager Access { get; private set; }
        public AuthManager Auth { get; private set; }

        /// <summary>
        /// Setting it replaces the User-Agent on the current client at once and, through the field,
        /// on any client rebuilt by Timeout.
        /// </summary>
        public ProductInfoHeaderValue UserAgent
        {
            get { return _userAgent; }

            set
            {
                _userAgent = value;
                HttpClient.DefaultRequestHeaders.UserAgent.Clear();
                HttpClient.DefaultRequestHeaders.UserAgent.Add(_userAgent);
            }
        }

        // Either a negative value (infinite timeout), or a positive value less than int.MaxValue
        public TimeSpan Timeout
        {
            get { return HttpClient.Timeout; }
            set
            {
                try
                {
                    // HttpClient throws InvalidOperationException for a timeout change once it has
                    // started sending requests.
                    HttpClient.Timeout = value;
                }
                catch (InvalidOperationException)
                {
                    // The fallback builds a new client over the same handler, so proxy,
                    // decompression and cookie settings carry over; re-applying Domain restores
                    // the base address, Accept and User-Agent, but other default headers on the
                    // old client are not copied.
                    HttpClient = new HttpClient(HttpClientHandler) { Timeout = value };
                    Domain = _domain;
                }
                
            }
        }

        internal HttpClient HttpClient { get; private set; }
        internal HttpClientHandler HttpClientHandler { get; private set; }

        /// <summary>
        /// Null after Dispose has cleared HttpClient.
        /// </summary>
        protected HttpRequestHeaders DefaultRequestHeaders
        {
            get { return HttpClient == null ? null : HttpClient.DefaultRequestHeaders; }
        }

        /// <summary>
        /// Authority is the host plus the port when the port isn't 443, so setting "host:8443"
        /// reads back as "host:8443" and setting "host" reads back as "host".
        /// </summary>
        public string Domain
        {
            get { return HttpClient.BaseAddress.Authority; }
            set
            {
                // The scheme is fixed to https; the value is a host, optionally with a port, not a
                // full URL.
                HttpClient.BaseAddress = new Uri(string.Format("https://{0}", value));
                // Accept and User-Agent are cleared before adding, so setting Domain repeatedly
                // still leaves one of each.
                HttpClient.DefaultRequestHeaders.Accept.Clear();
                HttpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                HttpClient.DefaultRequestHeaders.UserAgent.Clear();
                HttpClient.DefaultRequestHeaders.UserAgent.Add(_userAgent);
            }
        }

        /// <summary>
        /// Milliseconds before SendRequest's timer cancels a retrying request; the timer does
        /// nothing when retryOnError is false.
        /// </summary>
        public int MaxRetryTimeout { get; set; }
        #endregion

        /// <summary>
        /// Keys are inserted as given and only values are URL-encoded; the first pair gets "?" and
        /// the rest "&amp;", so url must not already carry a query string. For "items" with {"a":
        /// "1 2", "b": "x"} the result is "items?a=1+2&amp;b=x", since UrlEncode turns spaces into
        /// "+"; pairs follow the dictionary's enumeration order.
        /// </summary>
        string AppendQueryParameters(string url, IDictionary<string, string> parameters)
        {

            // Append query parameters
            if (parameters != null && parameters.Count > 0)
            {
                var first = true;
                foreach (var parameter in parameters)
                {
                    if (!first)
                    {
                        url += string.Format("&{0}={1}", parameter.Key, HttpUtility.UrlEncode(parameter.Value));
                        continue;
                    }

                    url += string.Format("?{0}={1}", parameter.Key, HttpUtility.UrlEncode(parameter.Value));
                    first = false;
                }
            }

            return url;
        }

        #region GET/POST/PUT/DELETE Methods

        /// <summary>
        /// The query is appended once, outside the lambda, so every attempt sends the same URL.
        /// </summary>
        public virtual async Task DeleteAsync(CancellationToken cancelToken, string url,
            IDictionary<string, string> parameters = null, bool retryOnError = false)
        {
            var requestUrl = AppendQueryParameters(url, parameters);
            await SendRequest(cancelToken, async token => await HttpClient.DeleteAsync(requestUrl, cancelToken),
                retryOnError);
        }

        /// <summary>
        /// Throws before any network call when no authentication object is set; otherwise the auth
        /// object is handed this client to do its own work.
        /// </summary>
        public virtual async Task EnsureAuthenticatedAsync(CancellationToken cancelToken)
        {
            if (Authentication == null)
            {
                throw new InvalidOperationException("An authorization method must be provided");
            }
            await Authentication.EnsureAuthenticatedAsync(this, cancelToken);
        }

        public virtual async Task<FileInfo> GetFileAsync(CancellationToken cancelToken, string url,
            MediaTypeWithQualityHeaderValue acceptType, IDictionary<string, string> parameters = null)
        {
            return await GetFileAsync(cancelToken, url, acceptType, parameters, null);
        }

        /// <summary>
        /// A non-empty body switches the verb from GET to POST and is sent as UTF-8 JSON. The
        /// result is a new temp file that the caller owns and has to delete. These requests skip
        /// SendRequest, so there is no retry and no RequestProgress reporting.
        /// </summary>
        public virtual async Task<FileInfo> GetFileAsync(CancellationToken cancelToken, string url,
            MediaTypeWithQualityHeaderValue acceptType, IDictionary<string, string> parameters = null, string body = null)
        {
            try
            {
                var requestUrl = AppendQueryParameters(url, parameters);
                var httpMethod = string.IsNullOrEmpty(body) ? HttpMethod.Get : HttpMethod.Post;
                using (var request = new HttpRequestMessage(httpMethod, requestUrl))
                {
                    request.Headers.Accept.Clear();
                    request.Headers.Accept.Add(acceptType);
                    //put updated request body over
                    if (!string.IsNullOrEmpty(body))
                        request.Content = new StringContent(body, Encoding.UTF8,
                            JsonMediaTypeFormatter.DefaultMediaType.MediaType);
                    
                    
                    // ResponseHeadersRead returns as soon as the headers arrive, so the body is
                    // streamed to disk instead of buffered in memory; a failed status throws
                    // before any temp file is created.
                    var response = await HttpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancelToken);
                    EnsureSuccessStatusCode(response);
                    using (var contentStream = await response.Content.ReadAsStreamAsync())
                    {
                        // GetTempFileName creates an empty file and returns its path;
                        // FileMode.Create then overwrites it.
                        var tempFile = Path.GetTempFileName();
                        using (var fileStream = new FileStream(tempFile, FileMode.Create, FileAccess.Write, FileShare.None, DefaultStreamBufferSize, true))
                        {
                            await contentStream.CopyToAsync(fileStream, DefaultStreamBufferSize, cancelToken);
                        }
                        return new FileInfo(tempFile);
                    }
                }
            }
            catch (Exception)
            {
                throw;
                
            }

        }

        /// <summary>
        /// Reads the whole body into memory; the cast throws InvalidCastException if the data
        /// decodes to an image that isn't a Bitmap, such as a metafile.
        /// </summary>
        public virtual async Task<Bitmap> GetBitmapAsync(CancellationToken cancelToken, string url)
        {
            using (var response = await HttpClient.GetAsync(url, cancelToken))
            {
                EnsureSuccessStatusCode(response);
                // The image reads from the MemoryStream for its whole lifetime, so that stream is
                // left open here rather than disposed.
                return (Bitmap) Image.FromStream(new MemoryStream(await response.Content.ReadAsByteArrayAsync()));
            }
        }

        /// <summary>
        /// Deserialization uses the default media-type formatters, so the response's content type
        /// picks the formatter, normally JSON given the Accept default.
        /// </summary>
        public virtual async Task<T> GetAsync<T>(CancellationToken cancelToken, string url,
            IDictionary<string, string> parameters = null, bool retryOnError = false)
        {
            var requestUrl = AppendQueryParameters(url, parameters);
            return await SendRequest<T>(cancelToken, async token => await HttpClient.GetAsync(requestUrl, cancelToken),
                retryOnError);
        }

        /// <summary>
        /// Reads the body synchronously through .Result. For any status other than 200, including
        /// other success codes, it parses the body as a JSON object and reports its "message"
        /// field. For a message "Bad request\n{\"message\":\"name missing\"}" the report ends with
        /// "Bad request\r\nname missing".
        /// </summary>
        private void LogResponse(HttpResponseMessage response)
        {
            string responseText = response.Content.ReadAsStringAsync().Result;

            if (response.StatusCode != HttpStatusCode.OK)
            {
                try
                {
                    var responseObject = JsonConvert.DeserializeObject<Dictionary<string, object>>(responseText);

                    // Bodies without a "message" key produce no report at all.
                    if (responseObject.ContainsKey("message"))
                    {
                        var message = (string) responseObject["message"];

                        var errorChunks = ((string) responseObject["message"]).Split(new[] {'\n'},
                            StringSplitOptions.RemoveEmptyEntries);

                        // A single line is reported unchanged. With more lines, the second line is
                        // tried as JSON: an inner message gives the first line plus that message,
                        // and an inner object without one keeps the full text. Lines after the
                        // second are ignored.
                        if (errorChunks.Length > 1)
                        {

                            try
                            {
                                dynamic errorObject = JsonConvert.DeserializeObject(errorChunks[1]);
                                if (errorObject.message != null)
                                {
                                    message = string.Format("{0}\r\n{1}", errorChunks[0], errorObject.message);
                                }
                            }
                            catch
                            {
                                // Any failure in the inner parse, including a runtime binder error
                                // on the dynamic access, keeps only the first line.
                                message = errorChunks[0];
                            }
                        }

                        // The line break is added only when there is message text, so an empty
                        // message adds nothing after the status.
                        RaiseRequestProgress("Melletra web communication returned error status: {0}{1}",
                            response.StatusCode,
                            (message.Length > 0) ? "\r\n" + message : string.Empty);
                    }
                }
                catch (Newtonsoft.Json.JsonReaderException)
                {
                    // A body that isn't valid JSON still gets a report, with only the status code.
                    RaiseRequestProgress(
                        string.Format("Melletra web communication returned error status: {0}", response.StatusCode));
                }
            }
        }

        /// <summary>
        /// A null body is sent as empty content rather than serialized.
        /// </summary>
        public virtual async Task PostAsync(CancellationToken cancelToken, string url, object requestBody,
            bool retryOnError = false)
        {
            await SendRequest(cancelToken, async token =>
            {
                if (requestBody == null)
                {
                    return await HttpClient.PostAsync(url, new StringContent(string.Empty), cancelToken);
                }
                return await HttpClient.PostAsJsonAsync(url, requestBody, cancelToken);
            }, retryOnError);
        }

        /// <summary>
        /// The string goes as StringContent with its default text/plain UTF-8 type, not JSON; null
        /// and empty both send an empty body.
        /// </summary>
        public virtual async Task PostStringAsync(CancellationToken cancelToken, string url, string requestBody,
            bool retryOnError = false)
        {
            await SendRequest(cancelToken, async token =>
            {
                if (string.IsNullOrEmpty(requestBody))
                {
                    return await HttpClient.PostAsync(url, new StringContent(string.Empty), cancelToken);
                }
                return await HttpClient.PostAsync(url, new StringContent(requestBody), cancelToken);

            }, retryOnError);
        }

        /// <summary>
        /// The request is built inside the lambda so each attempt gets a fresh HttpRequestMessage,
        /// because one message can be sent only once. Headers go through HttpRequestHeaders.Add,
        /// which rejects content header names such as Content-Type; a non-null body is serialized
        /// with a JSON formatter.
        /// </summary>
        public virtual async Task<T> PostAsync<T>(CancellationToken cancelToken, string url, object requestBody,
            IDictionary<string, string> additionalHeaders = null, bool retryOnError = false)
        {
           

            return await SendRequest<T>(cancelToken, async token =>
            {
                using (var request = new HttpRequestMessage(HttpMethod.Post, url))
                {
                    foreach (var header in HttpClient.DefaultRequestHeaders)
                    {
                        request.Headers.Add(header.Key, header.Value);
                    }

                    if (additionalHeaders != null)
                    {
                        foreach (var header in additionalHeaders)
                        {
                            request.Headers.Add(header.Key, header.Value);
                        }
                    }

                    request.Content = requestBody != null
                        ? new ObjectContent<object>(requestBody, new JsonMediaTypeFormatter())
                        : (HttpContent) new StringContent(string.Empty);
                   
                    return await HttpClient.SendAsync(request, cancelToken);
                }

            }, retryOnError);

        }

        /// <summary>
        /// requestBody must not be null, since FormUrlEncodedContent requires a collection; pairs
        /// are sent as application/x-www-form-urlencoded, and the same header restriction as in
        /// PostAsync&lt;T&gt; applies.
        /// </summary>
        public virtual async Task<T> PostFormUrlEncodedAsync<T>(CancellationToken cancelToken, string url,
            IEnumerable<KeyValuePair<string, string>> requestBody,
            IDictionary<string, string> additionalHeaders = null, bool retryOnError = false)
        {
            return await SendRequest<T>(cancelToken, async token =>
            {
                // Assigned inside the lambda, so later attempts reuse the dictionary already
                // defaulted on the first.
                additionalHeaders = additionalHeaders ?? new Dictionary<string, string>();
                using (var request = new HttpRequestMessage(HttpMethod.Post, url))
                {
                    foreach (var item in additionalHeaders)
                    {
                        request.Headers.Add(item.Key, item.Value);
                    }
                    request.Content = new FormUrlEncodedContent(requestBody);
                    return await HttpClient.SendAsync(request, cancelToken);
                }
            }, retryOnError);
        }

        /// <summary>
        /// The lambda passes SendRequest's linked token to HttpClient, so the caller or the
        /// MaxRetryTimeout timer can cancel a PUT in flight.
        /// </summary>
        public virtual async Task PutAsync(CancellationToken cancelToken, string url, object requestBody, bool retryOnError = false)
        {
            await SendRequest(cancelToken, async token =>
            {
                if (requestBody == null)
                {
                    return await HttpClient.PutAsync(url, new StringContent(string.Empty), token);
                }
                return await HttpClient.PutAsJsonAsync(url, requestBody, token);
            }, retryOnError);
        }

        /// <summary>
        /// Same body handling as PutAsync, with the success response read as T.
        /// </summary>
        public virtual async Task<T> PutAsync<T>(CancellationToken cancelToken, string url, object requestBody, bool retryOnError = false)
        {
            return await SendRequest<T>(cancelToken, async token =>
            {
                if (requestBody == null)
                {
                    return await HttpClient.PutAsync(url, new StringContent(string.Empty), token);
                }
                return await HttpClient.PutAsJsonAsync(url, requestBody, token);
            }, retryOnError);
        }
        #endregion

        #region Streaming Methods

        /// <summary>
        /// The four public stream methods only pick the verb and delegate to StreamAsync; the
        /// non-generic ones check the response status and then drop the response.
        /// </summary>
        public virtual async Task PostStreamAsync(CancellationToken cancelToken, string url, Stream stream,
            IDictionary<string, string> additionalHeaders = null, bool retryOnError = false)
        {
            await StreamAsync(cancelToken, url, stream, HttpMethod.Post, additionalHeaders);
        }

        public virtual async Task<T> PostStreamAsync<T>(CancellationToken cancelToken, string url, Stream stream,
            IDictionary<string, string> additionalHeaders = null, bool retryOnError = false)
        {
            return await StreamAsync<T>(cancelToken, url, stream, HttpMethod.Post, additionalHeaders);
        }

        public virtual async Task PutStreamAsync(CancellationToken cancelToken, string url, Stream stream,
            IDictionary<string, string> additionalHeaders = null, bool retryOnError = false)
        {
            await StreamAsync(cancelToken, url, stream, HttpMethod.Put, additionalHeaders);
        }

        public virtual async Task<T> PutStreamAsync<T>(CancellationToken cancelToken, string url, Stream stream,
            IDictionary<string, string> additionalHeaders = null, bool retryOnError = false)
        {
            return await StreamAsync<T>(cancelToken, url, stream, HttpMethod.Put, additionalHeaders);
        }
        
        /// <summary>
        /// Builds an absolute URI from BaseAddress, so url has to be relative to the domain.
        /// Disposing the request also disposes its StreamContent and with it the caller's stream,
        /// so that stream can't be read again after the call.
        /// </summary>
        private async Task StreamAsync(CancellationToken cancelToken, string url, Stream stream,
            HttpMethod method, IDictionary<string, string> additionalHeaders = null, bool retryOnError = false)
        {
            await SendRequest(cancelToken, async token =>
            {
                additionalHeaders = additionalHeaders ?? new Dictionary<string, string>();

                var request = new HttpRequestMessage()
                {
                    Content = new StreamContent(stream),
                    Method = method,
                    RequestUri = new Uri(HttpClient.BaseAddress, url)
                };

                using (request)
                {
                    foreach (var header in HttpClient.DefaultRequestHeaders)
                    {
                        request.Headers.Add(header.Key, header.Value);
                    }

                    foreach (var header in additionalHeaders)
                    {
                        // Names beginning with "Content" go on the content headers, since
                        // HttpRequestHeaders rejects them: "Content-Type" lands on the content,
                        // "X-Id" on the request. The check is case-sensitive, so a lowercase
                        // "content-type" goes to the request headers.
                        if (header.Key.StartsWith("Content"))
                        {
                            request.Content.Headers.Add(header.Key, header.Value);
                        }
                        else
                        {
                            request.Headers.Add(header.Key, header.Value);
                        }
                    }

                    return await HttpClient.SendAsync(request, cancelToken);
                }

            }, retryOnError);
        }

        /// <summary>
        /// Same as the non-generic StreamAsync, with the success body read as T.
        /// </summary>
        private async Task<T> StreamAsync<T>(CancellationToken cancelToken, string url, Stream stream,
            HttpMethod method, IDictionary<string, string> additionalHeaders = null,
            bool retryOnError = false)
        {
            return await SendRequest<T>(cancelToken, async token =>
            {
                additionalHeaders = additionalHeaders ?? new Dictionary<string, string>();

                var request = new HttpRequestMessage()
                {
                    Content = new StreamContent(stream),
                    Method = method,
                    RequestUri = new Uri(HttpClient.BaseAddress, url)
                };

                using (request)
                {
                    foreach (var header in HttpClient.DefaultRequestHeaders)
                    {
                        request.Headers.Add(header.Key, header.Value);
                    }

                    foreach (var header in additionalHeaders)
                    {
                        if (header.Key.StartsWith("Content"))
                        {
                            request.Content.Headers.Add(header.Key, header.Value);
                        }
                        else
                        {
                            request.Headers.Add(header.Key, header.Value);
                        }
                    }

                    return await HttpClient.SendAsync(request, cancelToken);
                }

            }, retryOnError);
        }

        #endregion

        #region Utility Methods

        /// <summary>
        /// HandleErrorStatusCode is the hook for failed statuses; the response is returned only if
        /// that hook returns without throwing.
        /// </summary>
        public HttpResponseMessage EnsureSuccessStatusCode(HttpResponseMessage response)
        {
            if (!response.IsSuccessStatusCode)
            {
                HandleErrorStatusCode(response);
            }
            return response;
        }

        /// <summary>
        /// DefaultConnectionLimit applies only to service points created later, so the existing
        /// point for the current domain is updated as well; this needs Domain to be set.
        /// </summary>
        public void SetMaximumThreadCount(int threadCount)
        {
            ServicePointManager.DefaultConnectionLimit = threadCount;
            var servicePoint = ServicePointManager.FindServicePoint(new Uri(string.Format("https://{0}/", Domain)));
            if (servicePoint != null)
                servicePoint.ConnectionLimit = threadCount;
        }

        /// <summary>
        /// The base version throws HttpRequestException from the response's own check; an override
        /// can throw another exception, or by returning let the failed response through to the
        /// caller.
        /// </summary>
        protected virtual void HandleErrorStatusCode(HttpResponseMessage response)
        {
            response.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Handlers run synchronously on the calling thread.
        /// </summary>
        public void RaiseRequestProgress(string message, params object[] items)
        {
            if (RequestProgress != null)
            {
                RequestProgress(message, items);
            }
        }

        #endregion

        #region Retry Helpers

        /// <summary>
        /// SendRequest has already checked the status, so only a success response is deserialized.
        /// </summary>
        internal async Task<T> SendRequest<T>(CancellationToken cancelToken, Func<CancellationToken, Task<HttpResponseMessage>> requestOperation, bool retryOnError)
        {
            return await (await SendRequest(cancelToken, requestOperation, retryOnError)).Content.ReadAsAsync<T>(cancelToken);
        }

        /// <summary>
        /// Runs requestOperation until it yields a success status or retrying stops. Without
        /// retryOnError there is one attempt: no response raises "Failed to get a response"
        /// wrapping the caught exception, and an error status goes to EnsureSuccessStatusCode. With
        /// retryOnError, failures and exceptions are retried until success or cancellation, which
        /// surfaces as OperationCanceledException.
        /// </summary>
        internal async Task<HttpResponseMessage> SendRequest(CancellationToken cancelToken, Func<CancellationToken, Task<HttpResponseMessage>> requestOperation, bool retryOnError)
        {
            var attemptCount = 0;
            HttpResponseMessage response = null;
            Exception lastException = null;
            // Linked so that either the caller's token or the timer below cancels the retry loop.
            var cts = CancellationTokenSource.CreateLinkedTokenSource(cancelToken);
            var retryCancelToken = cts.Token;

            // One-shot timer: due after MaxRetryTimeout, with a period of -1 that disables
            // repeats. It cancels only when retryOnError is set, and disposing it at the end of
            // the using stops a firing still pending.
            using (new Timer(state =>
            {
                if (retryOnError)
                    ((CancellationTokenSource)state).Cancel();
            }, cts, TimeSpan.FromMilliseconds(MaxRetryTimeout), TimeSpan.FromMilliseconds(-1)))
            {
                // The loop condition short-circuits, so ShouldRetryRequest runs and the counter
                // advances only after a failed attempt; the counter is post-incremented, so the
                // first retry sees 0.
                do
                {
                    // Checked before each attempt, so a cancellation raised during a failed
                    // attempt ends the loop here.
                    retryCancelToken.ThrowIfCancellationRequested();

                    try
                    {
                        response = await requestOperation(retryCancelToken);
                        LogResponse(response);
                    }
                    catch (Exception ex)
                    {
                        // Every exception is caught, including a timeout or cancellation from
                        // HttpClient; without retries it reaches the caller only as the inner
                        // exception of the generic failure.
                        lastException = ex;
                        //this is a proxy error.
                        if (ex.InnerException != null && ex.InnerException is WebException)
                        {
                            var wex = (WebException) ex.InnerException;
                            // A 407 from the proxy arrives as a ProtocolError WebException whose
                            // message contains "407". It is turned into a synthetic
                            // ProxyAuthenticationRequired response, so the caller gets an HTTP
                            // status error instead of the generic failure.
                            if (wex.Status == WebExceptionStatus.ProtocolError && wex.Message.Contains("407"))
                            {

                                RaiseRequestProgress(
                                    "Your proxy server returned that it requires authentication, please check your proxy settings and try again.");

                                response =
                                    new HttpResponseMessage(System.Net.HttpStatusCode.ProxyAuthenticationRequired);
                            }

                        }



                    }
                } while ((response == null || !response.IsSuccessStatusCode)
                         && await ShouldRetryRequest(retryCancelToken, retryOnError, attemptCount++));
            }

            // Reached only when the last attempt threw outside the 407 case.
            if (response == null)
            {
                throw new Exception("Failed to get a response from the server", lastException);
            }

            EnsureSuccessStatusCode(response);
            return response;
        }

        /// <summary>
        /// Returns false at once without retryOnError; otherwise it waits by attempt number and
        /// always returns true. Traced: attempt 0 retries at once, attempts 1 to 3 wait 5 s, 30 s
        /// and 2 min, and every later attempt waits 5 min, until the token cancels the delay.
        /// </summary>
        private async Task<bool> ShouldRetryRequest(CancellationToken cancelToken, bool retryOnError, int attemptCount)
        {
            if (retryOnError)
            {

                int i = 0;
                if (attemptCount == 1)
                    i = 5000; //5 seconds
                else if (attemptCount == 2)
                    i = 30000; //30 seconds
                else if (attemptCount == 3)
                    i = 120000; //2 minutes
                else if (attemptCount >= 4)
                    i = 300000; //5 minutes

                if (i > 0)
                    await Task.Delay(i, cancelToken);

                return true;
            }
            return false;
        }
        
       


        #endregion

        #region IDisposable

        /// <summary>
        /// Runs the managed cleanup once; repeated calls return early through _disposed.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only Pusher and HttpClient are released; the other managers are left as they are.
        /// Exceptions from either disposal are swallowed so one failure doesn't stop the other, and
        /// each reference is cleared only when its Dispose succeeded.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                if (Pusher != null)
                {
                    try
                    {
                        Pusher.Dispose();
                        Pusher = null;
                    }
                    catch (Exception)
                    {
                    }

                }

                if (HttpClient != null)
                {
                    try
                    {
                        // An HttpClient built over a handler this way disposes that handler with
                        // it.
                        HttpClient.Dispose();
                        HttpClient = null;
                    }
                    catch (Exception)
                    {
                    }

                }
            }
            // Set even when disposing is false, so later calls do nothing.
            _disposed = true;
        }

        #endregion

    }
}
