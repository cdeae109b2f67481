using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using AddinExpress.MSO;
using Melletra.DotNetCore.Connections.Account;
using Melletra.DotNetCore.Connections.Auth;
using Melletra.DotNetCore.Connections.Client;
using Melletra.DotNetCore.UI.Controls.Connections;
using Microsoft.Win32;
using SellaLor;
using SellaLor.Auth;
using SylaTra.Controls;
using Excel = Microsoft.Office.Interop.Excel;

namespace SylaTra.Tests
{
    /// <summary>
    /// Runs SylaTraModule the way stubs/ExcelHost joins it: an STA UI thread with a message loop, a hidden
    /// form whose handle is Excel's Hwnd, a workbook, HostApplication, AddinStartupComplete, Activate.
    /// The registry under HKCU\SOFTWARE\Melletra (settings, saved connections) is emptied for the test
    /// and put back on Dispose (Mono reads $HOME once at start, so a private HOME can only be given on the
    /// command line: HOME=/tmp/me mono xunit.console.exe ...). Run under xvfb-run.
    /// </summary>
    public sealed class ModuleDriver : IDisposable
    {
        public const string DomainA = "localhost:8443", DomainB = "localhost:8444";
        public const string Admin = "admin@sylatra.example", Password = "Passw0rd!";
        private const string Kept = @"SOFTWARE\Melletra";

        private readonly List<KeyValuePair<string, Tuple<string, object, RegistryValueKind>>> _saved = new List<KeyValuePair<string, Tuple<string, object, RegistryValueKind>>>();
        private readonly Thread _thread;
        // Static state the module sets at startup (its 401/403 handlers, the UI context), put back on Dispose
        // so that later tests in the process don't reach this test's ended UI thread.
        private static readonly FieldInfo[] Statics =
        {
            typeof(MitaLorClient).GetField("OnUnauthorizedRequest", BindingFlags.NonPublic | BindingFlags.Static),
            typeof(MitaLorClient).GetField("OnUnpermissionedRequest", BindingFlags.NonPublic | BindingFlags.Static),
            typeof(ClientManager).GetField("_syncContext", BindingFlags.NonPublic | BindingFlags.Static),
        };
        private readonly object[] _statics = Statics.Select(f => f.GetValue(null)).ToArray();
        private Form _owner;
        private volatile bool _stopped;

        public SylaTraModule Module { get; private set; }
        public Excel.Application Excel { get; private set; }
        public Excel.Workbook Book { get; private set; }

        /// <summary>Empties the add-in's registry, starts the UI thread and (if asked) the module.</summary>
        public ModuleDriver(bool start = true)
        {
            Save(Kept);
            Registry.CurrentUser.DeleteSubKeyTree(Kept, false);
            var ready = new ManualResetEventSlim();
            _thread = new Thread(() =>
            {
                _owner = new Form { ShowInTaskbar = false, Text = "ExcelHost (test)" };
                _owner.CreateControl();
                IntPtr unused = _owner.Handle;
                // Mono's WindowsFormsSynchronizationContext posts to the first thread that made one;
                // awaits of this thread come back through the owner form instead.
                WindowsFormsSynchronizationContext.AutoInstall = false;
                SynchronizationContext.SetSynchronizationContext(new FormContext(_owner));
                ready.Set();
                // Mono ends only the first thread's Application.Run (its quit message goes to that thread): pump by hand.
                while (!_stopped)
                {
                    Application.DoEvents();
                    Thread.Sleep(10);
                }
            });
            _thread.SetApartmentState(ApartmentState.STA);
            _thread.IsBackground = true;
            _thread.Start();
            ready.Wait();
            if (start)
                Start();
        }

        /// <summary>A new Excel, workbook and module, as ExcelHost's OnShown (also a restart of the add-in).</summary>
        public void Start() => Do(() =>
        {
            Excel = new Excel.Application { Hwnd = _owner.Handle.ToInt32() };
            Book = Excel.Workbooks.Add();
            Module = new SylaTraModule();
            Module.HostApplication = Excel;
            Module.RaiseAddinStartupComplete();
            Book.Activate();
        });

        /// <summary>Saves a connection as the wizard does: signs in, creates an API token, saves it as default.</summary>
        public static MelletraConnection SaveConnection(string domain = DomainA)
        {
            var connection = new MelletraConnection { Domain = domain, Username = Admin, Password = Password };
            using (var client = ClientManager.GetTempClient(new MelletraConnection(connection) { UseApiKey = false }, new MelletraUsernameAuth(Admin, Password)))
            {
                var user = client.Users.GetCurrentUserAsync().Result;
                connection.ApiKey = client.Users.CreateApiTokenAsync(CancellationToken.None, "SylaTra.Tests " + Guid.NewGuid(), user.Id).Result.Token;
                connection.UseApiKey = true;
                connection.UserRole = user.Role.ToLower();
            }
            MelletraAccount.Save(connection);
            MelletraAccount.SetDefaultConnection(connection);
            return connection;
        }

        /// <summary>An SDK client signed in to the instance with a username and password.</summary>
        public static MelletraClient Sdk(string domain, string user = Admin, string password = Password) =>
            ClientManager.GetTempClient(new MelletraConnection { Domain = domain, Username = user, Password = password }, new MelletraUsernameAuth(user, password));

        /// <summary>A ribbon control of the module by its designer field name (e.g. "ConnectButton").</summary>
        public T Ribbon<T>(string field) where T : ADXRibbonControl =>
            (T)typeof(SylaTraModule).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Module);

        /// <summary>Runs f on the UI thread and returns its result.</summary>
        public T Do<T>(Func<T> f) => (T)_owner.Invoke(f);

        public void Do(Action a) => _owner.Invoke(a);

        /// <summary>Starts a on the UI thread without waiting (for actions that open modal dialogs).</summary>
        public Task Post(Action a)
        {
            var done = new TaskCompletionSource<bool>();
            _owner.BeginInvoke((Action)(() =>
            {
                try { a(); done.SetResult(true); }
                catch (Exception e) { done.SetException(e); }
            }));
            return done.Task;
        }

        /// <summary>Clicks a ribbon button as ExcelHost does (posted: a click may open a modal dialog).</summary>
        public Task Click(string button) => Post(() => Ribbon<ADXRibbonButton>(button).PerformClick());

        /// <summary>
        /// Clicks a ribbon button that opens the progress dialog, presses Start, waits for the end, presses
        /// Close and returns the dialog's last message.
        /// </summary>
        public string RunProgress(string button)
        {
            Task<ProgressDlg> opened = WhenFormOpens<ProgressDlg>(d => Find<Button>(d, b => b.Text == "Start").PerformClick());
            Task clicked = Click(button);
            ProgressDlg dialog = opened.Result;
            WaitFor(() => Find<Button>(dialog, b => b.Text == "Close") != null, "the end of the run", 180);
            string message = Do(() => Find<Label>(dialog).Text);
            Do(() => Find<Button>(dialog, b => b.Text == "Close").PerformClick());
            clicked.Wait(10000);
            return message;
        }

        public void WaitFor(Func<bool> condition, string what, int seconds = 30)
        {
            for (DateTime end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end; Thread.Sleep(100))
            {
                if (Do(condition))
                    return;
            }
            throw new TimeoutException("Timed out waiting for " + what);
        }

        /// <summary>Waits (in the background) for a visible form of type T and runs act on it on the UI thread.</summary>
        public Task<T> WhenFormOpens<T>(Action<T> act = null, int seconds = 30) where T : Form =>
            WhenOpens(f => f as T, act, seconds);

        /// <summary>
        /// Waits for a MessageBox (Mono's internal MessageBoxForm), presses the button with that caption
        /// (or closes it) and returns the box's text.
        /// </summary>
        public async Task<string> WhenMessageBoxOpens(string button = null, int seconds = 30)
        {
            string text = null;
            await WhenOpens(f => f.GetType().Name == "MessageBoxForm" ? f : null, box =>
            {
                text = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
                Button pressed = button == null ? null : Find<Button>(box, b => b.Text.Replace("&", "") == button);
                if (pressed != null)
                    pressed.PerformClick();
                else
                    box.Close();
            }, seconds);
            return text;
        }

        private Task<T> WhenOpens<T>(Func<Form, T> match, Action<T> act, int seconds) where T : Form => Task.Run(() =>
        {
            T form = null;
            WaitFor(() => (form = Application.OpenForms.OfType<Form>().Select(match).FirstOrDefault(f => f != null && f.Visible && f.IsHandleCreated)) != null,
                "a " + typeof(T).Name, seconds);
            if (act != null)
                Post(() => act(form)).Wait();
            return form;
        });

        /// <summary>The first control under root of type T that matches (e.g. a button by its text).</summary>
        public static T Find<T>(Control root, Func<T, bool> match = null) where T : Control
        {
            foreach (Control control in root.Controls)
            {
                if (control is T found && (match == null || match(found)))
                    return found;
                T inner = Find(control, match);
                if (inner != null)
                    return inner;
            }
            return null;
        }

        public Excel.Worksheet Sheet(string name = null) =>
            name == null ? (Excel.Worksheet)Book.ActiveSheet : Book.Sheets.Cast<Excel.Worksheet>().FirstOrDefault(s => s.Name == name);

        /// <summary>The sheet's cells from A1 to the end of its used range, as text ("" for empty cells).</summary>
        public static List<string[]> Rows(Excel.Worksheet sheet)
        {
            Excel.Range used = sheet.UsedRange;
            int lastRow = used.Row + used.Rows.Count - 1, lastColumn = used.Column + used.Columns.Count - 1;
            return Enumerable.Range(1, lastRow).Select(r => Enumerable.Range(1, lastColumn)
                .Select(c => Convert.ToString(((Excel.Range)sheet.Cells[r, c]).Value)).ToArray()).ToList();
        }

        public void Dispose()
        {
            try
            {
                Post(() =>
                {
                    // OpenForms also lists forms of earlier tests' (ended) UI threads: only this thread's are closed.
                    foreach (Form form in Application.OpenForms.OfType<Form>().Where(f => f != _owner && !f.InvokeRequired).Reverse().ToList())
                        form.Close();
                    _owner.Dispose();
                    _stopped = true;
                });
                _thread.Join(10000);
            }
            finally
            {
                for (int i = 0; i < Statics.Length; i++)
                    Statics[i].SetValue(null, _statics[i]);
                Registry.CurrentUser.DeleteSubKeyTree(Kept, false);
                foreach (var entry in _saved)
                {
                    using (RegistryKey key = Registry.CurrentUser.CreateSubKey(entry.Key))
                    {
                        if (entry.Value != null)
                            key.SetValue(entry.Value.Item1, entry.Value.Item2, entry.Value.Item3);
                    }
                }
            }
        }

        /// <summary>Remembers a key tree: each key (with a null entry) and each of its values.</summary>
        private void Save(string path)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(path))
            {
                if (key == null)
                    return;
                _saved.Add(new KeyValuePair<string, Tuple<string, object, RegistryValueKind>>(path, null));
                foreach (string name in key.GetValueNames())
                    _saved.Add(new KeyValuePair<string, Tuple<string, object, RegistryValueKind>>(path, Tuple.Create(name, key.GetValue(name), key.GetValueKind(name))));
                foreach (string sub in key.GetSubKeyNames())
                    Save(path + "\\" + sub);
            }
        }

        private sealed class FormContext : SynchronizationContext
        {
            private readonly Control _control;

            public FormContext(Control control) => _control = control;

            public override void Post(SendOrPostCallback d, object state) => _control.BeginInvoke(d, state);

            public override void Send(SendOrPostCallback d, object state) => _control.Invoke(d, state);
        }
    }
}
