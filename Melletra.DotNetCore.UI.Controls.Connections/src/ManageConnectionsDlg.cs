/*
 * Lets the user manage the product's saved connections from a list box beside a column of buttons.
 * LoadConnections refills _connections and the list together, in the same order, so a list index
 * and a connection index agree; each action that changes the stored connections calls it again
 * afterwards. Connect and a successful wizard run both await the OnServerConnected handlers. One
 * token source, cancelled when the form closes, is passed to the connection and user lookups.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Melletra.DotNetCore.Connections.Account;
using Melletra.DotNetCore.Connections.Auth;
using Melletra.DotNetCore.Connections.Helpers;
using Melletra.DotNetCore.Utility;

namespace Melletra.DotNetCore.UI.Controls.Connections
{
    /// <summary>
    /// Lists the product's saved connections. Add runs the connection wizard, Edit runs it again
    /// for the selected connection (new credentials, or removal), Remove deletes it, and Connect
    /// signs in with it, makes it the default and raises OnServerConnected.
    /// </summary>
    public class ManageConnectionsDlg : Form
    {
        /// <summary>
        /// Handlers return a Task so Connected can await them before the dialog goes on.
        /// </summary>
        public delegate Task ServerConnectedEventHandler(object sender, EventArgs e);

        public event ServerConnectedEventHandler OnServerConnected;

        private readonly Constants.Product _product;
        private readonly CancellationTokenSource _cancel = new CancellationTokenSource();
        private readonly ListBox _list = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
        /// <summary>
        /// Replaced, not edited, on each load; Selected indexes it with the list's SelectedIndex.
        /// </summary>
        private List<MelletraConnection> _connections = new List<MelletraConnection>();

        public ManageConnectionsDlg(Constants.Product product)
        {
            _product = product;
            Text = "Melletra Connections";
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = ShowInTaskbar = false;
            ClientSize = new System.Drawing.Size(480, 260);

            var buttons = new FlowLayoutPanel { Dock = DockStyle.Right, Width = 120, FlowDirection = FlowDirection.TopDown, Padding = new Padding(6) };
            buttons.Controls.Add(NewButton("Connect", Connect_Click));
            buttons.Controls.Add(NewButton("Add...", Add_Click));
            buttons.Controls.Add(NewButton("Edit...", Edit_Click));
            buttons.Controls.Add(NewButton("Remove", Remove_Click));
            var close = NewButton("Close", (s, e) => Close());
            buttons.Controls.Add(close);
            CancelButton = close;

            // The buttons panel, added last, is docked to the right first, and the list fills what
            // is left.
            Controls.Add(_list);
            Controls.Add(buttons);
            _list.DoubleClick += Connect_Click;
            Load += async (s, e) => await LoadConnections();
            FormClosing += (s, e) => _cancel.Cancel();
        }

        private static Button NewButton(string text, EventHandler click)
        {
            var button = new Button { Text = text, Width = 100 };
            button.Click += click;
            return button;
        }

        /// <summary>
        /// SelectedIndex is -1 when nothing is selected, which gives null.
        /// </summary>
        private MelletraConnection Selected => _list.SelectedIndex >= 0 ? _connections[_list.SelectedIndex] : null;

        private async Task LoadConnections()
        {
            _connections = (await AccountHelper.GetConnectionHelper().GetConnections(_product, _cancel.Token)).Connections;
            string defaultDomain = MelletraAccount.GetDefaultConnectionName();

            _list.Items.Clear();
            foreach (MelletraConnection connection in _connections)
            {
                // Domains compare case-insensitively, so a domain "HOST" matches a default named
                // "host".
                bool isDefault = string.Equals(connection.Domain, defaultDomain, StringComparison.OrdinalIgnoreCase);
                _list.Items.Add($"{connection.Domain}  ({connection.Username}){(isDefault ? "  - default" : "")}");
                if (isDefault)
                {
                    // Each match moves the selection, so the last matching item stays selected.
                    _list.SelectedIndex = _list.Items.Count - 1;
                }
            }
            // With no default in the list, the first connection is selected; an empty list keeps
            // -1.
            if (_list.SelectedIndex < 0 && _list.Items.Count > 0)
            {
                _list.SelectedIndex = 0;
            }
        }

        private async Task Connected()
        {
            // Null when nothing has subscribed.
            if (OnServerConnected != null)
            {
                await OnServerConnected(this, EventArgs.Empty);
            }
        }

        private async void Add_Click(object sender, EventArgs e)
        {
            await RunWizard(null);
        }

        private async void Edit_Click(object sender, EventArgs e)
        {
            if (Selected != null)
            {
                await RunWizard(Selected);
            }
        }

        /// <summary>
        /// The wizard saves the connection and makes it the default when it succeeds.
        /// </summary>
        private async Task RunWizard(MelletraConnection connection)
        {
            bool successful;
            using (var wizard = new NewConnectionWizard(_product, connection))
            {
                // ShowDialog blocks until the wizard closes; Successful is read before the wizard
                // is disposed.
                wizard.ShowDialog(this);
                successful = wizard.Successful;
            }

            // Reloads whether or not the wizard succeeded, so the list shows whatever it saved or
            // removed; subscribers are notified only on success.
            await LoadConnections();
            if (successful)
            {
                await Connected();
            }
        }

        private async void Remove_Click(object sender, EventArgs e)
        {
            MelletraConnection connection = Selected;
            // With no selection no question is asked; any answer but Yes keeps the connection.
            if (connection == null
                || XtraMessageBox.Show(this, $"Remove the connection to {connection.Domain}?", "Melletra Connections", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                return;
            }

            // The list is reloaded after the delete so its indexes still match _connections.
            AccountHelper.GetConnectionHelper().DeleteConnection(connection);
            await LoadConnections();
        }

        private async void Connect_Click(object sender, EventArgs e)
        {
            MelletraConnection connection = Selected;
            if (connection == null)
            {
                return;
            }

            UseWaitCursor = true;
            var user = await AccountHelper.GetConnectionHelper().GetCurrentUser(_cancel.Token, connection, false);
            UseWaitCursor = false;
            // A null user means the sign-in gave no user; the dialog stays open so the connection
            // can be edited and tried again.
            if (user == null)
            {
                XtraMessageBox.Show(this, $"Could not connect to '{connection.Domain}'. Please check the key or credentials for this connection (Edit...) and try again.",
                    "Melletra Connections", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // The connection becomes the default only once a user is returned, and the handlers
            // finish before the dialog closes with OK.
            MelletraAccount.SetDefaultConnection(connection);
            await Connected();
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
