/*
 * Integration tests that drive the connection libraries against a local HTTPS server on port 8443:
 * access lists, two-factor, SAML and OAuth sign-in, saved connections and Labs registration.
 * Before any test runs, the static constructor puts a browser stub first on PATH, so the OAuth
 * tests can finish the authorization-code flow without a real browser. Tests share one
 * ClientProvider and build their connections through Connection. SessionUser turns any session
 * token into the email of the user who owns it. Tests that write to the local account store run
 * inside KeepingSavedConnection, which puts the domain's earlier saved connection back afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Melletra.DotNetCore.Connections.Account;
using Melletra.DotNetCore.Connections.Auth;
using Melletra.DotNetCore.Connections.Client;
using Melletra.DotNetCore.Connections.Exceptions;
using Melletra.DotNetCore.Connections.Helpers;
using Melletra.DotNetCore.Labs.Services.LabsServicesApi.Manager;
using SellaLor.Auth;
using SellaLor.Manager;
using SellaLor.Model.Auth;
using SellaLor.Model.Auth.Request;
using SellaLor.Model.Resource;
using SellaLor.Model.User;
using Xunit;
using static Melletra.DotNetCore.Utility.Constants;

namespace Connections.Tests
{
    /// <summary>
    /// Access lists, sign-in branches, saved connections and Labs, against the
    /// stand-in at https://localhost:8443. The OAuth sign-in runs the browser stand-in (stubs/Browser/xdg-open,
    /// put first on PATH here); the saved connection to the domain is put back after the tests that save one.
    /// </summary>
    public class SignInAndLabsTests
    {
        private const string Domain = "localhost:8443", Admin = "admin@sylatra.example", TwoFactorUser = "dana.duo@sylatra.example";
        private static readonly CancellationToken None = CancellationToken.None;
        /// <summary>
        /// Static, so one provider is built for the class and shared by every test.
        /// </summary>
        private static readonly ClientProvider Provider = new ClientProvider(MitaLorAuthProvider.Instance);

        static SignInAndLabsTests()
        {
            // With a base directory like tests/Connections.Tests/bin/Debug/<framework>/, the five
            // parent steps reach the repository root, and stubs/Browser is resolved from there.
            var browser = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/Browser"));
            // Prepended rather than appended, so the stub is found before any launcher of the same
            // name already on PATH.
            Environment.SetEnvironmentVariable("PATH", browser + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
        }

        /// <summary>
        /// Password-based connection; all test users share the default password, so callers change
        /// only the username.
        /// </summary>
        private static MelletraConnection Connection(string username = Admin, string password = "Passw0rd!") =>
            new MelletraConnection { Domain = Domain, Username = username, Password = password };

        /// <summary>
        /// Runs the authorization-code sign-in for the given product and ignores the progress
        /// callback. The product decides which permission check applies, so a role that lacks it
        /// ends in an exception instead of a connection.
        /// </summary>
        private static Task<OAuthHelper.ConnectionAndUser> SignInThroughBrowser(Product product) =>
            OAuthHelper.GetOauthHelper().GetOauthConnection(None, Domain,
                new MelletraOAuthAuthorizationCode(AccountHelper.OAuthClientId, AccountHelper.OAuthRedirectUri), product, _ => { });

        private static async Task<string> SessionUser(string sessionToken)
        {
            // Authenticates with the session token alone, so the current user returned is the
            // owner of that token.
            using (var client = Provider.CreateClient(Connection(), new MelletraSessionAuth(sessionToken)))
                return (await client.Users.GetCurrentUserAsync(None)).EmailAddress;
        }

        private static async Task KeepingSavedConnection(Func<Task> body)
        {
            // The snapshot is taken before the body runs, so a connection saved outside this test
            // survives it.
            var before = MelletraAccount.Exists(Domain) ? MelletraAccount.Load(Domain) : null;
            try
            {
                await body();
            }
            finally
            {
                // Deleted whether or not the body saved anything, and then the snapshot, if there
                // is one, is written back. With no snapshot, the domain is left with no saved
                // connection.
                MelletraAccount.Delete(Connection());
                if (before != null) MelletraAccount.Save(before);
                // Drops what the connection helper holds in memory, so later tests read the
                // restored store.
                AccountHelper.GetConnectionHelper().ClearCaches();
            }
        }

        [Fact]
        public async Task Access_ListsWhatIsSharedWithTheUsersGroupAndWhoSeesTheBadge()
        {
            using (var client = Provider.CreateClient(Connection()))
            {
                // Eight hex characters of a fresh GUID keep the display name, email and group name
                // unique across runs.
                var tag = Guid.NewGuid().ToString("N").Substring(0, 8);
                var user = await client.CreateUserAsync(new UserRequest { DisplayName = "Access " + tag, Role = "Participant", Detail = new SimpleUserDetail { Email = $"access.{tag}@sylatra.example" } }, false);
                try
                {
                    // A brand-new user has no shared pages; a null Pages map is treated as empty.
                    Assert.Empty((await client.Access.GetUserAccessAsync(user.Id, None)).Pages ?? new System.Collections.Generic.Dictionary<string, Page>());
                    // The group holds only the new user, so any access found later must come
                    // through the group.
                    var group = await client.CreateGroupAsync(new SellaLor.Model.Group.Group { Name = "Access " + tag, UserIds = new System.Collections.Generic.List<long> { user.Id } });
                    // Page 3004 is shared with the group, not the user, so the later access list
                    // proves access inherited through group membership.
                    await client.ShareContentAsync(new ShareContent
                    {
                        _Resources = new System.Collections.Generic.List<ShareContent.Resources> { new ShareContent.Resources { Type = "page", ID = "3004" } },
                        _Recipients = new System.Collections.Generic.List<ShareContent.Recipients> { new ShareContent.Recipients { Type = "group", ID = (int)group.Id.Value } },
                    });

                    var access = await client.Access.GetUserAccessAsync(user.Id, None);
                    // The page title, card id, badge member and fiscal calendar expected here come
                    // from the server's fixed data; only the group name belongs to this run.
                    Assert.Equal(new[] { "Customers" }, access.Pages.Values.Select(p => p.Title));
                    Assert.Equal(new[] { 4004L }, access.Cards.Select(c => c.CardId));
                    var badge = await client.Access.GetAccessListAsync(None, AccessManager.ResourceType.Badge, "4004");
                    Assert.Contains(badge.Groups, g => g.Name == group.Name);
                    Assert.Contains(badge.Users, u => u.EmailAddress == "sam.rivera@sylatra.example");
                    Assert.Equal("FiscalCalendar_4-4-5", (await client.Access.GetCustomerFiscalCalendarAsync(None)).Value);
                }
                finally
                {
                    // Removes the user even when an assertion fails.
                    await client.DeleteUserAsync(user);
                }
            }
        }

        [Fact]
        public async Task TwoFactor_CodeFromTheLogSignsInOnceAndAWrongCodeIsRefused()
        {
            var auth = Provider.GetUnauthenticatedClient(Connection(TwoFactorUser)).Auth;
            // The first step of a two-factor sign-in returns a challenge, not a session. Its token
            // ties the later code checks to this login.
            var challenge = Assert.IsType<TwoFactorAuthenticationResponse>(await auth.LoginAsync(None, new AuthenticationRequest { UserName = TwoFactorUser, Password = "Passw0rd!" }));
            Assert.Equal("***-**06", challenge.TwoFactorInfo.PhoneMask);
            // The emailed code is read back from the server's log below.
            await auth.SendTwoFactorCodeViaEmailAsync(None, TwoFactorUser);
            string log;
            // FileShare.ReadWrite lets the log be opened while the running server still holds it
            // open for writing.
            using (var reader = new StreamReader(new FileStream("/tmp/melletra-server-8443.log", FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                log = reader.ReadToEnd();
            // The last match is taken, so codes sent in earlier runs that are still in the same
            // log are skipped. In the interpolated string, {{6}} escapes to the regex quantifier
            // {6}.
            var code = Regex.Matches(log, $@"two-factor code for {Regex.Escape(TwoFactorUser)}: (\d{{6}}) \(mail").Cast<Match>().Last().Groups[1].Value;

            // Every attempt sends the same challenge token and sets Remember.
            ValidateTwoFactorAuthRequest Request(string c) => new ValidateTwoFactorAuthRequest { Token = challenge.TwoFactorInfo.Token, Code = c, Remember = true };
            // The wrong code is picked to differ from the real one: if the log gave 000000 the
            // test sends 111111, otherwise 000000. Sending it first also shows that a failed
            // attempt leaves the challenge usable for the right code.
            await Assert.ThrowsAsync<HttpRequestException>(() => auth.ValidateTwoFactorAuthAsync(None, Request(code == "000000" ? "111111" : "000000")));
            var signedIn = Assert.IsType<AuthenticationResponse>(await auth.ValidateTwoFactorAuthAsync(None, Request(code)));
            Assert.Equal(TwoFactorUser, await SessionUser(signedIn.SID));
            // The same correct code is refused a second time, so each code signs in only once.
            await Assert.ThrowsAsync<HttpRequestException>(() => auth.ValidateTwoFactorAuthAsync(None, Request(code)));
        }

        [Fact]
        public async Task Saml_TheSignInPagesResponseIsExchangedForASession()
        {
            var users = Provider.GetUnauthenticatedClient(Connection()).Users;
            // The sign-in page's form carries the SAML response in a hidden input, and the regex
            // captures that attribute's value.
            var page = await new HttpClient().GetStringAsync($"https://{Domain}/sso/signin");
            var samlResponse = Regex.Match(page, "name=\"SAMLResponse\" value=\"([^\"]+)\"").Groups[1].Value;

            var login = await users.SamlLogin(None, new SamlLoginRequest { SamlResponse = samlResponse });
            Assert.True(login.Success);
            Assert.Equal(Admin, await SessionUser(login.SessionToken));
            // Replaying the same response reports failure through Success rather than by throwing.
            Assert.False((await users.SamlLogin(None, new SamlLoginRequest { SamlResponse = samlResponse })).Success);
        }

        [Fact]
        public async Task OAuth_TheBrowsersCodeGivesAConnectionForTheRolesProductsOnly()
        {
            // Workbench is requested, yet the product list below also holds SellaLor, so the list
            // reflects the role rather than the request.
            var signedIn = await SignInThroughBrowser(Product.Workbench);
            Assert.True(signedIn.Connection.UseOAuth);
            Assert.Equal(Admin, signedIn.Connection.Username);
            Assert.Contains(Product.SellaLor, signedIn.Connection.ProductList);
            // The OAuth connection alone, with no password, is enough to build a working client.
            using (var client = Provider.CreateClient(signedIn.Connection))
                Assert.Equal(Admin, (await client.Users.GetCurrentUserAsync(None)).EmailAddress);

            // Asking for a product the admin role lacks fails the whole sign-in with
            // InvalidUserException.
            var refused = await Assert.ThrowsAsync<InvalidUserException>(() => SignInThroughBrowser(Product.Excel));
            Assert.Contains("does not have the necessary permissions to use the Melletra Excel Add-in", refused.Message);
        }

        [Fact]
        public Task SavedConnections_AreListedCheckedAndValidatedForAProduct() => KeepingSavedConnection(async () =>
        {
            var helper = AccountHelper.GetConnectionHelper();
            // Saved with password auth, so it is listed among the non-OAuth connections for the
            // Admin product.
            helper.SaveConnection(Connection());
            Assert.Contains(helper.GetNonOauthConnections(Product.Admin).Connections, c => c.Domain == Domain && c.Username == Admin);
            Assert.True(helper.Exists(Domain));

            string refused = null;
            // OnUnpermissionedRequest is a static event. The handler keeps the last message, and
            // the finally removes it so other tests are unaffected. A null message after a call
            // means no refusal was raised.
            UnpermissionedRequestHandler onRefused = m => refused = m;
            MitaLorClient.OnUnpermissionedRequest += onRefused;
            try
            {
                // Validating by domain uses the saved connection. A permitted product returns that
                // connection and is added to its saved product list.
                Assert.Equal(Domain, (await helper.ValidateConnection(Domain, Product.Writer, None)).Domain);
                Assert.Null(refused);
                Assert.Contains(Product.Writer, MelletraAccount.Load(Domain).ProductList);
                // A refused product does not throw here; the refusal arrives only as the event's
                // message.
                await helper.ValidateConnection(Domain, Product.Admin, None);
                Assert.Contains("Admin Add-in", refused);
                // Another user of the same domain signs in as itself: a participant may open Writer, not the SDK.
                refused = null;
                // This overload takes a connection object instead of a domain, so the second user
                // is checked with its own credentials.
                Assert.NotNull(await helper.ValidateConnection(Connection("pat.lee@sylatra.example"), Product.Writer, None));
                Assert.Null(refused);
                await helper.ValidateConnection(Connection("pat.lee@sylatra.example"), Product.SellaLor, None);
                Assert.Contains("Role of 'Admin'", refused);
            }
            finally
            {
                MitaLorClient.OnUnpermissionedRequest -= onRefused;
            }

            using (var client = Provider.CreateClient(Connection("pat.lee@sylatra.example")))
            {
                var user = await client.Users.GetCurrentUserAsync(None);
                // The participant's role yields Workbench then Writer, in that order; an empty
                // role leaves only PowerPoint.
                Assert.Equal(new[] { Product.Workbench, Product.Writer }, (await helper.GetValidProducts(None, client, user.Role)).ToArray());
                Assert.Equal(new[] { Product.PowerPoint }, (await helper.GetValidProducts(None, client, "")).ToArray());
            }
            // The roles helper maps a permission key to its display description.
            Assert.Equal("Export From Melletra", RolesHelper.GetRolesHelper().GetRole("CONTENT.export").Description);
        });

        [Fact]
        public Task Labs_RegistersTheInstanceAndKeepsOrRenewsTheCrudApplicationsToken() => KeepingSavedConnection(async () =>
        {
            string apiKey;
            using (var client = Provider.CreateClient(Connection()))
                apiKey = (await client.Users.CreateApiTokenAsync(None, "Labs test")).Token;
            // Registration returns a connection with LabsApiKey filled in.
            var registered = await LabsConnectionHelper.EnsureAuthenticated(new MelletraConnection { Domain = Domain, ApiKey = apiKey }, None);
            Assert.False(string.IsNullOrEmpty(registered.LabsApiKey));
            // An unknown key fails registration with an HTTP exception rather than returning an
            // empty LabsApiKey.
            await Assert.ThrowsAsync<HttpRequestException>(() => LabsConnectionHelper.EnsureAuthenticated(new MelletraConnection { Domain = Domain, ApiKey = "not-a-key" }, None));

            var oauth = (await SignInThroughBrowser(Product.SellaLor)).Connection;
            // The first call sets LabsApiKey on the OAuth connection. A client built from that
            // connection then finds the application by that header token.
            await LabsConnectionHelper.EnsureAuthWithMelletraCrud(oauth, None);
            var first = oauth.LabsApiKey;
            var app = await LabsConnectionHelper.GetCrudClient(oauth).GetApplicationByHeaderTokenAsync(None);
            // The application name is derived from the domain and the signed-in user.
            Assert.Equal(MelletraCrudQueryValueManager.GetAppName(Domain, Admin), app.Name);
            // While the key still works, a second call leaves it unchanged.
            await LabsConnectionHelper.EnsureAuthWithMelletraCrud(oauth, None);
            Assert.Equal(first, oauth.LabsApiKey);

            // An invalid key forces renewal: a new key is issued for the same application id and
            // also written to the saved account, which is why this test runs inside
            // KeepingSavedConnection.
            oauth.LabsApiKey = "stale";
            await LabsConnectionHelper.EnsureAuthWithMelletraCrud(oauth, None);
            Assert.NotEqual(first, oauth.LabsApiKey);
            Assert.Equal(app.Id, (await LabsConnectionHelper.GetCrudClient(oauth).GetApplicationByHeaderTokenAsync(None)).Id);
            Assert.Equal(oauth.LabsApiKey, MelletraAccount.Load(Domain).LabsApiKey);
        });
    }
}
