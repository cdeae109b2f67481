/*
 * Shows a fixed-size modal about box that names the add-in's description, product and local
 * version, with a link that opens the setup address and an OK button. The constructor builds all
 * of the controls in code.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Melletra.DotNetCore.Utility;

namespace Melletra.DotNetCore.UI.Controls.About
{
    /// <summary>
    /// Names the add-in, its product and version, and links to the setup file of the latest
    /// version.
    /// </summary>
    public class AboutDlg : XtraForm
    {
        public AboutDlg(Constants.Product product, string description, string newVersionUrl, string setupUrl, Version localVersion)
        {
            Text = $"About {description}";
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            ClientSize = new System.Drawing.Size(380, 150);

            var text = new Label
            {
                Dock = DockStyle.Fill,
                Padding = new Padding(10),
                Text = $"{description}{Environment.NewLine}{product} add-in{Environment.NewLine}Version {localVersion}"
            };
            var setupLink = new LinkLabel { Dock = DockStyle.Bottom, Height = 24, Padding = new Padding(10, 0, 0, 0), Text = "Download the latest version" };
            setupLink.LinkClicked += (s, e) => Process.Start(setupUrl);
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            // Enter and Esc both press OK, which closes the dialog with DialogResult.OK.
            AcceptButton = CancelButton = ok;

            // Docked controls are laid out starting from the last one added: OK takes the bottom
            // edge, the link sits above it, and the label fills the rest.
            Controls.Add(text);
            Controls.Add(setupLink);
            Controls.Add(ok);
        }
    }
}
