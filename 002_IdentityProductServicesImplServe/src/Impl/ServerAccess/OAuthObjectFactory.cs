namespace Identity.Product.Services.Impl.ServerAccess
{
    using System;
    using Identity.Product.Services.Impl.ServerUri;
    using Identity.Product.Services.Model;
    using ObsaDex.CloudServices.Api.OAuth;

    /// <summary>
    /// Makes the OAuth objects ObsaDexServer's requests need.
    /// </summary>
    internal static class OAuthObjectFactory
    {
        public static AccessTokenRequestConfig AccessTokenRequestConfig(OAuth2Credentials credentials)
        {
            return new AccessTokenRequestConfig(new Uri(Signin.Instance.GetServerUriFromSettings(), "OAuth/2/31/Token"), credentials);
        }

        public static ObsaDexAccessToken ObsaDexAccessToken(UserProfile profile)
        {
            return profile.Token.ToObsaDexAccessToken();
        }

        public static IOauth2AccessTokenProvider AccessTokenProvider(ObsaDexAccessToken token, OAuth2Credentials credentials)
        {
            return new RefreshingAccessTokenProvider(token, AccessTokenRequestConfig(credentials));
        }
    }
}
