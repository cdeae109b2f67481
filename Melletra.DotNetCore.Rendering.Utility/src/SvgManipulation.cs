using System;
using System.Drawing;
using System.Drawing.Text;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using SellaLor;
using SellaLor.Auth;
using TheArtOfDev.HtmlRenderer.WinForms;

namespace Melletra.DotNetCore.Rendering.Utility
{
    /// <summary>
    /// Draws a Melletra App card: signs in to the instance with the user's credentials, loads the
    /// app page with that session and renders it, under the card title, on a bitmap.
    /// </summary>
    public static class SvgManipulation
    {
        private static readonly Size imageSize = new Size(400, 210);

        /// <summary>
        /// Returns null when the sign-in, the page load or the rendering fails.
        /// </summary>
        public static async Task<Bitmap> GetSvg(CancellationToken token, string title, string url, string domain, string username, string password)
        {
            try
            {
                // Signing in throws when the credentials give no session, which returns null below.
                var auth = new MelletraUsernameAuth(username, password);
                using (MelletraClient client = new MelletraClient(auth, domain))
                {
                    await client.EnsureAuthenticatedAsync(token);
                }

                string html;
                using (HttpClient http = new HttpClient())
                using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, url))
                {
                    request.Headers.Add("X-MELLETRA-Authentication", auth.SessionToken);
                    HttpResponseMessage response = await http.SendAsync(request, token);
                    response.EnsureSuccessStatusCode();
                    html = await response.Content.ReadAsStringAsync();
                }

                return (Bitmap)HtmlRender.RenderToImageGdiPlus($"<h3>{System.Net.WebUtility.HtmlEncode(title)}</h3>{html}", imageSize, imageSize,
                    TextRenderingHint.AntiAlias, HtmlRender.ParseStyleSheet(string.Empty, true), null, null);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
