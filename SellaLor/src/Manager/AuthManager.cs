/*
 * Handles login, the two-factor steps and the caller's authority list. Login and two-factor
 * validation send their JSON body straight through the client's HttpClient rather than the shared
 * helpers. They turn the reply into one of two response types according to the status code. The
 * two-factor email and authorities calls go through the client's helpers. Each operation has a
 * blocking wrapper and a default-token async overload that forward to the overload taking a
 * CancellationToken. The injected client is the only state.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Threading;
using System.Threading.Tasks;
using SellaLor.Model.Auth;
using SellaLor.Model.Auth.Request;
using Newtonsoft.Json;

namespace SellaLor.Manager
{
    public class AuthManager
    {
        private readonly MelletraClient _client;
        internal AuthManager(MelletraClient client)
        {
            _client = client;
        }

        public async Task<IAuthenticationResponse> LoginAsync(AuthenticationRequest authenticationRequest)
        {
            return await LoginAsync(new CancellationToken(), authenticationRequest);
        }

        public IAuthenticationResponse Login(AuthenticationRequest authenticationRequest)
        {
            // .Result blocks and wraps any failure, including the HttpRequestException from a
            // rejected login, in an AggregateException.
            return LoginAsync(authenticationRequest).Result;
        }

        public async Task<IAuthenticationResponse> LoginAsync(CancellationToken cancelToken, AuthenticationRequest authenticationRequest)
        {
            _client.RaiseRequestProgress("Requesting login.");

            HttpResponseMessage response;
            // The request message is disposed when the block ends; the response is a separate
            // object, so its content is read after the block.
            using (var request = new HttpRequestMessage(HttpMethod.Post, "/api/domoweb/auth/login"))
            {
                // ObjectContent with JsonMediaTypeFormatter serializes the authentication request
                // as the JSON body.
                request.Content = new ObjectContent<object>(authenticationRequest, new JsonMediaTypeFormatter());
                // We call this directly, because uniquely, unathenticated responses return success. We have to parse the response regardless
                // to determine if we have successfully logged in.
                response = await _client.HttpClient.SendAsync(request,cancelToken);
            }

            // See notes above 
            if (response != null)
            {
                var jsonResult = await response.Content.ReadAsStringAsync();

                // An empty body returns null whatever the status, so an empty 401, for example,
                // yields null rather than an exception.
                if (!string.IsNullOrEmpty(jsonResult))
                {
                    if (response.IsSuccessStatusCode)
                    {
                        return JsonConvert.DeserializeObject<AuthenticationResponse>(jsonResult);
                    }
                    // A 403 with a body is read as a two-factor challenge rather than a failure;
                    // callers tell the outcomes apart by the concrete type behind
                    // IAuthenticationResponse.
                    if (response.StatusCode == HttpStatusCode.Forbidden)
                    {
                        return JsonConvert.DeserializeObject<TwoFactorAuthenticationResponse>(jsonResult);
                    }
                    // Success and 403 have already returned, so this runs only for other failures
                    // with a body, such as a 500, and throws HttpRequestException.
                    response.EnsureSuccessStatusCode();
                }
            }

            // Reached when the response is null or its body is empty.
            return null;
        }

        public async Task SendTwoFactorCodeViaEmailAsync(string emailAddress)
        {
            await SendTwoFactorCodeViaEmailAsync(new CancellationToken(), emailAddress);
        }

        public void SendTwoFactorCodeViaEmail(string emailAddress)
        {
            // .Wait() blocks and wraps any failure in an AggregateException.
            SendTwoFactorCodeViaEmailAsync(emailAddress).Wait();
        }

        public async Task SendTwoFactorCodeViaEmailAsync(CancellationToken cancelToken, string emailAddress)
        {
            _client.RaiseRequestProgress("Sending two factor auth code via email.");

            // The address is posted as a string body through the client's helper, with no
            // EnsureAuthenticatedAsync call before it, unlike the authorities request.
            await
                _client.PostStringAsync(
                    cancelToken,
                    "/api/identity/v1/authentication/twoFactorEmail",
                    emailAddress);
        }

        public async Task<IAuthenticationResponse> ValidateTwoFactorAuthAsync(ValidateTwoFactorAuthRequest validationRequest)
        {
            return await ValidateTwoFactorAuthAsync(new CancellationToken(), validationRequest);
        }

        public IAuthenticationResponse ValidateTwoFactorAuth(ValidateTwoFactorAuthRequest validationRequest)
        {
            return ValidateTwoFactorAuthAsync(validationRequest).Result;
        }

        public async Task<IAuthenticationResponse> ValidateTwoFactorAuthAsync(CancellationToken cancelToken, ValidateTwoFactorAuthRequest validationRequest)
        {
            _client.RaiseRequestProgress("Validating two factor authentication code.");

            HttpResponseMessage response;

            // Same handling as LoginAsync against the validation endpoint: success yields
            // AuthenticationResponse, a 403 with a body yields a TwoFactorAuthenticationResponse,
            // other failures with a body throw, and an empty body gives null.
            using (var request = new HttpRequestMessage(HttpMethod.Post, "/api/domoweb/auth/validateTwoFactor"))
            {
                request.Content = new ObjectContent<object>(validationRequest, new JsonMediaTypeFormatter());
                // We call this directly, because uniquely, unathenticated responses return success. We have to parse the response regardless
                // to determine if we have successfully logged in.
                response = await _client.HttpClient.SendAsync(request, cancelToken);
            }
            
            if (response != null)
            {
                var jsonResult = await response.Content.ReadAsStringAsync();


                if (!string.IsNullOrEmpty(jsonResult))
                {
                    if (response.IsSuccessStatusCode)
                    {
                        return JsonConvert.DeserializeObject<AuthenticationResponse>(jsonResult);
                    }
                    if (response.StatusCode == HttpStatusCode.Forbidden)
                    {
                        return JsonConvert.DeserializeObject<TwoFactorAuthenticationResponse>(jsonResult);
                    }
                    response.EnsureSuccessStatusCode();
                }
            }

            return null;
        }

        public async Task<List<string>> GetCurrentUsersAuthoritiesAsync()
        {
            return await GetCurrentUsersAuthoritiesAsync(new CancellationToken());
        }

        public List<string> GetCurrentUsersAuthorities()
        {
            return GetCurrentUsersAuthoritiesAsync().Result;
        }

        public async Task<List<string>> GetCurrentUsersAuthoritiesAsync(CancellationToken cancelToken)
        {
            _client.RaiseRequestProgress("Requesting current users authorities.");
            await _client.EnsureAuthenticatedAsync(cancelToken);

            // Authenticates first, then returns the list of authority strings for the signed-in
            // user, as deserialized by the client's helper.
            return await _client.GetAsync<List<string>>(
                    cancelToken,
                    "/api/authorization/v1/authorities/me");
        }
    }
}
