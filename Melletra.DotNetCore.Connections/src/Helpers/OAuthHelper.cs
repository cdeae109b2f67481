/*
 * Turns an OAuth sign-in to a domain into a verified connection and user. It authorizes, resolves
 * the signed-in user, and then checks that the user's roles permit the requested product. Failures
 * after authorization surface as exceptions, while a failed authorization or a cancelled token
 * returns null. GetOauthHelper hands out a single shared instance.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using SellaLor.Auth;
using Melletra.DotNetCore.Connections.Auth;
using Melletra.DotNetCore.Connections.Exceptions;
using SellaLor.Model.User;
using Melletra.DotNetCore.Utility;

namespace Melletra.DotNetCore.Connections.Helpers
{
    public class OAuthHelper
    {
        public class ConnectionAndUser
        {
            public MelletraConnection Connection { get; set; }
            public User User { get; set; }

            /// <summary>
            /// Applies the same test as UserIsValid, and also requires a connection.
            /// </summary>
            public bool IsValid()
            {
                return Connection != null && User != null && !string.IsNullOrEmpty(User.EmailAddress);
            }
        }

        private static OAuthHelper _oauthHelper;

        private OAuthHelper()
        { }

        public static OAuthHelper GetOauthHelper()
        {
            return _oauthHelper ?? (_oauthHelper = new OAuthHelper());
        }

        public async Task<ConnectionAndUser> GetOauthConnection(CancellationToken token,
            string domain,
            MelletraOAuthBase melletraOauth,
            Constants.Product product,
            Action<string> statusUpdate)
        {
            // melletraOauth is dereferenced here, so the later null check never guards this call.
            var success = await melletraOauth.AuthorizeClient(token, $"https://{domain}", AccountHelper.OAuthScope);

            // Cancellation is checked only after authorization completes, so a cancelled token
            // returns null even if authorization succeeded.
            if (token.IsCancellationRequested) return null;

            if (melletraOauth != null && success)
            {
                statusUpdate("Authentication successful.  Looking up authenticated user...");

                // The new connection authenticates by OAuth refresh token only. Username is filled
                // in once the user lookup succeeds.
                var connection = new MelletraConnection {Domain = domain, UseOAuth = true, UseApiKey = false, EncryptedPassword = "", OAuthToken = melletraOauth.RefreshToken};

                //This user method will throw if the user isn't found
                User user = null;
                try
                {
                    // Any lookup exception is discarded, so a missing user and a failed call both
                    // end in the same InvalidOperationException below.
                    user = await AccountHelper.GetConnectionHelper().GetCurrentUser(token, connection, false);
                }
                catch (Exception)
                {
                }

                if (!UserIsValid(user))
                {
                    throw new InvalidOperationException(
                        $"Could not find an associated user in '{domain}'");
                }

                connection.Username = user.EmailAddress;

                statusUpdate($"Authentication successful.  Validating user '{user.DisplayName}'...");

                // This getValidProducts method will check role based authentication
                // 0: Excel
                // 1: Word
                // 2: PowerPoint
                var validProducts = await AccountHelper.GetConnectionHelper().GetValidProducts(token, connection, user);

                // A null product list is treated like a list that lacks the product, so both end
                // in InvalidUserException.
                if (validProducts == null || !validProducts.Contains(product))
                {
                    throw GetInvalidUserException(user, product, domain);
                }

                // Set the connection and user if they pass verification
                connection.ProductList = validProducts;

                return new ConnectionAndUser {Connection = connection, User = user};
            }

            return null;
        }

        /// <summary>
        /// Builds the denial message from the permissions the connection helper reports for the
        /// product. With none reported, the message asks for the necessary permissions in general.
        /// Otherwise it lists them indented, saying "permission" for exactly one and "permissions"
        /// for more.
        /// </summary>
        public InvalidUserException GetInvalidUserException(User user, Constants.Product product, string domain)
        {
            var requiredPermissions = AccountHelper.GetConnectionHelper().GetRequiredPermissions(user, product);

            var errorMessage = requiredPermissions == null || requiredPermissions.Count <= 0
                ? $"User '{user.DisplayName}' does not have the necessary permissions to use the Melletra {product} Add-in in instance '{domain}'.{Environment.NewLine}{Environment.NewLine}Please contact your Major Melletra to request the necessary permissions."
                : $"User '{user.DisplayName}' does not have the necessary permissions to use the Melletra {product} Add-in in instance '{domain}'.{Environment.NewLine}{Environment.NewLine}Please contact your Major Melletra to request the following {(requiredPermissions.Count == 1 ? "permission" : "permissions")}:{Environment.NewLine}{StringUtilities.ConvertListToIndentedString(requiredPermissions)}";

            return new InvalidUserException(errorMessage);
        }

        private bool UserIsValid(User user)
        {
            return user != null && !string.IsNullOrEmpty(user.EmailAddress);
        }
    }
}
