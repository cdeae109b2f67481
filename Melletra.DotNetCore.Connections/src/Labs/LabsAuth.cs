using System.Net.Http;
using System.Net.Http.Headers;

namespace Melletra.DotNetCore.Labs.Services.LabsServicesApi.Auth
{
    /// <summary>
    /// How a request to the Labs services proves who sends it.
    /// </summary>
    public abstract class LabsAuth
    {
        public abstract void Authorize(HttpRequestMessage request);
    }

    public class LabsUnauthenticatedAuth : LabsAuth
    {
        public override void Authorize(HttpRequestMessage request)
        {
        }
    }

    /// <summary>
    /// The token the Labs services issued when the customer registered.
    /// </summary>
    public class LabsApiTokenAuth : LabsAuth
    {
        private readonly string _token;

        public LabsApiTokenAuth(string token)
        {
            _token = token;
        }

        public override void Authorize(HttpRequestMessage request)
        {
            request.Headers.Add("X-LABS-API-TOKEN", _token);
        }
    }

    /// <summary>
    /// The header token of a CRUD application.
    /// </summary>
    public class MelletraCrudAuth : LabsAuth
    {
        private readonly string _headerToken;

        public MelletraCrudAuth(string headerToken)
        {
            _headerToken = headerToken;
        }

        public override void Authorize(HttpRequestMessage request)
        {
            request.Headers.Add("X-CRUD-TOKEN", _headerToken);
        }
    }

    /// <summary>
    /// The user's OAuth access token, used to find or create the CRUD application.
    /// </summary>
    public class MelletraCrudOauthAuth : LabsAuth
    {
        private readonly string _accessToken;

        public MelletraCrudOauthAuth(string accessToken)
        {
            _accessToken = accessToken;
        }

        public override void Authorize(HttpRequestMessage request)
        {
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", _accessToken);
        }
    }
}
