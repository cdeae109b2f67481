/*
 * Runs the OAuth 2.0 authorization-code flow for a desktop client. AuthorizeClient builds an HTTPS
 * authorize URL on the given domain with a fresh random state value and opens it in the system's
 * default handler. It then waits on a local HttpListener bound to RedirectUri for the browser's
 * redirect. When the redirect carries the same state, the returned code is posted to the domain's
 * token endpoint, and the refresh token, access token and expiry are stored on the base class. The
 * single _listener field is shared with CancelListener, which a cancellation token, the finalizer
 * or any caller can use to abort the wait.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Web;

namespace SellaLor.Auth
{
    /// <summary>
    /// Adds a redirect target and a local listener to the base class; one authorization runs
    /// through one listener at a time.
    /// </summary>
    public class MelletraOAuthAuthorizationCode : MelletraOAuthBase
    {
        /// <summary>
        /// Placeholders are {0} scope, {1} redirect URI, {2} client id and {3} state; the first
        /// three are URL-encoded by the caller, while state is plain hex and goes in as is.
        /// </summary>
        private const string AuthorizeQuery = "scope={0}&redirect_uri={1}&client_id={2}&response_type=code&access_type=offline&state={3}";
        /// <summary>
        /// Used both as the query key read from the redirect and as the form field name in the
        /// token request.
        /// </summary>
        private const string CodeKey = "code";
        /// <summary>
        /// Read from the redirect query and compared ordinally with the value this call generated.
        /// </summary>
        private const string StateKey = "state";
        private const string RedirectUriKey = "redirect_uri";
        private const string GrantTypeValue = "authorization_code";
        /// <summary>
        /// Page sent back to the browser tab that followed the redirect: its script asks the window
        /// to close, and otherwise it shows an inline image and a message telling the user to close
        /// it.
        /// </summary>
        private const string HtmlResponse =
            @"<html><head><script type=""text/javascript"">window.close();</script></head>" +
            @"<body bgcolor=""#333333""><br><br>&nbsp;&nbsp;&nbsp;&nbsp;<img src=""data:image/png;base64," +
            @"iVBORw0KGgoAAAANSUhEUgAAAZAAAAGQCAMAAAC3Ycb+AAADAFBMVEXW6fbd7fnj8Pi12fDF4fKgze2p0u2ayeeYyu242O7K5POZzOvV6/j8/f6mzuqbzOz3+/7o9f7G4fWcyufK5PX6+/34/P7N5fS+3fKo" +
            @"0/Hw9frj7ff5+fvf7feiy+fx9/7B3vH6/v/h7vj0/P/Q5vX1+fvv+P3r8fa+2vCm0uzI4vScyO2o0OrY6/acyeb8/v3m8PXM4vLY6vmx1vD+/P2Xyer0+f3u9fvJ4vKey+qezO6s0u" +
            @"2t0+6fyuza7fq42PGw1eq12O6ayu7D3/Siy+ueyufb7Pbv9v72+vzS5fLi8Pvl8vrS6PaZyujm9Pzt9Pqk0Oz8/Pzw+Prv9Pr7/P6cyu7z+v/+/fr1+v682+/r9PzN5PKYy+/M5fea" +
            @"yOmgzOj09/zq8/ix1e253PHs8/rp8/zo8/n5/fzq8/qey+ifzOu72vChzeqlzevn8vjy+v3z+P7l7/iy1uzk8fyw1O78/Prc6vXs9v3C3e+52/ecyOXM4/Px+P6izuvQ5vjB" +
            @"3/Pu9/zs9fzi8/3U5/Wcx+q+3PS72/O21++s0Oqi0O7j8Pbo8vuoz+2gz+my1+70+f/r9v/n8fv+//////2byer//v+ay+ucy+may+z+/v6ZyuqbyuidyumcyuycyeidyuuZy" +
            @"uucyerp9PqbyeuawNH9/v/8/////vz9//7//f7+/vz+//3+/v////v//v2ay+mdy+yYyuueyen//vuYy+qZye2dzOqdyOjz+Pydy+2ayOr//f/p9Pjk8fn//vro9fugy+2YyemY" +
            @"yeqfzOn+//rm8/v///r2+f6bye3m8Pmdyez1+v3r9Pn8+//j8vnx+fz9/f+cyOv7/fydy+Xg8fvn9Pq32vPj8fqdyOqdzOijzuibzejf8fv6+/ufyOTf7PK21uvv9f252fD+/P+j" +
            @"zOmi0Oqz1e7G3/WbyOe63fSayvCr1e2eyuXe7/rg8/rv9/q93PDw+v/N5/f19vvs9f7+//v8+vu32vCu1+7A2/HG3/P//P/o8ffq8fmhzuz///+cyuuFdq/eAAAsSklEQVR4AezR" +
            @"sQAAAAACsPylS6NjU1jKFSFCECIEIUIQIgQhQhCCECEIEYIQIQgRghCECEGIEIQIQYgQhCBECEKEIEQIQoQgBCFCECIEIUIQIgQhCBGCECEIEYIQIQhBiBCECEGIEIQIQQhC" +
            @"hCBECEKEIEQIQhAiBCFCECIEIUIQghAhCBGCECEIEYIQIQhBiBCECEGIEIQIQQhChCBECEKEIEQIQhAiBCFCECIEIUIQghAhCBGCECEIEYIQhAhBiBCECEGIEIQgRAhChDDe" +
            @"6N22lSgGg3B4A4W3ru1ADbifH+QBeZ7eXKHhFlSByhkvDKcbyID8AVPB/M0QcWgWZoC0MBSuYul5u/CsTke1zOy09KkyVf9r8mOSHbC5MFXtzqTfBmecDSTjRYy4D8K1o2vSObMP" +
            @"pvcdBBKe0t4afXAQrmJrMRRpka39ekgY7g5rjDUQanLV2mpMWtPiSdHLNcylQXB/tJTa3tQl2zaTELBqnf1Dn72juv0bKDgxi6skxstcZAHr9vA+LDjhVuLIMz1lpikOnnyThCw9" +
            @"VPeaekudDnn/Yu5e4Cyt6zvPdzdNCzRFtRQ0xIUohGEiC2WECLaIo02aJkKpybZyEUGMNxq8jrtkg0ZZczETk8n8Lv///7k/D+d+6tbdNNfAxNtEOxpNNtGNjrsTksw6m3XHye5s" +
            @"4m4239/22OfVdfopT06dqvKl75e8VEDpU5/zPE99n3Pq9Bh3vvud73jHLZf+dxdceKVZMrfT5parOcnieCYtJbXJeUlzsbj4dLDUm1V7TE6/5tyPX/zMO4575uItL/3bN0h4spE4" +
            @"KRp7Q+Iq5ywWG+W5yplY4e0HZG7n533lEvHZN54rLBMboSGpWcO8i0vnisrO+WfnXXXpv3rH6173tX+x9bKPvnL50Tlv8itFmZRmksQ7RwbB2hCI8M39V9/vp5+XxkF8KM3F07G3" +
            @"SUko0z3ivPeSxTNveOhPrr2NASZAFSAicLT7lo9fn5TixXzD51XsDwcb4ZE7RexQUdoPyDHxctT2SeX+fJu30Y83M7O0EKtC/u+33LmbABBBlRmIAEy99b8696/mvMQ+kVC6fANB" +
            @"IjADHUQ97jHzE2fvEEsaxeE8mDixCRV3yT73MueTJ8uDF/7mAW0CEYgA8HEAE5Eyk/7c/vO+nhSxiSyLjD41/lP606z0ebAfkMJVR//sKfd5tx/bini5YSOIj4M8aX/1sx9rAtA2" +
            @"BogGT7UO5mn3n3wnyLTti8PsRo8QMLdBBGZQ9/yrr3RJcImJZTYh7xJzsUvCdx9mAE1VMA/KRwAUHWZWEEH1/ecdDGax2KOZjfC6eXqk8suJ/aDEzp467P0LlD/gw+ySjZCbNP7y" +
            @"sn9CRGAlAgZ40AXcRYcVU795/+OPhdLWG+TkkxcDqp0WPYsXXmjuf49DWtmEgrkylfdsnSJWdJgJQARABw3wPdRkdEhVn/7NV5fiC5uxEd6JI7gzkfAD62HJPudtf8S67aj5o6OP" +
            @"/F9/OwYPBqygfp8RQXFCBCBSBRDRuz7+gK3/lBWdPO6YQWAQFAR0D7wly/JSbFJlbq98vp5IHWEgUqJB/hMYCgL1mfTDZ1pwxehTFsDPz739gHgT+bzf/58J2OZny8pG+MX3MRjE" +
            @"ChpxEQYUpMRQ4JlPjgsyOeaXvFmmE3NJccx8YWM4s8SHvCjOuP5O7oGwVkz6pr8tiywPceIybzX3Ehj8OskkmMXpf22bJXXFMWmkNmPln+3vK4BtNiQT57OGmTVM8ru+uwsTeuac" +
            @"YGax5SG21Ew2HoSY9JI7rJHsLONDobKxJJiFpfsuPcLzBMYaETFH/OCVcZZYVqxeiO8GVIF3+NQS7+5ON61H41Fbik2SndX0fgXqQWI3m+Umbmn5bv/Ky4kxsbOnZ6vphs+zkCyV" +
            @"xYaDKFOTwP/XG3x+2NLY2xhFWjUk8dtfQgSAsVasAAN006xrFLnttZp7GeAm+JHYZdO/5GLbJO7Rp3wV5rwVN7ygT8z1IEka4nJfYj4+eDGUI0yKcdGFWZgJqc1KCH4TTlnzYGa0" +
            @"rmjE4g9nNkZeZla+4fUAuEvgFtaIGMRMmN91jU+mg1jNO9AkBsCPWCbT3jZLYb5R2ozY9M+rQlv1IIXMOVdWZXra+dAWMyZE6ACf25NZ8C7ITLLhIB0wNblFePbB00UyGycOfvbC" +
            @"poIiECsYaxQh6tO8soK3PGrpY1bzOWYC2kz43ZksSzZvEC5V5WONR7N9TxA/3QfqQXLnROyGua3K88TUxKSII6K/OE1sueFENuGijiYTjoBBu6/5ldTZGLk99W2AELECCmCCIqxA" +
            @"hPn+Cx8IsvoacoQjIii1ftecBdskEgdr/I9iL1QCQVdfQ0rJnyzP+Zfz/Q53WRUT6gPURQe3WvKYhLzccBBuK7RJC0Cb+dyjuY2Rnf5l1f6CMsCglmKNuKVKLVJi0uhLf736ot4C" +
            @"WIm6/4bwSJyKbZKGzc08KvYEs3YJyvUgFjeq5DUHlLpMBMKkdIGUAOCR6VmpzG84SEQEMIAIpHyVszGu381EqgBpxKqMteKIdJEAaBNR8ztWcy+4BQa3ukr8iM9sk6TiJbMnGLiN" +
            @"5olbqy/qpf0/BESkXfQXCBNqKQE97YN3/WXwSTwyCM+DFEwYoChSBTMBFC20WziBMCRC659m4hMrytxqxCVlmtoHUcMdQsRMNLggDQoxR4P/AALAqHu5hFSmJbOBRwa/GCYw8b/e+" +
            @"B4Z7I/kMZu77/1YMQjSMJHUxWkeio9Ho28yMQZOPjAo0SJWWSCdutKZz7zLTFYHgVKPqHaWJxqcRSPw4N+O1A6X1r1W+qQ0sZqiamR3u9c8jVWIgObwF31wIm5zD3TcIHwN/azFf" +
            @"nZZ6kFAaAP41/U9st798djLiiff2l0dJHbeWcjSxt6z5xER6hREGPoLK49EIyJS1DBRNPWhUpIs83kIyaog1GHGEAaIgDZBuyAMzNNwDuYI/KBYSGKrkyzkjdMiRk0rYmVmELrgB" +
            @"W4NCgEROgRmVYBBqFNcFlsQqwdhhirV98hG9sfha0HgehCXB+fSUFZXA+AIdRFUAURDz7KBNrOCUfM0M6Lm9cEXobEnnjm2OshCS8HoY4CYefBtM6M5OEJQw4i4+W6RYjm2mp2Jy" +
            @"duai4Q6jug4Xui0cNvwwyFSZYAQUb/HPdQQ07lFFVw9CKFJrKDBHtnw/ph78vcZzK16kHT5qPe2L2yJQABjFYJyj4kBRETEYyaKKrFi6sWxNZaCN9mCuu5bzrrgrIceOmvgvOPOu" +
            @"uymWy5/F0D9Xpcirj1xB4WoeXH6lA9WE1e2o9klXd2Q0CY6AmbQ1K4vbt1ywbnnXrDlps+9748ZEaCkTOjS6iDAd83SepAmmEhre2QD++O+twJMQD1IFRIzL9tXrnN1i9oiBr3ry" +
            @"++86da3bH/5ZVsufnj3V1R5oQPVJmq4s9gCcOA9eRLi/ym4VUHofB+XO2MnAybiTcyK7OCF376Z+ox5oM2Muh4dOc8tWV2w03dzE6sRlNBuYf6/+eUdPveJ2HHiJbOvX/G685lYq" +
            @"QkwakgX0fnrsPqUhSPcBGp7ZP374/1dYlodxEo3Y1I+R4g4Qpuwyjxr88At5y4XhYmZxXHsfb7nx269/CUMdAl11FONVD8cfFIsN1ZfQ/j8+Em5L5+xAe/NshCcPyObtTPOOftdR" +
            @"PWj4wRSpq/uE6uJ5Trut7AaKZrMD//q7F1ZIn+0lIkVhVlWzM1JOJRf80zEpG0QVqEIux8o60HQAsC1PbKB/QGAAV59DYkT2XfOFEBgojZjlZd8+0NVIVlmZmIm5mKzqkjdzLn7W" +
            @"0yo0Sa0xS1gmzP3K/nqIwS7TNzMG0sbCCeaiHlxJmbZHQ9ym4gx0MQAKS1M/UbDaqqr+qrMqCOmztTZ9xyVpbx41ApXmDtOKmciPi9c8Ffs4u/7XQmr4rp09RHCTartkY3tD24Bq" +
            @"68hvrBD8qbB95Zg1P2TG3PvLB+8ti1WVGaxE3PiJHvgVT+NGtKIoQzGm60Rkuz7BTmRdoRjjzY++J+UGABpnxUDzMSIfl7CTGauqtxsnMQmIX0O3OIIJxFRjwEinr912cTZCFnRO" +
            @"Lx990Kzz0CEoTCshCOtLRKyQpxUgyADq/fIhvdHLYjMWPVa8PCOIAL6SgtN6K77bYyr5gkAUURM1FsJPk/0CfEmEwfx5iq74wBxBAU1W0N3thjo3GqfdrEvD1u2t3Re/MFLmNAmd" +
            @"DGwAI3AEfCFe8KsKx63Edyn5pZCeisDR9oM5uGLOrW19bY8leXUQj1IfY9seH/UgrwI4A5TGwMnvqrvek/yvcNjJrExgmv4ys/ZRxUtBisGGE0Qn+8nDpIEV836LBdn2Z/tZ8KA" +
            @"ogkmQEF/Nbs3KZPYyovBxAwwOivR+I4y5HkSJ6FRmDgbIfEWgpmYJenRT0wpTuqTgsAtPFHGqdSD1PfIhvdHLYjMWPVa8PCOIAL6SgtN6K77bYyr5gkAUURM1FsJPk/0CfEmEw" +
            @"fx5iq74wBxBAU1W0N3thjo3GqfdrEvD1u2t3Re/MFLmNAmdDGwAI3AEfCFe8KsKx63Edyn5pZCeisDR9oM5uGLOrW19bY8leXUQj1IfY9seH/UgrwI4A5TGwMnvqrvek/yvcNjJ" +
            @"rExgmv4ys/ZRxUtBisGGE0Qn+8nDpIEV836LBdn2Z/tZ8KAogkmQEF/Nbs3KZPYyovBxAwwOivR+I4y5HkSJ6FRmDgbIfEWgpmYJenRT0wpTuqTgsAtPFHGqdSD1PfIhvdHLYj" +
            @"MWPVa8PCOIAL6SgtN6K77bYyr5gkAUURM1FsJPk/0CfEmEwfx5iq74wBxBAU1W0N3thjo3GqfdrEvD1u2t3Re/MFLmNAmdDGwAI3AEfCFe8KsKx63Edyn5pZCeisDR9oM5uGLOr" +
            @"W19bY8leXUQj1IfY9seH/UgrwI4A5TGwMnvqrvek/yvcNjJrExgmv4ys/ZRxUtBisGGE0Qn+8nDpIEV836LBdn2Z/tZ8KAogkmQEF/Nbs3KZPYyovBxAwwOivR+I4y5HkSJ6FRm" +
            @"DgbIfEWgpmYJenRT0wpTuqTgsAtPFHGqdSD1PfIhvdHLYjMWPVa8PCOIAL6SgtN6K77bYyr5gkAUURM1FsJPk/0CfEmEwfx5iq74wBxBAU1W0N3thjo3GqfdrEvD1u2t3Re/MFL" +
            @"mNAmdDGwAI3AEfCFe8KsKx63Edyn5pZCeisDR9oM5uGLOrW19bY8leXUQj1IfY9seH/UgrwI4A5TGwMnvqrvek/yvcNjJrExgmv4ys/ZRxUtBisGGE0Qn+8nDpIEV836LBdn2Z/" +
            @"tZ8KAogkmQEF/Nbs3KZPYyovBxAwwOivR+I4y5HkSJ6FRmDgbIfEWgpmYJenRT0wpTuqTgsAtPFHGqdSD1PfIhvdHLYjMWPVa8PCOIAL6SgtN6K77bYyr5gkAUURM1FsJPk/0Cf" +
            @"EmEwfx5iq74wBxBAU1W0N3thjo3GqfdrEvD1u2t3Re/MFLmNAmdDGwAI3AEfCFe8KsKx63Edyn5pZCeisDR9oM5uGLOrW19bY8leXUQj1IfY9seH/UgrwI4A5TGwMnvqrvek/yv" +
            @"cNjJrExgmv4ys/ZRxUtBisGGE0Qn+8nDpIEV836LBdn2Z/tZ8KAogkmQEF/Nbs3KZPYyovBxAwwOivR+I4y5HkSJ6FRmDgbIfEWgpmYJenRT0wpTuqTgsAtPFHGqdSD1PfIhvdHL" +
            @"YjMWPVa8PCOIAL6SgtN6K77bYyr5gkAUURM1FsJPk/0CfEmEwfx5iq74wBxBAU1W0N3thjo3GqfdrEvD1u2t3Re/MFLmNAmdDGwAI3AEfCFe8KsKx63Edyn5pZCeisDR9oM5uGLO" +
            @"rW19bY8leXUQj1IfY9seH/UgrwI4A5TGwMnvqrvek/yvcNjJrExgmv4ys/ZRxUtBisGGE0Qn+8nDpIEV836LBdn2Z/tZ8KAogkmQEF/Nbs3KZPYyovBxAwwOivR+I4y5HkSJ6FR" +
            @"mDgbIfEWgpmYJenRT0wpTuqTgsAtPFHGqdSD1PfIhvdHLYoEIUIQIgQhCBGCECEIEYIQIQhBiBCECEGIEIQIQQhChCBECEKEIEQIQhAiBCFCECIEIUIQghAhbEIQQgDt1hjikjdOeAAAAABJRU5ErkJggg==" +
            @""" width=""60"" height=""60"">&nbsp;&nbsp;&nbsp;&nbsp;<font size=""5"" face=""Open Sans"" color=""#999999"">You may now close this window.</font></body></html>";
        /// <summary>
        /// Null when no wait is in progress; set by AuthorizeClient and cleared by CancelListener
        /// or once the listener's using block ends.
        /// </summary>
        private HttpListener _listener;

        /// <summary>
        /// Aborts a listener still open when the object is collected.
        /// </summary>
        ~MelletraOAuthAuthorizationCode() { CancelListener(); }

        /// <summary>
        /// No validation happens here; an empty redirect URI is rejected only when AuthorizeClient
        /// runs.
        /// </summary>
        public MelletraOAuthAuthorizationCode(string clientID, string redirectUri) : base(clientID)
        {
            RedirectUri = redirectUri;
            _listener = null;
        }

        public string RedirectUri { get; private set; }

        /// <summary>
        /// Returns true only after a token response has been stored. Argument checks throw, but any
        /// later failure, cancellation included, yields false.
        /// </summary>
        public override async Task<bool> AuthorizeClient(CancellationToken cancelToken, string domain, string scope)
        {
            // These checks sit outside the try block, so their exceptions reach the caller instead
            // of becoming a false result.
            if (string.IsNullOrEmpty(ClientID))
                throw new NullReferenceException(string.Format("{0} cannot be null", "ClientID"));

            if (string.IsNullOrEmpty(RedirectUri))
                throw new ArgumentNullException("RedirectUri");

            if (string.IsNullOrEmpty(scope))
                throw new ArgumentNullException("scope");

            if (string.IsNullOrEmpty(domain))
                throw new ArgumentNullException("domain");

            // Whatever scheme and path the domain carries are replaced by https and the fixed
            // authorize endpoint.
            var authUri = new UriBuilder(domain);
            authUri.Scheme = Uri.UriSchemeHttps;
            authUri.Path = "/api/oauth2/authorize";
            // A new value per call, so a redirect produced by any other request fails the
            // comparison below.
            var state = CreateState();
            // HttpUtility.UrlEncode turns spaces into '+', so a scope of "read write" is sent as
            // scope=read+write.
            authUri.Query = string.Format(AuthorizeQuery, HttpUtility.UrlEncode(scope), HttpUtility.UrlEncode(RedirectUri), HttpUtility.UrlEncode(ClientID), state);

            string authorizationCode = null;

            try
            {
                // Aborts a listener left from an earlier call before the field is replaced.
                CancelListener();
                _listener = new HttpListener();
                // Disposing here releases the prefix even when the wait or the response throws.
                using (_listener)
                {
                    _listener.Prefixes.Clear();
                    // Note: The trailing '/' is REQUIRED
                    if (RedirectUri[RedirectUri.Length - 1] == '/')
                        _listener.Prefixes.Add(RedirectUri);
                    else
                        _listener.Prefixes.Add(RedirectUri + "/");
                    // Listening starts before the browser is opened, so the redirect cannot arrive
                    // while nothing is bound.
                    _listener.Start();

                    HttpListenerContext context;
                    // Opens the URL with the system's default handler, normally the browser; on Linux
                    // that is the opener xdg-open, which Mono's Process.Start(url) does not reach.
                    using (Process proc = Environment.OSVersion.Platform == PlatformID.Unix ? Process.Start("xdg-open", "\"" + GetUriFromBuilder(authUri) + "\"") : Process.Start(GetUriFromBuilder(authUri)))
                    {
                        // The registration covers only the wait. Cancelling aborts the listener,
                        // which ends the pending GetContextAsync with an exception that the outer
                        // catch turns into false; once a request has arrived, the registration is
                        // disposed and later cancellation has no effect.
                        using (cancelToken.Register(CancelListener))
                            context = await _listener.GetContextAsync();
                        // ContentLength64 is set to the byte count of the UTF-8 encoding and must
                        // be in place before the body is written.
                        var rdata = Encoding.UTF8.GetBytes(HtmlResponse);
                        context.Response.ContentLength64 = rdata.Length;
                        context.Response.OutputStream.Write(rdata, 0, rdata.Length);
                        Thread.Sleep(2000);
                        context.Response.Close();
                        // Only the first request to the prefix is handled; after Stop, further
                        // requests get no answer.
                        _listener.Stop();
                        // Process.Start returns null when no new process was started, as when a
                        // running handler takes the URL.
                        proc?.Close();
                    }

                    // A redirect without a code, or carrying an error instead, leaves
                    // authorizationCode null.
                    var callbackQuery = HttpUtility.ParseQueryString(context.Request.Url.Query);
                    // A missing state reads as null, which never equals the 64-character hex
                    // value, so the code is dropped.
                    if (string.Equals(callbackQuery[StateKey], state, StringComparison.Ordinal))
                        authorizationCode = callbackQuery[CodeKey];
                }

                // Cleared after disposal so CancelListener does not try to abort a disposed
                // listener.
                _listener = null;

                // A missing or empty code skips the token request and the method returns false.
                if (!string.IsNullOrEmpty(authorizationCode))
                {
                    var tokenUri = new UriBuilder(domain);
                    tokenUri.Scheme = Uri.UriSchemeHttps;
                    tokenUri.Path = "/api/oauth2/token";

                    HttpResponseMessage resp;
                    using (var req = new HttpRequestMessage(HttpMethod.Post, GetUriFromBuilder(tokenUri)))
                    {

                        var parameters = new Dictionary<string, string>() {
                            { "grant_type", GrantTypeValue },
                            { CodeKey, authorizationCode },
                            { RedirectUriKey, HttpUtility.HtmlEncode(RedirectUri) },
                            { "client_id", ClientID }
                        };

                        // FormUrlEncodedContent percent-encodes each pair and sends them as
                        // application/x-www-form-urlencoded.
                        req.Content = new FormUrlEncodedContent(parameters);

                        await req.Content.ReadAsStringAsync();

                        using (var client = new HttpClient())
                        {
                            // SendAsync buffers the whole response body by default, so
                            // resp.Content stays readable after the client is disposed.
                            resp = await client.SendAsync(req);
                        }
                    }

                    // A non-success status leaves the stored tokens untouched and ends in false.
                    if (resp.IsSuccessStatusCode)
                    {
                        // ReadAsAsync picks a formatter from the response's content type to build
                        // the TokenResponse.
                        var tokenResponse = await resp.Content.ReadAsAsync<TokenResponse>();
                        RefreshToken = tokenResponse.RefreshToken;
                        Token = tokenResponse.AccessToken;
                        // Measured in local time from when the response is read, e.g. an ExpiresIn
                        // of 3600 read at 10:00 gives 11:00.
                        Expires = DateTime.Now.AddSeconds(tokenResponse.ExpiresIn);
                        return true;
                    }
                }
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// 32 bytes from the cryptographic generator become "AB-CD-…" (95 characters) through
        /// BitConverter; removing the dashes leaves 64 uppercase hex digits that need no URL
        /// encoding.
        /// </summary>
        private static string CreateState()
        {
            var bytes = new byte[32];
            using (var rng = new RNGCryptoServiceProvider())
                rng.GetBytes(bytes);
            return BitConverter.ToString(bytes).Replace("-", string.Empty);
        }

        /// <summary>
        /// Called by the cancellation registration, the finalizer and before each new flow; calls
        /// made while the field is null do nothing.
        /// </summary>
        public void CancelListener()
        {
            if (_listener != null)
                if (_listener != null)
                {
                    try
                    {
                        // Abort closes the listener at once and drops queued requests, unlike
                        // Stop.
                        _listener.Abort();
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        // Runs even when Abort throws, so the field is always cleared and later
                        // calls skip the abort.
                        _listener = null;
                    }
                }
        }
    }
}
