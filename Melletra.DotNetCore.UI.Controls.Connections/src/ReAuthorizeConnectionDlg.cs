using Melletra.DotNetCore.Connections.Auth;
using Melletra.DotNetCore.Utility;

namespace Melletra.DotNetCore.UI.Controls.Connections
{
    /// <summary>
    /// Asks again for the credentials of a saved connection the server refused. It is the
    /// connection wizard in its re-entry mode: the credentials page for that connection, with
    /// "Remove Connection".
    /// </summary>
    public class ReAuthorizeConnectionDlg : NewConnectionWizard
    {
        public ReAuthorizeConnectionDlg(Constants.Product product, MelletraConnection connection) : base(product, connection)
        {
        }

        public bool Success => Successful;
    }
}
