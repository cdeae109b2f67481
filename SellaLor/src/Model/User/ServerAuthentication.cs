using Newtonsoft.Json;

namespace SellaLor.Model.User
{
    /// <summary>
    /// The mode of server authentication.
    /// </summary>
     public enum ServerAuthentication
    {
        /// <summary>
        /// Lowercase names match the strings used by the service; renaming changes serialized
        /// values.
        /// </summary>
        password = 0,
        pingsso,
        saml2,

        /// <summary>
        /// Names the connection dialogs use for the same modes.
        /// </summary>
        Dsso = password,
        Sso = pingsso,
        Saml = saml2
    }
}
