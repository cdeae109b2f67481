// The library example: the start of the library jobs, the public calls of the SDK (006),
// Connections (001), Rendering (002) and Utility (004) that the add-in never makes.
// It builds the connection and the client the way the add-in does (a MelletraConnection, 001's
// ClientProvider with MitaLorAuthProvider, a MitaLorClient), runs one job on the inputs given and
// prints what came back. Run it against the service's stand-in (scripts/start.sh --servers-only).
// Usage: LibraryExample.exe DOMAIN USER PASSWORD JOB [inputs...]   (the JOB names: README)
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Melletra.DotNetCore.Connections.Account;
using Melletra.DotNetCore.Connections.Auth;
using Melletra.DotNetCore.Connections.Client;
using Melletra.DotNetCore.Connections.Helpers;
using Melletra.DotNetCore.Utility;
using SellaLor.Auth;
using SellaLor.Manager;
using SellaLor.Model.Auth;
using SellaLor.Model.Auth.Request;
using SellaLor.Model.User;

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

        // ---- jobs 19, 21, 22: access; sign-in branches (twofactor, saml, oauth); saved connections and Labs

        /// <summary>access USER_ID BADGE_ID: the user's pages and cards, who sees the badge, the fiscal calendar.</summary>
        private static async Task Access(string[] inputs)
        {
            var access = await _client.Access.GetUserAccessAsync(long.Parse(inputs[0]), None);
            foreach (var page in access.Pages.Values) Console.WriteLine($"page {page.Id}: {page.Title}");
            foreach (var card in access.Cards) Console.WriteLine($"card {card.CardId}: {card.Title}");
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
            var auth = new ClientProvider(MitaLorAuthProvider.Instance).GetUnauthenticatedClient(_connection).Auth;
            var response = inputs.Length < 2
                ? await auth.LoginAsync(None, new AuthenticationRequest { UserName = _connection.Username, Password = _connection.Password })
                : await auth.ValidateTwoFactorAuthAsync(None, new ValidateTwoFactorAuthRequest { Token = inputs[0], Code = inputs[1], Remember = true });
            if (response is TwoFactorAuthenticationResponse twoFactor)
            {
                Console.WriteLine($"two-factor code sent to phone {twoFactor.TwoFactorInfo.PhoneMask}; token {twoFactor.TwoFactorInfo.Token}");
                if (inputs.FirstOrDefault() == "email") await auth.SendTwoFactorCodeViaEmailAsync(None, _connection.Username);
                return;
            }
            await PrintSessionUser(((AuthenticationResponse)response).SID);
        }

        /// <summary>saml: the sign-in page the instance's SAML method names, its SAMLResponse exchanged for a session.</summary>
        private static async Task Saml(string[] inputs)
        {
            var users = new ClientProvider(MitaLorAuthProvider.Instance).GetUnauthenticatedClient(_connection).Users;
            var method = await users.GetServerAuthenticationMethod();
            if (method.Type != ServerAuthentication.Saml) throw new InvalidOperationException($"{_connection.Domain} signs in with {method.Type}, not SAML");
            var page = await new System.Net.Http.HttpClient().GetStringAsync(method.Url);
            var samlResponse = System.Text.RegularExpressions.Regex.Match(page, "name=\"SAMLResponse\" value=\"([^\"]*)\"").Groups[1].Value;
            var login = await users.SamlLogin(None, new SamlLoginRequest { SamlResponse = samlResponse });
            if (!login.Success) throw new InvalidOperationException("SAML sign-in refused");
            await PrintSessionUser(login.SessionToken);
        }

        private static async Task PrintSessionUser(string sessionToken)
        {
            using (var client = new ClientProvider(MitaLorAuthProvider.Instance).CreateClient(_connection, new MelletraSessionAuth(sessionToken)))
            {
                var user = await client.Users.GetCurrentUserAsync(None);
                Console.WriteLine($"signed in as {user.EmailAddress} ({user.Role}); session {sessionToken}");
            }
        }

        /// <summary>oauth PRODUCT: signs in through the browser (OAuth authorization code) for PRODUCT.</summary>
        private static async Task OAuth(string[] inputs)
        {
            var oauth = await OAuthConnection(inputs[0]);
            Console.WriteLine($"OAuth connection to {oauth.Connection.Domain} as {oauth.Connection.Username} ({oauth.User.Role}); products: {string.Join(", ", oauth.Connection.ProductList)}");
            using (var client = new ClientProvider(MitaLorAuthProvider.Instance).CreateClient(oauth.Connection))
                Console.WriteLine("its refresh token signs in as " + (await client.Users.GetCurrentUserAsync(None)).EmailAddress);
        }

        private static async Task<OAuthHelper.ConnectionAndUser> OAuthConnection(string product) =>
            await OAuthHelper.GetOauthHelper().GetOauthConnection(None, _connection.Domain,
                new MelletraOAuthAuthorizationCode(AccountHelper.OAuthClientId, AccountHelper.OAuthRedirectUri), ProductNamed(product), Console.WriteLine)
            ?? throw new InvalidOperationException("The browser did not authorize the sign-in");

        private static Constants.Product ProductNamed(string name) => (Constants.Product)Enum.Parse(typeof(Constants.Product), name, true);

        /// <summary>
        /// connections PRODUCT: the saved connections, whether DOMAIN has one, that one (else the given one)
        /// validated for PRODUCT, and the products its user's role and grants allow.
        /// </summary>
        private static async Task Connections(string[] inputs)
        {
            var helper = AccountHelper.GetConnectionHelper();
            foreach (var saved in helper.GetNonOauthConnections(ProductNamed(inputs[0])).Connections)
                Console.WriteLine($"saved: {saved.Domain} {saved.Username} {saved.UserRole}");
            var exists = helper.Exists(_connection.Domain);
            Console.WriteLine($"{_connection.Domain} saved: {exists}");
            MitaLorClient.OnUnpermissionedRequest += Console.WriteLine;
            var valid = await helper.ValidateConnection(exists ? MelletraAccount.Load(_connection.Domain) : _connection, ProductNamed(inputs[0]), None)
                        ?? throw new InvalidOperationException($"No connection to {_connection.Domain} signs in");
            using (var client = await helper.GetMelletraClient(valid))
            {
                var user = await client.Users.GetCurrentUserAsync(None);
                var grants = (await client.Auth.GetCurrentUsersAuthoritiesAsync(None)).Select(RolesHelper.GetRolesHelper().GetRole).Where(r => r != null).ToList();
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
            var key = await _client.Users.CreateApiTokenAsync(None, "LibraryExample Labs");
            var registered = await LabsConnectionHelper.EnsureAuthenticated(new MelletraConnection { Domain = _connection.Domain, Username = _connection.Username, ApiKey = key.Token }, None);
            Console.WriteLine($"Labs token of {registered.Domain}: {registered.LabsApiKey}");
            var oauth = (await OAuthConnection(inputs[0])).Connection;
            await LabsConnectionHelper.EnsureAuthWithMelletraCrud(oauth, None);
            var app = await LabsConnectionHelper.GetCrudClient(oauth).GetApplicationByHeaderTokenAsync(None);
            Console.WriteLine($"CRUD application {app.Name} ({app.Id}), header token {oauth.LabsApiKey}");
        }
    }
}
