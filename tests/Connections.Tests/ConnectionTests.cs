/*
 * Tests the connection library's local parts: a registry-backed settings store driven by an
 * attributed enum, saving and loading encrypted account connections, role checks for a product,
 * and the choice of authentication from a connection's fields. The settings and account tests
 * write under the current user's registry and undo their changes in finally blocks, so a failed
 * assertion leaves nothing behind for the next run.
 */
using System;
using Melletra.DotNetCore.Connections.Account;
using Melletra.DotNetCore.Connections.Auth;
using Melletra.DotNetCore.Connections.Helpers;
using Melletra.DotNetCore.Connections.Settings;
using SellaLor.Auth;
using Xunit;
using static Melletra.DotNetCore.Utility.Constants;

namespace Connections.Tests
{
    /// <summary>
    /// Registry key under the current user that holds these settings. The first test deletes this
    /// same path when it finishes, so each run starts from the defaults.
    /// </summary>
    [SettingsAttribute(@"SOFTWARE\Melletra\ConnectionsTests")]
    public enum TestSettings
    {
        [Setting(typeof(Boolean), Section = "Settings", DefaultValue = false)]
        Flag,
        [Setting(typeof(int), DefaultValue = 80)]
        Port,
        /// <summary>
        /// The section is a format string. Its placeholder is filled with the extra argument given
        /// to get, set, exists and removeSection, so each server gets its own subsection under
        /// Connection.
        /// </summary>
        [Setting(typeof(String), Section = @"Connection\{0}", DefaultValue = "")]
        Key,
    }

    public class ConnectionTests
    {
        [Fact]
        public void SettingsRoundTrip()
        {
            var settings = new RegistrySettingsImpl<TestSettings>();
            const string server = "https://settings.example:8443";
            try
            {
                // These checks hold only when no values are stored, because get then falls back to
                // each setting's DefaultValue.
                Assert.False(settings.get<bool>(TestSettings.Flag));
                Assert.Equal(80, settings.get<int>(TestSettings.Port));
                Assert.False(settings.exists(TestSettings.Key, server));

                settings.set(TestSettings.Flag, true);
                settings.set(TestSettings.Port, 3128);
                settings.set(TestSettings.Key, "k1", server);
                Assert.True(settings.get<bool>(TestSettings.Flag));
                Assert.Equal(3128, settings.get<int>(TestSettings.Port));
                Assert.Equal("k1", settings.get<string>(TestSettings.Key, server));
                // getSections lists the subsection names under Connection, which here is just the
                // one server written above.
                Assert.Equal(new[] { server }, settings.getSections("Connection"));

                settings.removeSection(TestSettings.Key, server);
                Assert.False(settings.exists(TestSettings.Key, server));
                Assert.Empty(settings.getSections("Connection"));
            }
            finally
            {
                // Passing false means a missing key doesn't throw, so cleanup also works when the
                // test failed before writing anything.
                Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\Melletra\ConnectionsTests", false);
            }
        }

        [Fact]
        public void ConnectionIsSavedEncryptedAndLoadedBack()
        {
            var proxy = MelletraAccount.GetClientProxy();
            // A GUID in the domain keeps this entry apart from other saved connections and from
            // earlier runs.
            var connection = new MelletraConnection
            {
                Domain = "account-" + Guid.NewGuid().ToString("N") + ".example",
                Username = "jane@acme.example",
                Password = "s3cret",
                ApiKey = "0123456789abcdef0123456789",
                UserRole = "admin",
                UseApiKey = true,
            };
            try
            {
                MelletraAccount.Save(connection);
                var raw = new RegistrySettingsImpl<MitaLorServiceSettings>();
                // Each value is read raw, without decryption. It must be present and must not
                // contain the plain text that was saved.
                foreach (var (setting, plain) in new[] { (MitaLorServiceSettings.Username, "jane@acme.example"), (MitaLorServiceSettings.Password, "s3cret"), (MitaLorServiceSettings.ApiKey, "0123456789abcdef0123456789"), (MitaLorServiceSettings.UserRole, "admin") })
                {
                    string stored = raw.get<string>(setting, connection.Server);
                    Assert.False(string.IsNullOrEmpty(stored));
                    Assert.DoesNotContain(plain, stored);
                }

                Assert.Contains(connection.Server, MelletraAccount.GetAllServers());
                Assert.True(MelletraAccount.Exists(connection.Domain));
                var loaded = MelletraAccount.Load(connection.Domain);
                // Whole-object equality, plus the decrypted password and role, shows that the
                // encrypted fields come back intact.
                Assert.Equal(connection, loaded);
                Assert.Equal("s3cret", loaded.Password);
                Assert.Equal("admin", loaded.UserRole);

                MelletraAccount.Delete(loaded);
                Assert.False(MelletraAccount.Exists(connection.Domain));
            }
            finally
            {
                // Runs whether or not the earlier Delete was reached. It then saves again the
                // proxy value read at the start.
                MelletraAccount.Delete(connection);
                MelletraAccount.Save(proxy);
            }
        }

        [Fact]
        public void OnlyAdminsMayUseTheAdminAddin()
        {
            var helper = AccountHelper.GetConnectionHelper();
            // The admin role is matched without regard to case. Every other role, the empty string
            // and null are refused for the admin product.
            Assert.True(helper.UserIsValid("admin", Product.Admin));
            Assert.True(helper.UserIsValid("Admin", Product.Admin));
            foreach (var role in new[] { "privileged", "editor", "participant", "social", "", null })
            {
                Assert.False(helper.UserIsValid(role, Product.Admin));
            }
        }

        [Fact]
        public void AuthIsChosenFromTheConnectionsCredentials()
        {
            var provider = MitaLorAuthProvider.Instance;

            // OAuth with a refresh token wins even though SSO and a session token are also set.
            var oauth = provider.CreateAuth(new MelletraConnection { Domain = "a.example", UseOAuth = true, OAuthToken = "refresh", IsSSO = true, LastSessionToken = "session" });
            Assert.Equal("refresh", Assert.IsType<MelletraOAuthAuthorizationCode>(oauth).RefreshToken);

            // Without OAuth, SSO with a session token is chosen over the username and password.
            var sso = provider.CreateAuth(new MelletraConnection { Domain = "a.example", IsSSO = true, LastSessionToken = "session", Username = "u", Password = "p" });
            Assert.Equal("session", Assert.IsType<MelletraSessionAuth>(sso).SessionToken);

            // SSO without a session token falls back to username and password, ahead of the API
            // key.
            var user = provider.CreateAuth(new MelletraConnection { Domain = "a.example", IsSSO = true, Username = "u", Password = "p", ApiKey = "key" });
            Assert.Equal("p", Assert.IsType<MelletraUsernameAuth>(user).Password);

            var token = provider.CreateAuth(new MelletraConnection { Domain = "a.example", Username = "u", ApiKey = "key" });
            Assert.Equal("key", Assert.IsType<SellaLorTokenAuth>(token).ApiToken);

            // An API key with no username gives no auth at all when the connection is being added.
            Assert.Null(provider.CreateAuth(new MelletraConnection { Domain = "a.example", ApiKey = "key" }, AccountHelper.ConnectionType.AddConnection));
        }
    }
}
