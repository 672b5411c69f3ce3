/*
 * Sends every API request through one shared HttpClient. The provider overload first gets a token
 * and sets it as a Bearer header, then calls the plain overload. That overload sends the request
 * and reads the whole body. It then either throws with the method, address, status code and body,
 * or decodes the body from JSON into T.
 */
namespace ObsaDex.CloudServices.Api
{
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Threading.Tasks;
    using Newtonsoft.Json;
    using ObsaDex.CloudServices.Api.OAuth;

    /// <summary>
    /// Sends the API's requests and reads their JSON answers; a refused request throws
    /// HttpRequestException with the status and the cloud's answer.
    /// </summary>
    internal static class Http
    {
        /// <summary>
        /// One client for the whole process, reused across requests instead of being created per
        /// call.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient();

        public static async Task<T> SendAsync<T>(HttpRequestMessage request, IOauth2AccessTokenProvider provider)
        {
            // The provider may refresh the token before returning it.
            var token = await provider.GetAccessTokenAsync().ConfigureAwait(false);
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token.AccessToken);
            return await SendAsync<T>(request).ConfigureAwait(false);
        }

        public static async Task<T> SendAsync<T>(HttpRequestMessage request)
        {
            // The response is disposed once the body has been read, including when a failed status
            // throws.
            using (var response = await Client.SendAsync(request).ConfigureAwait(false))
            {
                var body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!response.IsSuccessStatusCode)
                {
                    throw new HttpRequestException(string.Format("{0} {1}: {2} {3}", request.Method, request.RequestUri, (int)response.StatusCode, body));
                }
                return JsonConvert.DeserializeObject<T>(body);
            }
        }
    }
}
