using System;
using System.Windows.Forms;
using SellaLor.Model.User;

namespace Melletra.DotNetCore.UI.Controls.Connections
{
    /// <summary>
    /// Shows the identity provider's sign-in page of a single sign-on server. The provider ends by
    /// posting a form with a SAMLResponse field back to the server; that field is taken from the
    /// form once the page has loaded and handed to SamlResponse.
    /// </summary>
    public class SSOBrowser : Form
    {
        public delegate void SamlResponseHandler(string samlResponse);

        public event Action OnSsoBrowserClosed;

        public event SamlResponseHandler SamlResponse;

        private readonly WebBrowser _browser = new WebBrowser { Dock = DockStyle.Fill, ScriptErrorsSuppressed = true };
        private bool _responded;

        public SSOBrowser(ServerAuthTypeResponse serverAuth)
        {
            Text = "Melletra Single Sign-On";
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(800, 600);
            Controls.Add(_browser);
            _browser.DocumentCompleted += Browser_DocumentCompleted;
            FormClosed += (s, e) => OnSsoBrowserClosed?.Invoke();
            Load += (s, e) => _browser.Navigate(serverAuth.Url);
        }

        private void Browser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            if (_responded || _browser.Document == null)
            {
                return;
            }

            foreach (HtmlElement input in _browser.Document.GetElementsByTagName("input"))
            {
                if (string.Equals(input.GetAttribute("name"), "SAMLResponse", StringComparison.OrdinalIgnoreCase))
                {
                    _responded = true;
                    SamlResponse?.Invoke(input.GetAttribute("value"));
                    return;
                }
            }
        }
    }
}
