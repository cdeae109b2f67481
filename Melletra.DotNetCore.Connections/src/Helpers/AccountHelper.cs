using SellaLor.Model.User;
using Melletra.DotNetCore.Connections.Account;
using Melletra.DotNetCore.Connections.Auth;
using Melletra.DotNetCore.Connections.Client;
using static Melletra.DotNetCore.Utility.Constants;
using System;
using System.Collections.Generic;
using System.Linq;
using Melletra.DotNetCore.Utility;
using System.Threading.Tasks;
using System.Threading;

namespace Melletra.DotNetCore.Connections.Helpers
{
    public class AccountHelper
    {
        private static AccountHelper _connectionHelper;
        public static readonly string OAuthClientId = "YOUR_OAUTH_CLIENT_ID";
        public static readonly string OAuthRedirectUri = "http://localhost:50148";
        public static readonly string OAuthScope = "melletra";
        private TimestampCache<string, SellaLor.Model.User.User> _userCache;
        private TimestampCache<string, List<Product>> _productCache;

        private AccountHelper()
        {
            // Both caches are built with the same value of 15 for their expiry window.
            _userCache = new TimestampCache<string, SellaLor.Model.User.User>(15);
            _productCache = new TimestampCache<string, List<Product>>(15);
        }

        public static AccountHelper GetConnectionHelper()
        {
            // Created on first use and shared afterward, so the user and product caches persist
            // across callers; creation is not locked against concurrent first calls.
            return _connectionHelper ?? (_connectionHelper = new AccountHelper());
        }

        public MelletraConnection GetDefaultConnection()
        {
            return MelletraAccount.GetDefaultConnection();
        }
        
        /// <summary>
        /// Drops all cached users and product lists, so the next validation and product lookup go
        /// back to the server.
        /// </summary>
        public void ClearCaches()
        {
            _userCache.Clear();
            _productCache.Clear();
        }

        /// <summary>
        /// Returns a list of MelletraConnections associated with this account.
        /// </summary>
        /// <returns></returns>
        public async Task<MelletraConnectionCollection> GetConnections(Product product, CancellationToken token = default, bool forceRefresh = false)
        {            
            var toReturn = new MelletraConnectionCollection();
            try
            {                
                // Any exception during loading is swallowed, so a failure returns an empty or
                // partial collection rather than throwing.
                var raw = MelletraAccount.GetAll();
                if(raw != null && raw.Count > 0)
                {
                    foreach (var acct in raw)
                    {
                        if (acct == null)
                            continue;
                        // OAuth accounts are kept only when their product list includes the
                        // requested product; non-OAuth accounts are always included.
                        if (acct.UseOAuth && !acct.ProductList.Contains(product))
                            continue;
                        toReturn.AddValidConnection(acct);
                    }
                }
            }
            catch (Exception ex)
            {
            }
            return toReturn;            
        }

        public MelletraConnectionCollection GetNonOauthConnections(Product product)
        {
            var toReturn = new MelletraConnectionCollection();
            try
            {
                var raw = MelletraAccount.GetAll();
                if (raw != null && raw.Count > 0)
                {
                    foreach (var acct in raw)
                    {
                        // Only connections that do not use OAuth are returned; the product
                        // argument is not used.
                        if (acct == null || acct.UseOAuth)
                            continue;
                        toReturn.AddValidConnection(acct);
                    }
                }
            }
            catch (Exception ex)
            {
            }
            return toReturn;
        }

        /// <summary>
        /// Gets the currently logged in user.
        /// </summary>
        /// <returns></returns>
        public async Task<User> GetCurrentUser(CancellationToken token, MelletraConnection connection, bool validateConnection = true)
        {
            // Validation may replace the given connection with another saved profile for the same
            // domain, so the user is read through the connection it returns.
            var valConn = validateConnection ? await ValidateConnection(connection, Product.None, token) : connection;
            if (token.IsCancellationRequested)
                return null; //stop.
            try
            {                
                using (var melletraClient = await GetMelletraClient(valConn))
                {
                    melletraClient.DisplayAuthWarnings = false;
                    return await melletraClient.Users.GetCurrentUserAsync(token);
                }
            }
            catch (Exception e)
            {
                // Any failure, including a null connection from validation, gives null, the same
                // as cancellation.
                return null;
            }
        }

        /// <summary>
        /// Saves a MelletraConnection to the system keystore.
        /// </summary>
        public void SaveConnection(MelletraConnection connection)
        {
            MelletraAccount.Save(connection);
        }

        /// <summary>
        /// Deletes the specified MelletraConnection from the system keystore.
        /// </summary>
        public void DeleteConnection(MelletraConnection connection)
        {
            MelletraAccount.Delete(connection);
        }

        public enum ConnectionType
        {
            /// <summary>
            /// Automatically determined by connection creds present
            /// </summary>
            Auto = 0,
            /// <summary>
            /// Force API Key authentication
            /// </summary>
            ForceApiKey = 1,
            /// <summary>
            /// Force Username and Password authentication
            /// </summary>
            ForceUsernameAndPassword = 2,
            /// <summary>
            /// Force SSO authentication
            /// </summary>
            ForceSSO = 3,
            /// <summary>
            /// Force Melletra OAuth
            /// </summary>
            ForceOAuth = 4,
            /// <summary>
            /// No usable credentials.
            /// </summary>
            AddConnection = 5,
        }

        /// <summary>
        /// Gets a MelletraClient object with the proper authentication type.
        /// </summary>
        /// <returns></returns>
        public async Task<MitaLorClient> GetMelletraClient(MelletraConnection connection, ConnectionType connectionType = ConnectionType.Auto)
        {
            // Auto lets the auth provider choose the scheme from the credentials present on the
            // connection; any other value forces that scheme.
            var connType = connectionType == ConnectionType.Auto ? MitaLorAuthProvider.Instance.DetermineConnectionType(connection) : connectionType;
            var auth = MitaLorAuthProvider.Instance.CreateAuth(connection, connType);
            // No auth object could be built for this connection and type, so callers receive null
            // rather than a client.
            if (auth == null)
                return null;
            return await GetMelletraClient(connection, auth);
        }

        /// <summary>
        /// Gets a MelletraClient object with the proper authentication type.
        /// </summary>
        /// <returns></returns>
        public async Task<MitaLorClient> GetMelletraClient(MelletraConnection connection, SellaLor.Auth.IMelletraAuth auth)
        {
            MitaLorClient client = new MitaLorClient(auth, connection, connection.ClientProxy); //we want to allow the proxy to be set
            bool canConnect = false;
            try
            {
                client.DisplayAuthWarnings = false;
                // A test request decides whether the proxy-configured client can reach the server;
                // warnings are switched off so this probe shows nothing to the user.
                await client.Users.GetCurrentUserAsync();
                canConnect = true;
            }
            catch (Exception e)
            {
                canConnect = false;
            }
            finally
            {
                // Runs whether the probe succeeds or throws, so the returned client always shows
                // auth warnings again.
                client.DisplayAuthWarnings = true;
            }

            // When the test call fails the client is rebuilt without the connection's proxy, so a
            // misconfigured proxy falls back to a direct connection; the replacement is returned
            // without being tested.
            if (!canConnect)
                client = new MitaLorClient(auth, connection); //reset the client without a proxy if we're unable to connect with a proxy.
            return client;
        }
        /// <summary>
        /// Determines if the specified domain exists.
        /// </summary>
        /// <param name="domain"></param>
        /// <returns></returns>
        public bool Exists(string domain)
        {
            return MelletraAccount.Exists(domain);
        }

        /// <summary>
        /// Determines if the provided 'role' is valid for the specified Melletra Office product. Valid: Admin | Privileged | Editor | Participant | Unauthorized
        /// </summary>
        /// <param name="userType"></param>
        /// <param name="product"></param>
        /// <returns></returns>
        public bool UserIsValid(string userType, Product product)
        {
            if (string.IsNullOrEmpty(userType))
                return false;

            var userTypes = GetValidUserTypes(product);
            // Lowered to match the lower-case entries, so matching ignores case; a product not
            // listed below accepts only admin.
            return userTypes.Contains(userType.ToLower());
        }

        private List<string> GetValidUserTypes(Product product)
        {
            List<string> toReturn = new List<string>();
            toReturn.Add("admin"); //all admins can open any product.
            // The SellaLor product requires admin; the other products also accept the roles
            // added in their branches.
            if (product == Product.SellaLor)
            {
                //no additional permissions required.
            }
            else if (product == Product.Domopedia)
            {
                toReturn.Add("privileged");
                toReturn.Add("editor");
            }
            else if (product == Product.Workbench)
            {
                toReturn.Add("privileged");
                toReturn.Add("editor");
                toReturn.Add("participant");
            }
            else if (product == Product.Writer)
            {
                toReturn.Add("privileged");
                toReturn.Add("editor");
                toReturn.Add("participant");
            }
            return toReturn;
        }
        /// <summary>
        /// Determines all valid products for the provided connection and MelletraUser.
        /// </summary>
        /// <param name="token"></param>
        /// <param name="connection"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        public async Task<List<Product>> GetValidProducts(CancellationToken token, MelletraConnection connection, SellaLor.Model.User.User user)
        {
            // A user with no email address is treated as having no access and gets an empty list
            // without any server call.
            if (user != null && !string.IsNullOrEmpty(user.EmailAddress))
                return await GetValidProducts(token, connection, user.Role);
            else
                return new List<Product>();
        }
        /// <summary>
        /// Determines all valid products that the specified SellaLor.Model.User.User has access to.
        /// </summary>
        /// <param name="token"></param>
        /// <param name="client"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        public async Task<List<Product>> GetValidProducts(CancellationToken token, MitaLorClient client, SellaLor.Model.User.User user)
        {
            if (user != null && !string.IsNullOrEmpty(user.EmailAddress))
                return await GetValidProducts(token, client, user.Role);
            else
                return new List<Product>();
        }

        /// <summary>
        /// Determines all of the Melletra Offices products that the provided connection has access to.
        /// </summary>
        /// <param name="token"></param>
        /// <param name="connection"></param>
        /// <param name="role"></param>
        /// <returns></returns>
        public async Task<List<Product>> GetValidProducts(CancellationToken token, MelletraConnection connection, string role)
        {
            var valConn = await ValidateConnection(connection, Product.None, token);
            if (token.IsCancellationRequested)
                return null;
            // Uses the validated connection, which can differ from the one passed in.
            using (var client = await GetMelletraClient(valConn))
                return await GetValidProducts(token, client, role);
        }

        /// <summary>
        /// Determines all of the Melletra Offices products that the provided connection has access to.
        /// </summary>
        /// <param name="token"></param>
        /// <param name="client"></param>
        /// <param name="role"></param>
        /// <returns></returns>
        public async Task<List<Product>> GetValidProducts(CancellationToken token, MitaLorClient client, string role)
        {
            List<Product> toReturn = new List<Product>();
            // With no role, products come from the user's grants on the server; with a role, they
            // come from the fixed role table in the else branch.
            if (string.IsNullOrEmpty(role) && client != null)
            {
                try
                {
                    string cacheKey = GetProductCacheKey(client.Connection);
                    if (!string.IsNullOrEmpty(cacheKey))
                    {
                        List<Product> cachedProds;
                        // A cached list is returned as the same instance, so callers should not
                        // modify it.
                        if (_productCache.TryGetPlainValue(cacheKey, out cachedProds))
                            return cachedProds;
                    }

                    var authorities = await client.Auth.GetCurrentUsersAuthoritiesAsync(token);
                    if (token.IsCancellationRequested)
                        return null;
                    // Stored under domain and user name, for example "acme:jane", so different
                    // users on one domain keep separate entries.
                    toReturn = RolesHelper.GetRolesHelper().GetValidProducts(authorities);

                    //cache this to minimize wasted server requests
                    if (!string.IsNullOrEmpty(cacheKey))
                        _productCache.AddOrUpdate(cacheKey, toReturn);
                }
                catch (Exception e)
                {
                }
            }
            else
            {
                // The role is compared in lower case, so "Admin" and "ADMIN" are treated alike; an
                // unknown role gives an empty list.
                string rl = role.ToLower();
                if (rl.Equals("admin"))
                {
                    toReturn.Add(Product.SellaLor);
                    toReturn.Add(Product.Domopedia);
                    toReturn.Add(Product.Workbench);
                    toReturn.Add(Product.Writer);
                }
                else if (rl.Equals("privileged") || rl.Equals("editor"))
                {
                    toReturn.Add(Product.Domopedia);
                    toReturn.Add(Product.Writer);
                    toReturn.Add(Product.Workbench);
                }
                else if (rl.Equals("participant"))
                {
                    toReturn.Add(Product.Workbench);
                    toReturn.Add(Product.Writer);
                }
            }
            return toReturn;
        }

        private string GetProductCacheKey(MelletraConnection connection)
        {
            if (connection == null)
                return null;
            // Both parts are formatted in; a null Domain or Username becomes an empty segment,
            // such as ":jane".
            return string.Format("{0}:{1}", connection.Domain, connection.Username);
        }

        /// <summary>
        /// Tells you if the two lists of Product are equal.
        /// </summary>
        /// <param name="value1"></param>
        /// <param name="value2"></param>
        /// <returns></returns>
        public bool ProductsAreEqual(List<Product> value1, List<Product> value2)
        {
            if (value1 == null && value2 == null)
                return true;

            if ((value1 == null && value2 != null) || (value1 != null && value2 == null))
                return false;

            // Lists with different lengths can never be equal, and this check also means that
            // after the counts below, every count at zero proves the lists match with duplicates
            // counted.
            if (value1.Count != value2.Count)                                   // Require that the counts are equal
                return false;

            // Initialize a dictionary with the value of zero for each key in value1
            // Then for each key in value2, decrement the value associated with that key.
            //   If any key is not present in value1, then the lists are not equal (return false).
            // Then if all the values in the dictionary are zero, the lists must be equal (return true)
            var d = new Dictionary<Product, int>();
            foreach (Product v in value1)
            {
                if (d.ContainsKey(v))
                    d[v]++;
                else
                    d.Add(v, 1);
            }
            foreach (Product v in value2)
            {
                if (d.ContainsKey(v))
                    d[v]--;
                else
                    return false;
            }
            // Example: [A, A, B] against [A, B, B] leaves A at 1 and B at -1, so the result is
            // false.
            return d.Values.All(c => c == 0);
        }
        /// <summary>
        /// Determines the list of roles that the user has to have in order to have access to the specified Melletra Office product.
        /// </summary>
        /// <param name="user"></param>
        /// <param name="product"></param>
        /// <returns></returns>
        public List<string> GetRequiredPermissions(SellaLor.Model.User.User user, Product product)
        {
            List<string> toReturn = new List<string>();
            if (user != null && !string.IsNullOrEmpty(user.EmailAddress))
            {
                // No role means access is decided by grants, so the requirement comes from the
                // grant-based roles helper rather than the role texts below.
                if (string.IsNullOrEmpty(user.Role))
                {
                    if (product == Product.SellaLor)
                        toReturn.Add("All grants availalbe in the product (an Admin account)");
                    else
                        return RolesHelper.GetRolesHelper().GetListOfRequiredRoles(product);
                }
                else
                {
                    if(product == Product.SellaLor)
                        toReturn.Add("Role of 'Admin' in your Melletra instance.");
                    if(product == Product.Domopedia)
                        toReturn.Add("Role of 'Editor' or higher in your Melletra instance.");
                    if(product == Product.Workbench || product == Product.Writer)
                        toReturn.Add("Role of 'Participant' or higher in your Melletra instance.");
                }
            }
            return toReturn;
        }

        /// <summary>
        /// Validates the connection to Melletra Office.
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="product"></param>
        /// <returns></returns>
        public async Task<Melletra.DotNetCore.Connections.Auth.MelletraConnection> ValidateConnection(Melletra.DotNetCore.Connections.Auth.MelletraConnection connection, Product product, System.Threading.CancellationToken token)
        {
            if (connection != null)
            {
                SellaLor.Model.User.User user;
                // A cached user means authentication is skipped and the given connection is
                // returned as is for this domain and user name.
                if (!_userCache.TryGetPlainValue(GetProductCacheKey(connection), out user))
                {
                    //we'll start by attempting to authenticate with the provided connection information.                    
                    using (var client = await GetMelletraClient(connection))
                    {
                        user = await client.EnsureAuthenticated(token);
                    }

                    //if the authentication attempt fails, we'll find an alternate connection profile for this Domain and try with that.
                    if (user == null)
                    {
                        //we'll record the users we try so that we don't keep trying the same users
                        Dictionary<MelletraConnection, SellaLor.Model.User.User> attempts = new Dictionary<MelletraConnection, SellaLor.Model.User.User>(2);
                        attempts.Add(connection, user);

                        // Repeats while no user has been obtained, with a half-second pause before
                        // each attempt so repeated profile loads and sign-ins are spaced out.
                        while (user == null)
                        {
                            System.Threading.Thread.Sleep(500);
                            if (token.IsCancellationRequested)
                                return null;
                            // Each pass reloads the saved profile for this domain; when there is
                            // none, or it matches one already tried, validation fails with null.
                            var newConn = MelletraAccount.Load(connection.Domain);
                            if (newConn == null || attempts.ContainsKey(newConn))
                                return null;

                            using (var client = await GetMelletraClient(newConn))
                            {
                                user = await client.EnsureAuthenticated(token, false);
                            }
                            attempts.Add(newConn, user);

                            //if we successfully connected, take the other connection's info as the current one (as long as we didn't connect with the same keypair)
                            if (attempts.ContainsKey(newConn) && attempts[newConn] != null)
                            {
                                connection = newConn;
                                user = attempts[newConn];
                            }
                            newConn = null;
                        }
                        attempts = null; //destroy
                    }
                    // Keyed by domain and user name, so a later validation of the same user within
                    // the cache window reuses this user and skips authentication.
                    _userCache.AddOrUpdate(GetProductCacheKey(connection), user); //we do this to minimize the number of requests we make to Melletra Office, since that user data doesn't change, cache it.                    
                }

                // Product.None means authentication only; any other product also runs the
                // permission check against the products the user may open.
                if (product != Product.None)
                {
                    using (var client = await GetMelletraClient(connection))
                    {
                        var validProducts = await GetValidProducts(token, client, user);
                        if (token.IsCancellationRequested)
                            return null;
                        client.CheckForPermissions(product, user, validProducts);
                    }
                }
                return connection;
            }
            return null;
        }


        public async Task<Melletra.DotNetCore.Connections.Auth.MelletraConnection> ValidateConnection(string domain, Product product, System.Threading.CancellationToken token)
        {
            if (!string.IsNullOrEmpty(domain))
            {
                var conn = MelletraAccount.Load(domain);
                return await ValidateConnection(conn, product, token);
            }
            return null;
        }

    }
}
