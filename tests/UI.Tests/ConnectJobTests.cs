/*
 * Runs the connection wizard end to end through its real WinForms dialogs. Ui owns an STA thread
 * that shows the connections dialog; the test thread posts clicks and text to it and polls its
 * state with WaitFor. InIsolation removes any saved connection for the domain before the body,
 * then restores it and the default connection afterwards. One test completes the wizard and checks
 * the saved connection, its registry entry and that its API token signs in; the other checks the
 * refusals for a wrong password and a non-admin user.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.XtraWizard;
using Melletra.DotNetCore.Connections.Account;
using Melletra.DotNetCore.Connections.Auth;
using Melletra.DotNetCore.Connections.Client;
using Melletra.DotNetCore.UI.Controls.Connections;
using Melletra.DotNetCore.Utility;
using Microsoft.Win32;
using SellaLor;
using SellaLor.Auth;
using Xunit;

namespace UI.Tests
{
    /// <summary>
    /// The connect job (Accounts ▸ Connect) against the service's stand-in on localhost:8443 (started by
    /// scripts/start.sh --servers-only), driven through the real dialogs on a UI thread (run under xvfb-run).
    /// A connection to the domain saved before the test is put back afterwards.
    /// </summary>
    public partial class ConnectJobTests
    {
        private const string Domain = "localhost:8443";
        private const string Password = "Passw0rd!";

        [Fact]
        public void Connect_AddsAdminConnectionWithWorkingApiToken()
        {
            InIsolation(ui =>
            {
                NewConnectionWizard wizard = ui.OpenWizard();
                ui.SignIn(wizard, "admin@sylatra.example", Password);
                // Successful is checked on the completion page, then Finish is clicked and the
                // test waits for OnServerConnected before reading the saved account.
                ui.WaitFor(() => PageOf(wizard) == "completionWizardPage", "the completion page");
                Assert.True(ui.Do(() => wizard.Successful));
                ui.Click(wizard, "Finish");
                ui.WaitFor(() => ui.Connected, "OnServerConnected");

                MelletraConnection saved = MelletraAccount.Load(Domain);
                // The new connection becomes the default one, named by its domain.
                Assert.Equal(Domain, MelletraAccount.GetDefaultConnectionName());
                Assert.Equal("admin", saved.UserRole);
                Assert.False(string.IsNullOrEmpty(saved.ApiKey));
                using (var key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Melletra\Office\Connection\https:%2F%2F" + Domain))
                {
                    // The value stored under the registry key differs from the ApiKey that Load
                    // returns, so the token is not stored in the form it is used.
                    Assert.NotEqual(saved.ApiKey, key.GetValue("ApiKey"));
                }
                // The saved token alone must authenticate a fresh SDK client as the admin.
                using (var client = new MelletraClient(new SellaLorTokenAuth(saved.ApiKey), Domain))
                {
                    Assert.Equal("admin@sylatra.example", client.Users.GetCurrentUserAsync().Result.EmailAddress);
                }
            });
        }

        [Fact]
        public void Connect_RefusesWrongPasswordAndNonAdminUser()
        {
            InIsolation(ui =>
            {
                NewConnectionWizard wizard = ui.OpenWizard();
                ui.SignIn(wizard, "admin@sylatra.example", "wrong password");
                // A failed sign-in shows a message box and leaves the wizard on the credentials
                // page, so the same wizard is reused for the next attempt.
                Assert.Contains("username and/or password are not correct", ui.CloseMessageBox());
                ui.WaitFor(() => PageOf(wizard) == "credentialsWizardPage", "the credentials page");

                ui.SignIn(wizard, "pat.lee@sylatra.example", Password);
                Assert.Contains("is a Participant user and cannot use the Admin add-in", ui.CloseMessageBox());
                ui.WaitFor(() => PageOf(wizard) == "credentialsWizardPage", "the credentials page");
                // Neither attempt completes the wizard, and no connection to the domain is saved.
                Assert.False(ui.Do(() => wizard.Successful));
                Assert.False(MelletraAccount.Exists(Domain));
            });
        }

        /// <summary>
        /// Name of the selected page of the wizard's inner control, or null when none is selected;
        /// Find with true searches nested controls, and [0] throws if the control is absent.
        /// Callers run it through Do or WaitFor because it reads controls.
        /// </summary>
        private static string PageOf(NewConnectionWizard wizard) =>
            ((WizardControl)wizard.Controls.Find("wizardControl", true)[0]).SelectedPage?.Name;

        /// <summary>
        /// Opens ManageConnectionsDlg as the add-in does (with its unauthorized handler) with no saved
        /// connection to the domain, runs the body, then closes the dialogs and restores the registry.
        /// </summary>
        private static void InIsolation(Action<Ui> body)
        {
            // The existing connection and default name are captured before the delete so the
            // finally block can put them back.
            MelletraConnection before = MelletraAccount.Exists(Domain) ? MelletraAccount.Load(Domain) : null;
            string defaultBefore = MelletraAccount.GetDefaultConnectionName();
            // Deleting first means the body starts with no saved connection for the domain, which
            // the refusal test relies on.
            MelletraAccount.Delete(new MelletraConnection { Domain = Domain });
            var ui = new Ui();
            try
            {
                body(ui);
            }
            finally
            {
                ui.Dispose();
                // Whatever the body saved is removed even when the body failed, then the earlier
                // connection is saved again if there was one.
                MelletraAccount.Delete(new MelletraConnection { Domain = Domain });
                if (before != null) MelletraAccount.Save(before);
                // The default is restored last, after the earlier connection is back.
                MelletraAccount.SetDefaultConnection(defaultBefore);
            }
        }

        /// <summary>
        /// A UI thread showing ManageConnectionsDlg; actions are posted to it, state is read through Invoke.
        /// </summary>
        private sealed class Ui : IDisposable
        {
            private readonly Thread _thread;
            private ManageConnectionsDlg _dlg;
            private UnauthorizedRequestHandler _handler;
            /// <summary>
            /// Written by the dialog's event on the UI thread and read by WaitFor from the test
            /// thread, hence volatile.
            /// </summary>
            public volatile bool Connected;

            public Ui()
            {
                // Set by the dialog's Shown event; the constructor returns only once the dialog is
                // up, or fails after 20 seconds.
                var shown = new ManualResetEventSlim();
                _thread = new Thread(() =>
                {
                    _dlg = new ManageConnectionsDlg(Constants.Product.Admin);
                    _dlg.OnServerConnected += (s, e) => { Connected = true; return Task.CompletedTask; };
                    _dlg.Shown += (s, e) => shown.Set();
                    // Mono's WindowsFormsSynchronizationContext posts to the first thread that made one, which
                    // is another test's by now; continuations come back here through this form instead.
                    WindowsFormsSynchronizationContext.AutoInstall = false;
                    SynchronizationContext.SetSynchronizationContext(new FormContext(_dlg));
                    ClientManager.SetUIContext();
                    _handler = ClientManager.GetUnauthorizedConnectionHandler(_dlg, Constants.Product.Admin);
                    // The handler is attached to a static event, so Dispose must detach it or it
                    // would outlive this test.
                    MitaLorClient.OnUnauthorizedRequest += _handler;
                    // ShowDialog runs the message loop on this thread until the dialog closes;
                    // Dispose ends it by closing the dialog.
                    _dlg.ShowDialog();
                });
                // WinForms dialogs need a single-threaded apartment.
                _thread.SetApartmentState(ApartmentState.STA);
                _thread.Start();
                Assert.True(shown.Wait(20000), "ManageConnectionsDlg did not open");
            }

            /// <summary>
            /// Invoke runs the function on the UI thread and waits for its result; all control
            /// access goes through here or through Post.
            /// </summary>
            public T Do<T>(Func<T> f) => (T)_dlg.Invoke(f);

            /// <summary>
            /// BeginInvoke returns without waiting, so an action that opens a modal box does not
            /// hold the test thread.
            /// </summary>
            public void Post(Action a) => _dlg.BeginInvoke(a);

            public void WaitFor(Func<bool> condition, string what)
            {
                // 300 polls 100 ms apart give about 30 seconds before the timeout.
                for (int i = 0; i < 300; i++)
                {
                    if (Do(condition)) return;
                    Thread.Sleep(100);
                }
                throw new TimeoutException("Timed out waiting for " + what);
            }

            public T Open<T>() where T : Form => Do(() => Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible));

            /// <summary>Clicks a button (found by its caption) of the given form.</summary>
            public void Click(Control form, string caption) => Post(() => Find<Button>(form, b => b.Text == caption).PerformClick());

            public void SetText(Control form, string name, string text) => Do(() => form.Controls.Find(name, true)[0].Text = text);

            /// <summary>
            /// Depth-first search: for each child, the child itself if it matches, then the first
            /// match below it; nulls are skipped, so the result is the first match in tree order,
            /// or null.
            /// </summary>
            private static T Find<T>(Control root, Func<T, bool> match) where T : Control =>
                root.Controls.OfType<Control>().SelectMany(c => new[] { c as T }.Where(t => t != null && match(t)).Concat(new[] { Find(c, match) }))
                    .FirstOrDefault(t => t != null);

            /// <summary>Add... → the wizard's server page: the foreign-domain warning on the first Next, then on.</summary>
            public NewConnectionWizard OpenWizard()
            {
                Click(_dlg, "Add...");
                WaitFor(() => Application.OpenForms.OfType<NewConnectionWizard>().Any(f => f.Visible), "the wizard");
                NewConnectionWizard wizard = Open<NewConnectionWizard>();
                SetText(wizard, "serverNameTextBox", Domain);
                // The first Next only shows the warning for this domain and stays on the server
                // page; the second Next moves on to the credentials page.
                Click(wizard, "Next >");
                WaitFor(() => wizard.Controls.Find("warningPanel", true)[0].Visible, "the domain warning");
                Assert.Equal("serverWizardPage", Do(() => PageOf(wizard)));
                Click(wizard, "Next >");
                WaitFor(() => PageOf(wizard) == "credentialsWizardPage", "the credentials page");
                return wizard;
            }

            public void SignIn(NewConnectionWizard wizard, string username, string password)
            {
                SetText(wizard, "tokenUsernameBox", username);
                SetText(wizard, "tokenPasswordBox", password);
                // Next is posted, not waited for; callers then wait for the resulting page or
                // message box.
                Click(wizard, "Next >");
            }

            /// <summary>Waits for a message box, closes it and returns its text.</summary>
            public string CloseMessageBox()
            {
                WaitFor(() => MessageBoxForm() != null, "a message box");
                return Do(() =>
                {
                    Form box = MessageBoxForm();
                    // The text is read by reflection from the private field msgbox_text of Mono's
                    // message box form.
                    string text = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
                    box.Close();
                    return text;
                });
            }

            /// <summary>
            /// Matched by type name and visibility, so only a box that is currently shown counts.
            /// </summary>
            private static Form MessageBoxForm() => Application.OpenForms.OfType<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm" && f.Visible);

            private sealed class FormContext : SynchronizationContext
            {
                private readonly Control _control;

                public FormContext(Control control)
                {
                    _control = control;
                    // CreateControl creates the control's handle, which BeginInvoke and Invoke
                    // need before the dialog is shown.
                    _control.CreateControl();
                }

                /// <summary>
                /// Continuations posted to this context are queued on the form's thread without
                /// waiting; Send waits for them.
                /// </summary>
                public override void Post(SendOrPostCallback d, object state) => _control.BeginInvoke(d, state);

                public override void Send(SendOrPostCallback d, object state) => _control.Invoke(d, state);
            }

            public void Dispose()
            {
                // Closing is posted only if the dialog got a handle. The other open forms are
                // closed in reverse of their OpenForms order, then the dialog, which ends
                // ShowDialog and lets the thread finish.
                if (_dlg.IsHandleCreated) Post(() =>
                {
                    foreach (Form form in Application.OpenForms.OfType<Form>().Where(f => f != _dlg).Reverse().ToList()) form.Close();
                    _dlg.Close();
                });
                // Join is bounded so a stuck dialog cannot hang the run; the handler is detached
                // either way.
                _thread.Join(20000);
                MitaLorClient.OnUnauthorizedRequest -= _handler;
            }
        }
    }
}
