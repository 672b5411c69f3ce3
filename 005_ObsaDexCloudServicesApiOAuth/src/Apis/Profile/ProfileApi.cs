/*
 * Fetches one named profile of a user with a GET to the account server, authorized with the
 * provider's bearer token, and decodes the JSON answer into a UserProfile.
 */
namespace ObsaDex.CloudServices.Api.Apis.Profile
{
    using System;
    using System.Net.Http;
    using System.Threading.Tasks;
    using ObsaDex.CloudServices.Api.OAuth;

    /// <summary>
    /// Reads a user's profiles from the account server.
    /// </summary>
    public class ProfileApi
    {
        private readonly IOauth2AccessTokenProvider _provider;
        private readonly Uri _baseUri;

        public ProfileApi(IOauth2AccessTokenProvider provider, string baseUrl)
        {
            _provider = provider;
            _baseUri = new Uri(baseUrl);
        }

        public Task<UserProfile> GetProfileAsync(string obsadexId, string profileName)
        {
            // Both parts are escaped, so a slash in either one can't add a path segment. If the
            // base has no trailing slash, its last segment is replaced instead of extended.
            var uri = new Uri(_baseUri, "Profiles/" + Uri.EscapeDataString(obsadexId) + "/" + Uri.EscapeDataString(profileName));
            return Http.SendAsync<UserProfile>(new HttpRequestMessage(HttpMethod.Get, uri), _provider);
        }
    }
}
