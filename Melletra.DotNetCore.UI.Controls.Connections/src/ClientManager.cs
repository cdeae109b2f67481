/*
 * Holds process-wide client plumbing for the UI: a lazily built client cache, a client provider,
 * and a UI synchronization context that SetUIContext has to capture before any prompt is shown.
 * Requests that come back unauthorized go through the handler from
 * GetUnauthorizedConnectionHandler, which picks a recovery by connection type: re-entering a
 * password, the SSO flow in CreateSSOConnection, the new-connection wizard, or a warning. For SAML
 * servers the SSO flow shows a browser on the UI thread, trades the SAML response for a session
 * token and saves the connection as SSO. Shared flags keep only one SSO browser and one
 * access-denied box open at a time.
 */
using System;
using System.Collections.Concurrent;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using DevExpress.XtraEditors;
using Melletra.DotNetCore.Connections.Auth;
using Melletra.DotNetCore.Connections.Client;
using Melletra.DotNetCore.Connections.Helpers;
using Melletra.DotNetCore.Rendering.Utility.Cache;
using Melletra.DotNetCore.Utility;
using static Melletra.DotNetCore.Utility.Constants;
using SellaLor;
using SellaLor.Auth;
using SellaLor.Model.User;
using System.Windows.Forms;

namespace Melletra.DotNetCore.UI.Controls.Connections
{
    public class ClientManager
    {
        /// <summary>
        /// Created on the first read of Cache, under ClientCacheLocker.
        /// </summary>
        private static ClientCache _clientCache = null;
        private static MitaLorAuthProvider _authProvider = new MitaLorAuthProvider();
        /// <summary>
        /// Used by CreateSSOConnection, GetUnauthenticatedClient and GetTempClient. On its first
        /// read, the Cache getter replaces it with a provider over a fresh MitaLorAuthProvider, so
        /// clients made before and after that point come from different providers.
        /// </summary>
        private static ClientProvider _clientProvider = new ClientProvider(_authProvider);
        private static ConcurrentDictionary<string, Task<IMelletraAuth>> _authTasks = new ConcurrentDictionary<string, Task<IMelletraAuth>>();
        /// <summary>
        /// Also guards IsPromptingForSsso, not only the cache.
        /// </summary>
        private static object ClientCacheLocker = new object();
        /// <summary>
        /// True from the moment one caller claims the SSO prompt until the browser closes, so
        /// callers in between do not open a second browser.
        /// </summary>
        private static bool IsPromptingForSsso = false;
        /// <summary>
        /// Plain bool without a lock; it keeps UnpermissionedRequest from stacking a second box
        /// while XtraMessageBox.Show is still blocking.
        /// </summary>
        private static bool DisplayingError = false;
        /// <summary>
        /// The SSO browser, the password re-entry dialog and ShowAuthMessage go through this
        /// context, and it is read without a null check, so SetUIContext has to run first.
        /// </summary>
        private static SynchronizationContext _syncContext;

        public static void SetUIContext()
        {
            // Falls back to a new WindowsFormsSynchronizationContext when the calling thread has
            // none.
            _syncContext = SynchronizationContext.Current ?? new WindowsFormsSynchronizationContext();
        }

        public static ClientCache Cache
        {
            get
            {
                lock (ClientCacheLocker)
                {
                    // The null check and the creation share the lock, so callers on several
                    // threads still get a single cache.
                    if (_clientCache == null)
                    {
                        _clientProvider = new ClientProvider(new MitaLorAuthProvider());
                        _clientCache = new ClientCache(_clientProvider);
                    }

                    return _clientCache;
                }
            }
        }

        /// <summary>
        /// This method determines the type of authentication required for a given domain. If there is no
        /// active User logged in, it will display the proper prompt before allowing the user to connect to
        /// the appropriate SSO provider.
        /// </summary>
        /// <param name="connection"></param>
        /// <returns>An updated IMelletraAuth instance.</returns>
        public static async Task<IMelletraAuth> CreateSSOConnection(IWin32Window parent, MelletraConnection connection, ServerAuthTypeResponse serverAuth = null)
        {
            // This task is completed from the SamlResponse handler, or when the browser closes
            // without a response. If another prompt is already open, or the server is not SAML, it
            // is completed at once with the connection's current auth.
            var tcs = new TaskCompletionSource<IMelletraAuth>();

            // Made before any login so the SAML response can be exchanged for a token without
            // existing credentials.
            var tempClient = _clientProvider.GetUnauthenticatedClient(connection);


            if (serverAuth == null)
            {
                // Callers that already know the auth type pass it in and skip this server round
                // trip.
                serverAuth = await GetServerAuthenticationType(connection);
            }

            // Don't prompt more than once per program execution
            bool promptForSsoLogin = false;
            if (serverAuth.Type == ServerAuthentication.Saml)
            {
                // Test and set happen under the lock, so of two concurrent SAML callers only the
                // first gets promptForSsoLogin set to true.
                lock (ClientCacheLocker)
                {
                    if (!IsPromptingForSsso)
                    {
                        IsPromptingForSsso = true;
                        promptForSsoLogin = true;
                    }
                }

                if (promptForSsoLogin)
                {
                    // Post returns at once; the browser runs on the UI thread while this method
                    // waits on tcs below.
                    _syncContext.Post(o =>
                    {

                        var ssoBrowser = new SSOBrowser(serverAuth);
                        bool samlResponded = false;
                        // Resets IsPromptingForSsso whether or not a response arrived.
                        ssoBrowser.OnSsoBrowserClosed += OnSsoBrowserClose;
                        // Closed without a SAML response, the caller gets the connection's current auth.
                        ssoBrowser.OnSsoBrowserClosed += () => { if (!samlResponded) tcs.TrySetResult(MitaLorAuthProvider.Instance.CreateAuth(connection)); };

                        ssoBrowser.SamlResponse += async (string samlResponse) =>
                        {
                            // Set before Close so that, if closing raises OnSsoBrowserClosed, the
                            // closed handler does not complete tcs with the pre-login auth, and
                            // the SetResult below does not meet a task that is already complete.
                            samlResponded = true;
                            ssoBrowser.Close();

                            // A failed SAML login, or a login call that throws, yields a null
                            // token. It is still saved, as an empty session token, and the task
                            // still completes.
                            string token = null;
                            try
                            {
                                token = await AcquireSessionToken(tempClient, samlResponse);
                            }
                            catch (Exception)
                            {
                            }

                            SaveConnectionAsSSO(connection, token);

                            // CreateAuth runs only after the save, so it sees the connection's
                            // updated SSO fields.
                            tcs.SetResult(MitaLorAuthProvider.Instance.CreateAuth(connection));

                        };
                        // Modal, so the posted callback stays on the UI thread until the browser
                        // closes.
                        ssoBrowser.ShowDialog(parent);
                    }, null);
                }
            }
            if (!promptForSsoLogin)
            {
                tcs.SetResult(MitaLorAuthProvider.Instance.CreateAuth(connection));
            }
            // Callers wait here until the SSO login finishes or the browser closes.
            return await tcs.Task;
        }

        public static void OnSsoBrowserClose()
        {
            // Reset the flag so as to allow reprompting the server the next time it is needed
            lock (ClientCacheLocker)
            {
                IsPromptingForSsso = false;
            }
        }

        public static async Task<ServerAuthTypeResponse> GetServerAuthenticationType(MelletraConnection connection)
        {
            // Asked with an unauthenticated client, since the answer is needed before any
            // credentials are chosen.
            return await GetUnauthenticatedClient(connection).Users.GetServerAuthenticationMethod();
        }


        private static async Task<string> AcquireSessionToken(SellaLor.MelletraClient client, string samlResponse)
        {
            LoginResponse sessionResponse = await client.Users.SamlLogin(new SamlLoginRequest{SamlResponse = samlResponse});
            // A response with Success false yields null, even if it carries a token string.
            return sessionResponse.Success ? sessionResponse.SessionToken : null;

        }

        private static void SaveConnectionAsSSO(MelletraConnection connection, string token)
        {
            // API key and password are blanked, a null or empty Username becomes empty, and a null
            // token is stored as an empty LastSessionToken before the connection is saved through
            // the connection helper.
            connection.UseApiKey = false;
            if (string.IsNullOrEmpty(connection.Username))
                connection.Username = "";
            connection.ApiKey = "";
            connection.Password = "";
            connection.LastSessionToken = token ?? "";
            connection.IsSSO = true;
            AccountHelper.GetConnectionHelper().SaveConnection(connection);
        }
        
        public static void UnpermissionedRequest(string message)
        {
            // A second call while the first box is still showing returns without showing anything.
            if (DisplayingError) return;

            DisplayingError = true;
            try
            {
                // Shown on the calling thread, not through _syncContext. Any exception from it is
                // swallowed, and the flag is cleared in finally.
                XtraMessageBox.Show(message, "User does not have access!!", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception)
            {
            }
            finally
            {
                DisplayingError = false;
            }
        }


        public static UnauthorizedRequestHandler GetUnauthorizedConnectionHandler(IWin32Window parent, Product product)
        {
            // The returned handler replaces client.Authentication with whatever the matched case
            // yields, and it sets ShouldRetry in the cases that can recover.
            return async delegate (MitaLorClient client, HttpResponseMessage message)
            {
                // Cases go from most to least specific. A client whose auth is already
                // MelletraUnauthenticatedAuth stays unauthenticated whatever its connection type,
                // and the final catch-all also falls back to unauthenticated.
                client.Authentication = await MatchCase.For<AccountHelper.ConnectionType>(ClientManager._authProvider.DetermineConnectionType(client.Connection)).Case(t => client.Authentication.GetType().Equals(typeof(MelletraUnauthenticatedAuth)), () => Task.Run<IMelletraAuth>(() => new MelletraUnauthenticatedAuth()))
                                        .Case(t => t == AccountHelper.ConnectionType.ForceUsernameAndPassword, () =>
                                        {
                                            client.ShouldRetry = true;
                                            // Shown on the UI thread while the request waits, so
                                            // the retry signs in anew with the re-entered password.
                                            _syncContext.Send(o =>
                                            {
                                                using (var reauth = new ReAuthorizeConnectionDlg(product, client.Connection))
                                                {
                                                    reauth.ShowDialog(parent);
                                                    // Overrides the true set above, so a dialog that
                                                    // ends without success turns the retry off.
                                                    client.ShouldRetry = reauth.Success;
                                                }
                                            }, null);

                                            // Built after Send returns, so it reads the username
                                            // and password as the dialog left them.
                                            return Task.FromResult<IMelletraAuth>(new MelletraUsernameAuth(client.Connection.Username, client.Connection.Password));
                                        })
                                        .Case(AccountHelper.ConnectionType.ForceSSO, () =>
                                        {
                                            client.ShouldRetry = true;
                                            // The handler waits here for the whole SSO flow; if
                                            // another prompt is already open, it gets the
                                            // connection's current auth at once.
                                            return ClientManager.CreateSSOConnection(parent, client.Connection);
                                        })
                                        .Case(t => t == AccountHelper.ConnectionType.ForceApiKey && string.IsNullOrEmpty(client.Connection.ApiKey), () => Task.Run<IMelletraAuth>(() =>
                                        {
                                            // With no stored key, the wizard is shown so one can
                                            // be entered; the auth returned is the client's
                                            // existing one.
                                            client.ShouldRetry = true;
                                            using (var wizard = new NewConnectionWizard(product, client.Connection))
                                            {
                                                wizard.ShowDialog(parent);
                                            }
                                            return client.Authentication;
                                        }))
                                        .Case(t => t == AccountHelper.ConnectionType.ForceApiKey, () => Task.Run<IMelletraAuth>(() =>
                                        {
                                            // A stored key that was rejected only leads to a
                                            // warning, and ShouldRetry is not set.
                                            if (client.DisplayAuthWarnings)
                                            {
                                                ShowAuthMessage(parent, client);
                                            }

                                            return client.Authentication;
                                        }))
                                        .Case(t => true, () => Task.Run<IMelletraAuth>(() => new MelletraUnauthenticatedAuth())).Match<Task<IMelletraAuth>>();
            };
        }

        public static void ShowAuthMessage(IWin32Window parent, MitaLorClient client, string message = null)
        {
            // Without a message, the default text names client.Domain in quotes.
            message = message ?? string.Format(@"A request to '{0}' could not be completed. Please check the key or credentials for this connection and try again.", client.Domain);
            // Post queues the box and returns, so the caller is not blocked while the box is open.
            _syncContext.Post(o =>
            {
                XtraMessageBox.Show(parent, message, "Melletra Authentication", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }, null);
        }

        public static SellaLor.MelletraClient GetUnauthenticatedClient(MelletraConnection connection)
        {
            // Goes through the current _clientProvider, which the Cache getter may have replaced.
            return _clientProvider.GetUnauthenticatedClient(connection);
        }
        
        public static SellaLor.MelletraClient GetTempClient(MelletraConnection connection, IMelletraAuth auth = null)
        {
            var client = _clientProvider.CreateClient(connection, auth);
            // Turned off so the ForceApiKey case of the unauthorized handler shows no warning for
            // this client.
            client.DisplayAuthWarnings = false;

            return client;
        }
    }
}
