using Newtonsoft.Json;

namespace SellaLor.Model.Auth
{
    /// <summary>
    /// Lets the login flow branch to the two-factor endpoints without knowing the concrete response
    /// type.
    /// </summary>
    public interface IAuthenticationResponse
    {
        /// <summary>
        /// Check if authentication resonse indicates that two-factor authentication is required.
        /// </summary>
        /// <returns>Authentication state indicates two-factor authentication is required</returns>
        bool RequiresTwoFactorAuth();
    }
}
