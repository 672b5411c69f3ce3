namespace ObsaDex.CloudServices.Api.OAuth
{
    using System;
    using System.Net.Http;

    /// <summary>
    /// Asks the sign-in server for a single-use sign-in token on behalf of the provider's bearer.
    /// </summary>
    public class SignInTokenApi : ISignInTokenApi
    {
        private const string SignInTokenPath = "OAuth/2/31/SignInToken";
        private readonly IOauth2AccessTokenProvider _provider;
        private readonly Uri _baseUri;

        public SignInTokenApi(IOauth2AccessTokenProvider provider, string baseUrl)
        {
            _provider = provider;
            _baseUri = new Uri(baseUrl);
        }

        public ObsaDexSignInToken GetSignInToken()
        {
            return Request(SignInTokenPath);
        }

        public ObsaDexSignInToken GetDomainRestrictedSigninToken()
        {
            return Request(SignInTokenPath + "?restriction=domain");
        }

        public ObsaDexSignInToken GetDomainRestrictedSigninToken(string sessionAuthorizationRestriction)
        {
            return Request(SignInTokenPath + "?restriction=domain&session=" + Uri.EscapeDataString(sessionAuthorizationRestriction));
        }

        private ObsaDexSignInToken Request(string pathAndQuery)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, new Uri(_baseUri, pathAndQuery));
            return Http.SendAsync<ObsaDexSignInToken>(request, _provider).GetAwaiter().GetResult();
        }
    }
}
