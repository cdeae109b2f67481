/*
 * Collects a manual HTTP proxy for one server in a modal dialog laid out as a two-column table of
 * captions and fields. The constructor fills the fields from a detected proxy when one is passed.
 * OK checks the server and port, and only when both pass does it build Proxy, set Successful and
 * close with DialogResult.OK. Cancel closes through the form's CancelButton and leaves Proxy null
 * and Successful false, so callers check Successful before reading Proxy.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using SellaLor;

namespace Melletra.DotNetCore.UI.Controls.Connections
{
    /// <summary>
    /// Asks for the HTTP proxy used to reach a Melletra server, filled in from the proxy the system
    /// reports, if any.
    /// </summary>
    public class ProxySettingsDlg : Form
    {
        private readonly TextBox _server = new TextBox { Dock = DockStyle.Fill };
        private readonly TextBox _port = new TextBox { Dock = DockStyle.Fill };
        private readonly CheckBox _requiresAuth = new CheckBox { Text = "The proxy requires authentication", Dock = DockStyle.Fill };
        private readonly TextBox _domain = new TextBox { Dock = DockStyle.Fill };
        private readonly TextBox _username = new TextBox { Dock = DockStyle.Fill };
        private readonly TextBox _password = new TextBox { Dock = DockStyle.Fill, UseSystemPasswordChar = true };

        public bool Successful { get; private set; }

        public ClientProxy Proxy { get; private set; }

        public ProxySettingsDlg(string domain, ClientProxy detected)
        {
            Text = $"Proxy settings for {domain}";
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            ClientSize = new System.Drawing.Size(380, 230);

            var ok = new Button { Text = "OK" };
            // Because this button has a DialogResult, clicking it closes the modal form without
            // any click handler.
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            // OK has no DialogResult of its own, so a failed check in Ok_Click can keep the dialog
            // open.
            ok.Click += Ok_Click;
            AcceptButton = ok;
            CancelButton = cancel;

            var buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Fill };
            buttons.Controls.AddRange(new Control[] { cancel, ok });

            var layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, Padding = new Padding(8) };
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 110));
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            AddRow(layout, "Proxy server:", _server);
            AddRow(layout, "Port:", _port);
            // An empty caption keeps the check box in the second column, lined up with the text
            // boxes.
            AddRow(layout, "", _requiresAuth);
            AddRow(layout, "Domain:", _domain);
            AddRow(layout, "Username:", _username);
            AddRow(layout, "Password:", _password);
            // The button strip is added after every AddRow call, so it takes the next free row;
            // spanning both columns gives it the full width.
            layout.Controls.Add(buttons);
            layout.SetColumnSpan(buttons, 2);
            Controls.Add(layout);

            if (detected != null)
            {
                _server.Text = detected.Server;
                // A port of zero or less shows as blank, and Ok_Click rejects a blank port until
                // one is entered.
                _port.Text = detected.Port > 0 ? detected.Port.ToString() : "";
                _requiresAuth.Checked = detected.RequiresAuth;
                _domain.Text = detected.Domain;
                _username.Text = detected.Username;
            }
        }

        private static void AddRow(TableLayoutPanel layout, string caption, Control control)
        {
            layout.Controls.Add(new Label { Text = caption, Dock = DockStyle.Fill, TextAlign = System.Drawing.ContentAlignment.MiddleLeft });
            layout.Controls.Add(control);
        }

        private void Ok_Click(object sender, EventArgs e)
        {
            // The trimmed port must parse as an integer from 1 to 65535. For example, " 8080 "
            // passes, while "0", "70000" or "http" show the error and keep the dialog open.
            if (string.IsNullOrWhiteSpace(_server.Text) || !int.TryParse(_port.Text.Trim(), out int port) || port <= 0 || port > 65535)
            {
                XtraMessageBox.Show(this, "Enter the proxy server and a port between 1 and 65535.", "ERROR!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // When authentication is unchecked, domain, username and password are stored as null
            // even if the boxes hold text. The password is kept untrimmed, while the other text is
            // trimmed.
            Proxy = new ClientProxy
            {
                Type = ProxyType.Manual,
                Server = _server.Text.Trim(),
                Port = port,
                RequiresAuth = _requiresAuth.Checked,
                Domain = _requiresAuth.Checked ? _domain.Text.Trim() : null,
                Username = _requiresAuth.Checked ? _username.Text.Trim() : null,
                Password = _requiresAuth.Checked ? _password.Text : null
            };
            Successful = true;
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
