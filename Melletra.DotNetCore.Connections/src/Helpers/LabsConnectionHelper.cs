/*
 * Obtains Labs API keys for a connection and builds Labs and CRUD service clients from it. Both
 * ensure methods change and return the connection passed in, and they persist any new key through
 * MelletraAccount.Save. The CRUD path first probes an existing key, clears it on failure, and then
 * obtains a new one over OAuth. The client factories share one proxy rule: a connection's proxy is
 * used only when it is set, its type is not None, and the caller did not ask to drop it. The two
 * Convert overloads translate proxy settings between the SellaLor and Labs shapes.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Melletra.DotNetCore.Connections.Auth;
using Melletra.DotNetCore.Connections.Client;
using Melletra.DotNetCore.Labs.Services.LabsServicesApi;
using Melletra.DotNetCore.Labs.Services.LabsServicesApi.Auth;

namespace Melletra.DotNetCore.Connections.Helpers
{
    public static class LabsConnectionHelper
    {
        /// <summary>
        /// Registers the customer with the Labs service only when EncryptedLabsApiKey is empty,
        /// using the connection's domain and API key. If the client or the response is null, the
        /// connection comes back unchanged and nothing is saved.
        /// </summary>
        public static async Task<MelletraConnection> EnsureAuthenticated(MelletraConnection connection, CancellationToken token)
        {
            if (string.IsNullOrEmpty(connection.EncryptedLabsApiKey))
            {
                var labsClient = GetUnauthenticatedClient(connection);
                if (labsClient != null)
                {
                    var response = await labsClient.Authentication.RegisterCustomerAsync(token, connection.Domain, connection.ApiKey);
                    if (response != null)
                    {
                        // Set the domain labs token
                        connection.LabsApiKey = response.AuthToken;

                        // Save the new token to the account
                        Account.MelletraAccount.Save(connection);
                    }
                }
            }

            return connection;
        }

        public static async Task<MelletraConnection> EnsureAuthWithMelletraCrud(MelletraConnection connection, CancellationToken token)
        {
            // An existing key is checked first so that a stale key gets replaced. A live key is
            // probed with a header-token request, and any exception from that probe blanks the key
            // so that the second block gets a new one.
            if (!string.IsNullOrEmpty(connection.LabsApiKey))
            {
                try
                {
                    var crudClient = new Labs.Services.LabsServicesApi.MelletraCrudClient(new MelletraCrudAuth(connection.LabsApiKey), connection.Username, connection.Domain, null);
                    await crudClient.GetApplicationByHeaderTokenAsync(token);
                }
                catch (Exception)
                {
                    connection.LabsApiKey = "";
                }
            }

            if (string.IsNullOrEmpty(connection.LabsApiKey))
            {
                string oauthToken;
                // The OAuth client is disposed as soon as its token is read. If no token comes
                // back, the method returns without a key.
                using (var melletraClient = await AccountHelper.GetConnectionHelper().GetMelletraClient(connection, AccountHelper.ConnectionType.Auto))
                {
                    await melletraClient.EnsureAuthenticatedAsync(token);
                    oauthToken = melletraClient.GetOauthToken();
                }

                if (!string.IsNullOrEmpty(oauthToken))
                {
                    var crudClient = new Labs.Services.LabsServicesApi.MelletraCrudClient(new MelletraCrudOauthAuth(oauthToken), connection.Username, connection.Domain, null);
                    // The application name comes from the domain and username. If that application
                    // exists, its header token is refreshed by Id; otherwise a new application is
                    // created. Either way, the new header token is stored and saved.
                    var appName = Labs.Services.LabsServicesApi.Manager.MelletraCrudQueryValueManager.GetAppName(connection.Domain, connection.Username);
                    var app = await crudClient.GetApplicationAsync(token, connection.Domain, appName);

                    if (string.IsNullOrEmpty(connection.LabsApiKey) || app == null)
                    {
                        if (app != null)
                        {
                            var response = await crudClient.RefreshTokenAsync(token, app.Id);

                            connection.LabsApiKey = response.HeaderToken;
                            Account.MelletraAccount.Save(connection);
                        }
                        else
                        {
                            var response = await crudClient.CreateApplicationAsync(token, appName, connection.Domain);
                            if (response != null)
                            {
                                connection.LabsApiKey = response.HeaderToken;
                                Account.MelletraAccount.Save(connection);
                            }
                        }
                    }
                }
            }

            return connection;
        }

        public static Labs.Services.LabsServicesApi.LabsClient GetUnauthenticatedClient(MelletraConnection connection, bool alwaysRemoveProxy = false)
        {
            if (connection == null) return null;
            Labs.Services.LabsServicesApi.LabsClient toReturn = null;
            // A proxy is applied only when one is set with a type other than None and
            // alwaysRemoveProxy is false. A null connection yields null rather than a client.
            if (connection.ClientProxy != null && connection.ClientProxy.Type != SellaLor.ProxyType.None && !alwaysRemoveProxy)
            {
                toReturn = new Labs.Services.LabsServicesApi.LabsClient(new LabsUnauthenticatedAuth(), "https://office-services.example", Convert(connection.ClientProxy));
            }
            else
            {
                toReturn = new Labs.Services.LabsServicesApi.LabsClient(new LabsUnauthenticatedAuth(), "https://office-services.example");
            }
            return toReturn;
        }

        /// <summary>
        /// Follows the same proxy rule as GetUnauthenticatedClient, but requests carry the
        /// connection's LabsApiKey as the API token. An empty key is still passed through here.
        /// </summary>
        public static Labs.Services.LabsServicesApi.LabsClient GetAuthenticatedClient(MelletraConnection connection, bool alwaysRemoveProxy = false)
        {
            if (connection == null) return null;
            Labs.Services.LabsServicesApi.LabsClient toReturn = null;
            if (connection.ClientProxy != null && connection.ClientProxy.Type != SellaLor.ProxyType.None && !alwaysRemoveProxy)
            {
                toReturn = new Labs.Services.LabsServicesApi.LabsClient(new LabsApiTokenAuth(connection.LabsApiKey), "https://office-services.example", Convert(connection.ClientProxy));
            }
            else
            {
                toReturn = new Labs.Services.LabsServicesApi.LabsClient(new LabsApiTokenAuth(connection.LabsApiKey), "https://office-services.example");
            }
            return toReturn;
        }

        public static Labs.Services.LabsServicesApi.MelletraCrudClient GetCrudClient(MelletraConnection connection, bool alwaysRemoveProxy = false)
        {
            // Unlike the LabsClient factories, this returns null when no key is stored. It passes
            // the proxy as a nullable argument rather than choosing between constructors.
            if (connection == null || string.IsNullOrEmpty(connection.LabsApiKey)) return null;

            LabsClientProxy proxy = null;
            if (alwaysRemoveProxy)
            {
                proxy = null;
            }
            else if(connection.ClientProxy != null && connection.ClientProxy.Type != SellaLor.ProxyType.None)
            {
                proxy = Convert(connection.ClientProxy);
            }

            return new Labs.Services.LabsServicesApi.MelletraCrudClient(new MelletraCrudAuth(connection.LabsApiKey), connection.Username, connection.Domain, proxy);
        }

        /// <summary>
        /// Builds a client from a raw token instead of a connection. The proxy is taken as already
        /// converted and is used unless it is null or alwaysRemoveProxy is set; an empty token
        /// yields null.
        /// </summary>
        public static Labs.Services.LabsServicesApi.LabsClient GetClient(string labsApiToken, LabsClientProxy proxy = null, bool alwaysRemoveProxy = false)
        {
            if (string.IsNullOrEmpty(labsApiToken)) return null;
            Labs.Services.LabsServicesApi.LabsClient toReturn = null;
            if (alwaysRemoveProxy || proxy == null)
            {
                toReturn = new Labs.Services.LabsServicesApi.LabsClient(new LabsApiTokenAuth(labsApiToken), "https://office-services.example");
            }
            else
            {
                toReturn = new Labs.Services.LabsServicesApi.LabsClient(new LabsApiTokenAuth(labsApiToken), "https://office-services.example", proxy);
            }
            return toReturn;
        }

        /// <summary>
        /// Copies the proxy fields and maps the types Manual to Http, Socks to Socks, None to None
        /// and System to Default. An enum value outside these four leaves Type at whatever a new
        /// LabsClientProxy starts with.
        /// </summary>
        public static LabsClientProxy Convert(SellaLor.ClientProxy proxy)
        {
            if (proxy == null) return null;

            var toReturn = new LabsClientProxy();
            toReturn.Domain = proxy.Domain;
            toReturn.Password = proxy.Password;
            toReturn.Port = proxy.Port;
            toReturn.RequiresAuth = proxy.RequiresAuth;
            toReturn.Server = proxy.Server;
            switch (proxy.Type)
            {
                case SellaLor.ProxyType.Manual:
                    toReturn.Type = LabsClientProxy.ProxyType.Http;
                    break;
                case SellaLor.ProxyType.Socks:
                    toReturn.Type = LabsClientProxy.ProxyType.Socks;
                    break;
                case SellaLor.ProxyType.None:
                    toReturn.Type = LabsClientProxy.ProxyType.None;
                    break;
                case SellaLor.ProxyType.System:
                    toReturn.Type = LabsClientProxy.ProxyType.Default;
                    break;
            }
            toReturn.Username = proxy.Username;
            return toReturn;
        }

        /// <summary>
        /// Does the reverse of the other Convert: Http becomes Manual and Default becomes System.
        /// Converting a proxy one way and back therefore restores its type for the four mapped
        /// values.
        /// </summary>
        public static SellaLor.ClientProxy Convert(LabsClientProxy proxy)
        {
            if (proxy == null) return null;

            var toReturn = new SellaLor.ClientProxy();
            toReturn.Domain = proxy.Domain;
            toReturn.Password = proxy.Password;
            toReturn.Port = proxy.Port;
            toReturn.RequiresAuth = proxy.RequiresAuth;
            toReturn.Server = proxy.Server;
            switch (proxy.Type)
            {
                case LabsClientProxy.ProxyType.Http:
                    toReturn.Type = SellaLor.ProxyType.Manual;
                    break;
                case LabsClientProxy.ProxyType.Socks:
                    toReturn.Type = SellaLor.ProxyType.Socks;
                    break;
                case LabsClientProxy.ProxyType.None:
                    toReturn.Type = SellaLor.ProxyType.None;
                    break;
                case LabsClientProxy.ProxyType.Default:
                    toReturn.Type = SellaLor.ProxyType.System;
                    break;
            }
            toReturn.Username = proxy.Username;
            return toReturn;
        }
    }
}
