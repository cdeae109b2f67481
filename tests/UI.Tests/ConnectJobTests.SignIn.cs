/*
 * UI tests for the connect wizard's sign-in branches, each run through InIsolation and its ui
 * helper. In the two-factor case, the wizard must refuse with its own message and stay on the
 * credentials page. The single sign-on case starts a second server process on port 8445 with the
 * chosen auth method and polls it with Answers until it reports that method. It then walks the
 * wizard to the access token page and checks the saved connection. Its finally deletes that
 * connection and kills the server.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Threading;
using Melletra.DotNetCore.Connections.Account;
using Melletra.DotNetCore.Connections.Auth;
using Melletra.DotNetCore.UI.Controls.Connections;
using Xunit;

namespace UI.Tests
{
    /// <summary>
    /// The connect wizard's sign-in branches: a two-factor user on localhost:8443, and an
    /// instance of the stand-in this test starts on localhost:8445 with its sign-in method set to single
    /// sign-on (pingsso, or SAML), where an access token of its seed makes the connection.
    /// </summary>
    public partial class ConnectJobTests
    {
        /// <summary>
        /// The access token is one the seed file given to the second server accepts; the wizard
        /// must report it as valid.
        /// </summary>
        private const string SsoDomain = "localhost:8445", SeededAccessToken = "b279d267bfe15e5726c4f85d77dd5b1c";

        [Fact]
        public void Connect_TwoFactorUserGetsTheWizardsOwnMessage()
        {
            InIsolation(ui =>
            {
                NewConnectionWizard wizard = ui.OpenWizard();
                ui.SignIn(wizard, "dana.duo@sylatra.example", Password);
                Assert.Contains("Two-Factor Authentication is not supported in the Melletra add-ins", ui.CloseMessageBox());
                ui.WaitFor(() => PageOf(wizard) == "credentialsWizardPage", "the credentials page");
                // A refused sign-in leaves no saved connection for the domain.
                Assert.False(MelletraAccount.Exists(Domain));
            });
        }

        [Theory]
        [InlineData("pingsso")]
        [InlineData("saml2")]
        public void Connect_SsoServerTakesTheWizardThroughTheAccessTokenPage(string authMethod)
        {
            // Five parent steps from the test output directory reach the repository root, which is
            // the server's working directory, so the paths built from srv are relative to it.
            string root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../..")), srv = "stubs/MelletraServer/";
            // SYLATRA_CERTS overrides the directory the server's certificate and key are read
            // from.
            string certs = Environment.GetEnvironmentVariable("SYLATRA_CERTS") ?? "/var/lib/sylatra-standin";
            using (var server = Process.Start(new ProcessStartInfo("dotnet", $"{srv}bin/Debug/net10.0/MelletraServer.dll --port 8445 --auth-method {authMethod} " +
                       $"--seed {srv}seed-b.json --cert {certs}/server.pem --key {certs}/server.key") { WorkingDirectory = root, UseShellExecute = false }))
            {
                try
                {
                    // Polls every 500 ms, at most 60 times (30 seconds), until the server reports
                    // the chosen auth method. The test carries on even if it never does.
                    for (int i = 0; i < 60 && !Answers(authMethod); i++) Thread.Sleep(500);
                    InIsolation(ui =>
                    {
                        ui.Click(ui.Open<ManageConnectionsDlg>(), "Add...");
                        ui.WaitFor(() => ui.Open<NewConnectionWizard>() != null, "the wizard");
                        NewConnectionWizard wizard = ui.Open<NewConnectionWizard>();
                        ui.SetText(wizard, "serverNameTextBox", SsoDomain);
                        ui.Click(wizard, "Next >");
                        // The wizard shows a domain warning first, and the second Next goes past
                        // it.
                        ui.WaitFor(() => wizard.Controls.Find("warningPanel", true)[0].Visible, "the domain warning");
                        ui.Click(wizard, "Next >");
                        // The single sign-on page moves on by itself when it gets no session: at once from a server
                        // that is not SAML, and from a SAML server once its browser is closed without a response.
                        if (authMethod == "saml2")
                        {
                            ui.WaitFor(() => ui.Open<SSOBrowser>() != null, "the single sign-on browser");
                            SSOBrowser browser = ui.Open<SSOBrowser>();
                            // Closed on the UI thread through ui.Do, without a response being
                            // sent.
                            ui.Do(() => { browser.Close(); return true; });
                        }
                        ui.WaitFor(() => PageOf(wizard) == "accessTokenPage", "the access token page");
                        ui.SetText(wizard, "accessTokenBox", SeededAccessToken);
                        ui.Click(wizard, "Apply");
                        // Apply checks the token, and the wizard waits on the label's text to
                        // confirm it.
                        ui.WaitFor(() => wizard.Controls.Find("tokenErrorLabel", true)[0].Text.Contains("Your Access Token is valid"), "the token check");
                        ui.Click(wizard, "Next >");
                        ui.WaitFor(() => PageOf(wizard) == "completionWizardPage", "the completion page");
                        Assert.True(ui.Do(() => wizard.Successful));

                        MelletraConnection saved = MelletraAccount.Load(SsoDomain);
                        Assert.Equal(SeededAccessToken, saved.ApiKey);
                        // A token-based connection is saved with an empty username and the role
                        // reported for the token.
                        Assert.Equal("", saved.Username);
                        Assert.Equal("admin", saved.UserRole);
                    });
                }
                finally
                {
                    // Runs even on failure: the saved entry is removed by domain alone, then the
                    // server process is killed.
                    MelletraAccount.Delete(new MelletraConnection { Domain = SsoDomain });
                    server.Kill();
                }
            }
        }

        private static bool Answers(string authMethod)
        {
            try
            {
                // Before the server listens, .Result throws an AggregateException wrapping the
                // connection failure, and that counts as not answering.
                return new HttpClient().GetStringAsync($"https://{SsoDomain}/api/identity/v1/authentication/method").Result.Contains(authMethod);
            }
            catch (AggregateException)
            {
                return false;
            }
        }
    }
}
